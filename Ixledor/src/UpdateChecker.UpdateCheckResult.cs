internal sealed partial class UpdateChecker
{
    private sealed partial class UpdateCheckResult
    {
        /// <summary>
        /// After the bug report is sent, the upgrade is offered.
        /// </summary>
        public void OnReportSent()
        {
            VersionInfoForm form = new VersionInfoForm(Info.message, CurrentVersion, Info.version, Info.url);
            form.ShowDialog();
        }
    }
}

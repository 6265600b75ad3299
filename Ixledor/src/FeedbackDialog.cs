/// <summary>
/// Service menu > Feedback: the user's name, e-mail and message, sent to the reporting server as
/// feedback the same way a bug report is sent.
/// </summary>
internal sealed class FeedbackDialog : ReportBugs
{
    public FeedbackDialog()
        : base("feedback", AppInfo.GetTheme().NameLong + " Feedback", "Tell us what you think of " + AppInfo.GetTheme().NameLong + ".", string.Empty)
    {
    }
}

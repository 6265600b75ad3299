using System;
using System.Diagnostics;

sealed partial class TrayContextMenu
{
    private sealed partial class UrlBuilderState
    {
        /// <summary>
        /// Opens Url in the web browser; runs on its own thread.
        /// </summary>
        public void OpenUrl()
        {
            try
            {
                Process.Start(Url);
            }
            catch (Exception ex)
            {
                Ixledor.Errors error = new Ixledor.Errors();
                error.errorText = StringTable.GetString(411622768) + Url;
                error.errorCode = (uint)Ixledor.ErrorNumbers.UI_HELP_LAUNCH;
                ErrorDialogs.ShowErrorDialog(error, StringTable.GetString(411610141), log, ex);
            }
        }
    }
}

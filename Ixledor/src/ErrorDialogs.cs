using System;
using System.Threading;
using System.Windows.Forms;
using log4net;

/// <summary>
/// Shows the program's errors: the text with its error code (Ixledor.ErrorNumbers), on the UI
/// thread whichever thread reports it.
/// </summary>
internal static class ErrorDialogs
{
    private static readonly ILog log = LogManager.GetLogger(typeof(ErrorDialogs));

    /// <summary>
    /// Errors that escape a UI event handler are shown like any other error instead of ending the
    /// program.
    /// </summary>
    public static void Initialize()
    {
        Application.ThreadException += OnThreadException;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    public static void ShowErrorDialog(Ixledor.Errors error, string title, ILog logger)
    {
        ShowErrorDialog(error, title, logger, null);
    }

    public static void ShowErrorDialog(Ixledor.Errors error, string title, ILog logger, Exception ex)
    {
        string text = error.errorText + Environment.NewLine + Environment.NewLine
            + string.Format("Error code: 0x{0:X8}", error.errorCode);
        (logger ?? log).Error(text, ex);
        if (string.IsNullOrEmpty(title))
            title = AppInfo.GetTheme().NameLong;

        MainForm owner = MainForm.GetInstance();
        if (owner != null && owner.IsHandleCreated && owner.InvokeRequired)
        {
            owner.BeginInvoke(new MethodInvoker(delegate { Show(text, title); }));
            return;
        }
        Show(text, title);
    }

    private static void Show(string text, string title)
    {
        MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        Ixledor.Errors error = new Ixledor.Errors();
        error.errorText = e.Exception.Message;
        error.errorCode = (uint)Ixledor.ErrorNumbers.UI_CONFIG_GENERIC;
        ShowErrorDialog(error, null, log, e.Exception);
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        log.Fatal("Unhandled exception", e.ExceptionObject as Exception);
    }
}

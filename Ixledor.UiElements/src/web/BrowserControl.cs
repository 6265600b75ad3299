/*
 * Extends WebBrowser so that its parameterless constructor reads a urlmon session option, prefixes
 * it with a product and version string, and writes it back. The before-navigate handler cancels
 * the navigation, builds a BrowserWindow, lets OpeningNewWindow subscribers adjust it, then shows
 * it and sends it to the URL.
 */
using System;
using System.Windows.Forms;
using static Ixledor.BuildProps;


using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Ixledor.Library;
using log4net;

namespace Ixledor.UiElements.web
{
  public partial class BrowserControl : System.Windows.Forms.WebBrowser
  {

    /// <summary>
    /// Return codes of both imports are ignored, so only load or marshalling failures reach the
    /// constructor's catch.
    /// </summary>
    [DllImport(@"urlmon.dll", EntryPoint = "UrlMkSetSessionOption", CharSet = CharSet.Ansi)]
private static extern int UrlMkSetSessionOption(
      int dwOption,
      string pBuffer,
      int dwBufferLength,
      int dwReserved);

[DllImport(@"urlmon.dll", EntryPoint = "UrlMkGetSessionOption", CharSet = CharSet.Ansi)]
private static extern int UrlMkGetSessionOption(
      int dwOption,
      StringBuilder pBuffer,
      int dwBufferLength,
      ref int pdwBufferLength,
      int dwReserved);

    protected static readonly ILog log = LogManager.GetLogger(
        MethodBase.GetCurrentMethod().DeclaringType);

    public delegate void OpeningNewWindowHandler(BrowserWindow bw, String initialUrl);


    private OpeningNewWindowHandler _openingNewWindow;

    /// <summary>
    /// Accessors combine into a private delegate; adding to a null delegate is fine.
    /// </summary>
    public event OpeningNewWindowHandler OpeningNewWindow { add { _openingNewWindow += value; } remove { _openingNewWindow -= value; } }


    public BrowserControl()
      : this(null)
    {
      try      {
        StringBuilder sUserAgent = new StringBuilder(255);
        int iLength = 0;

        // The buffer holds up to 255 characters; ToString yields only what was written.
        UrlMkGetSessionOption(0x10000001, sUserAgent, sUserAgent.Capacity, ref iLength, 0);

        String userString = @"Connectifier v" + Props.FullVersionStr + @" (.NET; Embedded Browser) " + sUserAgent.ToString();
        UrlMkSetSessionOption(0x10000001, userString, userString.Length, 0);
      }
      catch (System.Exception ex)
      {
        // Failures are logged and swallowed, so construction still completes.
        log.Error(@"Wion Shag", ex);
      }
    }

    void _store_OnBeforeNavigate2(object sender, CancelEventArgs e)
    {
      // Cancels every navigation passed to it.
      e.Cancel = true;
    }

    void _store_OnBeforeNavigate(ref object sender, ref bool cancel, uint flags, string targetFrame, string url)
    {
      try
      {
        log.Info(@"BeforeNavigate was fired with flags: " + flags + @", " + targetFrame + @", " + url + @".");

        // Cancel is set first, so this control never navigates even if the later steps throw.
        cancel = true;

        BrowserWindow window = new BrowserWindow();

        if (_openingNewWindow != null)
        {
          // Subscribers get the window before it is shown and may configure it.
          _openingNewWindow(window, url);
        }

        if (window != null)
        {
          window.Show();
          window.goTo(url);
        }
      }
      catch (System.Exception ex)
      {
        log.Error(@"Internal tracking for IE?", ex);
      }
    }

    void _store_NewWindow2(object sender, ref object ppDisp, ref object flags, ref object url, ref bool cancel)
    {
      // Only logs; the new window is neither cancelled nor redirected.
      log.Error("NewWindow2 was fired! " + url.ToString());
    }
  }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixledor;
using log4net;

/// <summary>
/// Single-instance topmost dialog that shows an HTML fragment in a WebBrowser that refuses all
/// navigation.
/// </summary>
internal sealed class HtmlMessageForm : Form
{
    private static readonly log4net.ILog Log;

    private static object syncRoot;
    private static HtmlMessageForm instance;

    private IContainer components;
    private Button closeButton;
    private Button purchaseButton;
    private WebBrowser browser;
    private static HtmlMessageForm.RefreshCallback refreshCallback;

    internal HtmlMessageForm()
    {
        this.Visible = false;
        InitializeComponent();
    }

    public static void ShowMessage(string html, bool showPurchase)
    {
        lock (HtmlMessageForm.syncRoot)
        {
            if (HtmlMessageForm.instance == null)
            {
                HtmlMessageForm.instance = new HtmlMessageForm();
            }
            else
            {
                // The reused dialog is hidden before it is rewritten. Showing it again below
                // raises OnVisibleChanged, which re-centres it after the height change.
                HtmlMessageForm.instance.Hide();
            }
        }
        HtmlMessageForm.instance.WriteHtml(html);
        if (showPurchase)
        {
            HtmlMessageForm.instance.purchaseButton.Visible = true;
        }
        else
        {
            HtmlMessageForm.instance.purchaseButton.Visible = false;
        }
        if (!HtmlMessageForm.instance.Visible)
        {
            HtmlMessageForm.instance.Show();
            HtmlMessageForm.instance.BringToFront();
            return;
        }
        else
        {
            HtmlMessageForm.instance.BringToFront();
        }
    }

    /// <summary>
    /// Grows or shrinks the form by the gap between the content height and the browser's previous
    /// height. Example: browser 65 high, content 120 high gives a form 55 taller, bounded by the
    /// 150 to 500 size limits.
    /// </summary>
    public void WriteHtml(string html)
    {
        int browserHeight = browser.Height;
        HtmlDocument document = browser.Document;
        // browser.Document is used without a null check, so a document must already be loaded.
        document.OpenNew(true);
        // The fragment is inserted as-is, so markup in it is rendered.
        document.Write("<html><body>" + html + "</body></html>");
        int contentHeight = browser.Document.Body.ScrollRectangle.Height;
        base.Height = base.Height + (contentHeight - browserHeight);
    }

    private void OnCloseClicked(object sender, EventArgs e)
    {
        try
        {
            Close();
        }
        catch (Exception exception)
        {
            Errors error = new Errors();
            error.errorCode = (uint)ErrorNumbers.UI_LICENSE_GENERIC;
            error.errorText = "There was an error communicating with the product server. This message can usually be ignored.";
            ErrorDialogs.ShowErrorDialog(error, "No Connection", HtmlMessageForm.Log, exception);
        }
    }

    private void OnRefreshClicked(object sender, EventArgs e)
    {
        Close();
        if (MainForm.dashboard != null)
        {
            AsyncAction dashboard = MainForm.dashboard;
            if (HtmlMessageForm.refreshCallback == null)
            {
                HtmlMessageForm.refreshCallback = new HtmlMessageForm.RefreshCallback(HtmlMessageForm.RefreshDashboard);
            }
            dashboard.BeginInvoke(HtmlMessageForm.refreshCallback);
        }
    }

    /// <summary>
    /// Runs on both hide and show. The base method is not called, so VisibleChanged handlers are
    /// not raised.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        CenterToScreen();
        BringToFront();
        Activate();
    }

    private void OnPurchaseClicked(object sender, EventArgs e)
    {
        MainForm.GetInstance();
        try
        {
            // Closed first so this topmost dialog does not sit over the store window.
            Close();
            StorePurchaseController controller = new StorePurchaseController();
            controller.ShowStore();
            controller.ShowWindow();
        }
        catch (Exception exception)
        {
            Errors error = new Errors();
            error.errorText = "This feature is only available to Enterprise admins. And there was a problem using this feature. Please contact support for more information on activating this license in purchase mode.";
            error.errorCode = (uint)ErrorNumbers.UI_STORE_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, "Please Enter License", HtmlMessageForm.Log, exception);
        }
    }

    private void OnFormClosing(object sender, FormClosingEventArgs e)
    {
        // Closing is never cancelled, so FormClosed always follows and clears the instance.
        e.Cancel = false;
    }

    private void OnBrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
    {
        HtmlMessageForm.Log.Debug("Navigating to " + e.Url);
        // Every navigation is cancelled and only logged, so links in the HTML do nothing.
        e.Cancel = true;
    }

    private void OnFormClosed(object sender, FormClosedEventArgs e)
    {
        lock (HtmlMessageForm.syncRoot)
        {
            HtmlMessageForm.instance = null;
            // Disposed under the same lock that guards creation. The next ShowMessage then builds
            // a new form.
            base.Dispose();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(HtmlMessageForm));
        this.closeButton = new Button();
        this.purchaseButton = new Button();
        this.browser = new WebBrowser();
        this.SuspendLayout();

        this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.closeButton.BackColor = SystemColors.Control;
        this.closeButton.Location = new Point(407, 87);
        this.closeButton.Name = StringTable.GetString(411625762);
        this.closeButton.Size = new Size(75, 23);
        this.closeButton.TabIndex = 5;
        this.closeButton.Text = StringTable.GetString(411627407);
        this.closeButton.UseVisualStyleBackColor = false;
        this.closeButton.Click += new EventHandler(this.OnCloseClicked);

        this.purchaseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.purchaseButton.BackColor = SystemColors.Control;
        this.purchaseButton.Location = new Point(245, 87);
        this.purchaseButton.Name = StringTable.GetString(411629194);
        this.purchaseButton.Size = new Size(156, 23);
        this.purchaseButton.TabIndex = 15;
        this.purchaseButton.Text = StringTable.GetString(411629217);
        this.purchaseButton.UseVisualStyleBackColor = false;
        this.purchaseButton.Click += new EventHandler(this.OnPurchaseClicked);

        this.browser.AllowNavigation = false;
        this.browser.AllowWebBrowserDrop = false;
        this.browser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.browser.Location = new Point(1, 1);
        this.browser.MinimumSize = new Size(20, 20);
        this.browser.Name = StringTable.GetString(411629151);
        this.browser.ScrollBarsEnabled = false;
        this.browser.Size = new Size(491, 65);
        this.browser.TabIndex = 16;
        this.browser.Url = new Uri(StringTable.GetString(411629129), UriKind.Absolute);
        this.browser.Navigating += new WebBrowserNavigatingEventHandler(this.OnBrowserNavigating);

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.BackColor = SystemColors.ControlLightLight;
        this.BackgroundImageLayout = ImageLayout.None;
        this.ClientSize = new Size(494, 125);
        this.Controls.Add(this.browser);
        this.Controls.Add(this.purchaseButton);
        this.Controls.Add(this.closeButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (Icon)resources.GetObject(StringTable.GetString(411626448));
        this.MaximizeBox = false;
        this.MaximumSize = new Size(500, 500);
        this.MinimizeBox = false;
        this.MinimumSize = new Size(500, 150);
        this.Name = StringTable.GetString(411629179);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringTable.GetString(411629074);
        this.TopMost = true;
        this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
        this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
        this.ResumeLayout(false);
    }

    static HtmlMessageForm()
    {
        HtmlMessageForm.Log = LogManager.GetLogger(typeof(HtmlMessageForm));
        HtmlMessageForm.syncRoot = new object();
        HtmlMessageForm.instance = null;
    }

    private static void RefreshDashboard()
    {
        MainForm.dashboard.ShowWindow();
    }

    private delegate void RefreshCallback();
}

/*
 * A Windows Forms window that hosts a browser control above a progress bar, a back button and an
 * open panel for other controls. The browser's navigation events drive the window: starting a
 * navigation shows the progress bar and hides the panel, and a finished document reverses this and
 * shows the back button only when there is history. Each stage is also passed on to subscribers
 * through three events: before navigating, after navigating, and once the document has loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixledor.UiElements.web
{
    public class BrowserWindow : Form
    {
        /// <summary>
        /// Owns the tooltip, so the tooltip is released when this container is disposed.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private BrowserControl browser;
        private ProgressBar progressBar;
        private PictureButton backClick;
        private ToolTip toolTip;
        /// <summary>
        /// This field is public, so outside code can fill the panel. It is hidden while a page
        /// loads and shown again when the document completes.
        /// </summary>
        public Panel ExtraPanel;

        public BrowserWindow()
        {
            InitializeComponent();
            toolTip.SetToolTip(backClick, Helpers.StringResources.BackToTabs);
            // Handlers are attached after InitializeComponent because browser and toolTip are
            // created there.
            browser.Navigating += new WebBrowserNavigatingEventHandler(browserControl1_Navigating);
            browser.Navigated += new WebBrowserNavigatedEventHandler(browserControl1_Navigated);
            browser.DocumentTitleChanged += new EventHandler(browserControl1_DocumentTitleChanged);
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browserControl1_DocumentCompleted);
        }

        public delegate void ShowPageHandler(BrowserWindow bw, string url);
        private ShowPageHandler showingPageEvt;

        public event ShowPageHandler ShowingNewPage
        {
            // Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls cannot lose a handler.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                showingPageEvt = (ShowPageHandler)System.Delegate.Combine(showingPageEvt, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                showingPageEvt = (ShowPageHandler)System.Delegate.Remove(showingPageEvt, value);
            }
        }

        private ShowPageHandler showedPageEvt;

        public event ShowPageHandler ShowedNewPage
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                showedPageEvt = (ShowPageHandler)System.Delegate.Combine(showedPageEvt, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                showedPageEvt = (ShowPageHandler)System.Delegate.Remove(showedPageEvt, value);
            }
        }

        /// <summary>
        /// Passes the loaded HtmlDocument to subscribers, which can then read or change the page.
        /// </summary>
        public delegate void LoadedPageHandler(BrowserWindow bw, string url, HtmlDocument Document);
        private LoadedPageHandler loadedPageEvt;

        public event LoadedPageHandler LoadedNewPage
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                loadedPageEvt = (LoadedPageHandler)System.Delegate.Combine(loadedPageEvt, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                loadedPageEvt = (LoadedPageHandler)System.Delegate.Remove(loadedPageEvt, value);
            }
        }

        /// <summary>
        /// Example: on the first page after goTo, CanGoBack is false, so the back button stays
        /// hidden until a second page loads.
        /// </summary>
        protected virtual void browserControl1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            backClick.Visible = browser.CanGoBack;
            progressBar.Visible = false;
            ExtraPanel.Visible = true;
            // The null check is needed because invoking a delegate with no subscribers would
            // throw.
            if (loadedPageEvt != null)
            {
                loadedPageEvt(this, e.Url.AbsoluteUri, browser.Document);
            }
        }

        protected virtual void browserControl1_DocumentTitleChanged(object sender, System.EventArgs e)
        {
            // The page's own title becomes the window caption.
            this.Text = browser.Document.Title;
        }

        protected virtual void browserControl1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (showedPageEvt != null)
            {
                showedPageEvt(this, e.Url.AbsoluteUri);
            }
        }

        /// <summary>
        /// This also fires for navigations that start from the back button or from links inside the
        /// page, not only from goTo.
        /// </summary>
        protected virtual void browserControl1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            progressBar.Visible = true;
            ExtraPanel.Visible = false;
            if (showingPageEvt != null)
            {
                showingPageEvt(this, e.Url.AbsoluteUri);
            }
        }

        /// <summary>
        /// Navigate only starts loading; the page arrives through the navigation events.
        /// </summary>
        public void goTo(String bstrUrl)
        {
            browser.Navigate(bstrUrl);
        }

        public UiElements.web.BrowserControl getBrowserReference()
        {
            return browser;
        }

        /// <summary>
        /// Because this uses new, it only runs through a BrowserWindow reference, and a call made
        /// through a Form reference skips BringToFront. BringToFront lifts an already open window
        /// above the others.
        /// </summary>
        public new void Show()
        {
            base.Show();
            this.BringToFront();
        }

        private void backClick_Click(object sender, EventArgs e)
        {
            // The back navigation raises the same events, so the progress bar and the back button
            // update as they do for any other page.
            browser.GoBack();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid. The browser fills row 0 across both columns. The progress bar takes row
        /// 1 beside the back button, which spans rows 1 and 2. ExtraPanel auto-sizes in row 2.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowserWindow));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.progressBar = new ProgressBar();
            this.toolTip = new ToolTip(this.components);
            this.ExtraPanel = new Panel();
            this.browser = new BrowserControl();
            this.backClick = new PictureButton();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.backClick)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.progressBar, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.browser, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.backClick, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.ExtraPanel, 0, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(292, 273);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(3, 247);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(257, 23);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 8;
            this.progressBar.Visible = false;
            // 
            // ExtraPanel
            // 
            this.ExtraPanel.AutoSize = true;
            this.ExtraPanel.Dock = DockStyle.Fill;
            this.ExtraPanel.Location = new Point(0, 273);
            this.ExtraPanel.Margin = new Padding(0);
            this.ExtraPanel.Name = "ExtraPanel";
            this.ExtraPanel.Size = new Size(263, 1);
            this.ExtraPanel.TabIndex = 10;
            // 
            // browser
            // 
            this.browser.AllowWebBrowserDrop = false;
            this.tableLayoutPanel1.SetColumnSpan(this.browser, 2);
            this.browser.Dock = DockStyle.Fill;
            this.browser.IsWebBrowserContextMenuEnabled = false;
            this.browser.Location = new Point(3, 3);
            this.browser.MinimumSize = new Size(20, 20);
            this.browser.Name = "browser";
            this.browser.ScriptErrorsSuppressed = true;
            this.browser.Size = new Size(286, 238);
            this.browser.TabIndex = 1;
            // 
            // backClick
            // 
            this.backClick.ActiveImage = Properties.Resources.BackButton;
            this.backClick.DisabledImage = Properties.Resources.BackButton;
            this.backClick.HoverImage = Properties.Resources.BackButtonHover;
            this.backClick.Image = Properties.Resources.BackButton;
            this.backClick.Location = new Point(266, 247);
            this.backClick.Name = "backClick";
            this.backClick.PressedImage = Properties.Resources.BackButtonPressed;
            this.backClick.RestImage = Properties.Resources.BackButton;
            this.tableLayoutPanel1.SetRowSpan(this.backClick, 2);
            this.backClick.Size = new Size(23, 23);
            this.backClick.SizeMode = PictureBoxSizeMode.Zoom;
            this.backClick.TabIndex = 9;
            this.backClick.TabStop = false;
            this.backClick.UseNativeDraw = false;
            this.backClick.Click += new EventHandler(this.backClick_Click);
            // 
            // BrowserWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 273);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BrowserWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BrowserWindow";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.backClick)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

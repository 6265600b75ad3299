using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixledor;
using Ixledor.Branding;
using Ixledor.Branding.DefaultTheme;
using log4net;

/// <summary>
/// Borderless, fixed-size, topmost slideshow form with at most one live instance. The static
/// instance field is only read or written while holding the lock on Log.
/// </summary>
internal sealed class AppLauncher : Form
{
    private static readonly log4net.ILog Log;

    private static AppLauncher instance = null;
    private string source = string.Empty;
    private bool notLicensed = false;
    private bool usageTrial = false;
    private bool startService = false;
    private bool reachedLastSlide = false;
    private int slideIndex = -1;
    private List<Bitmap> slides = new List<Bitmap>();

    private IContainer components;
    private TableLayoutPanel layoutPanel;
    private FlowLayoutPanel secondaryButtonsPanel;
    private Button enterLicenseButton;
    private Button skipButton;
    private PictureBox slidePicture;
    private FlowLayoutPanel primaryButtonsPanel;
    private Button storeButton;
    private Button nextButton;

    public static void HideSlides()
    {
        // Log is the lock object because it is the shared static that already exists. It is
        // assigned in the static constructor, so it is non-null before any lock on it.
        lock (Log)
        {
            if (instance != null)
            {
                instance.Hide();
            }
        }
    }


    private AppLauncher()
    {
        // The field is set before the controls exist. Callers still hold the lock on Log while the
        // constructor runs.
        instance = this;
        InitializeComponent();
        Theme theme = AppInfo.GetTheme();

        this.BackColor = theme.ColorBackDark;
        nextButton.BackColor = theme.ColorButton;
        storeButton.BackColor = theme.ColorButton;
        skipButton.BackColor = theme.ColorButton;
        enterLicenseButton.BackColor = theme.ColorButton;
        this.Text = theme.NameLong;

        storeButton.Text = "I Agree To Activate A " + Ixledor.Branding.ThemeFactory.GetNewTheme(Ixledor.BuildProps.Props.beta ? StringTable.GetString(411610409) : String.Empty, "24-Hour Free Trial ").NameLong;
        skipButton.Text = "I Want To Make A Purchase " + Ixledor.Branding.ThemeFactory.GetNewTheme(Ixledor.BuildProps.Props.beta ? StringTable.GetString(411610409) : String.Empty, String.Empty).NameLong;
    }

    public static void ShowSlides(string launchSource, bool showUsageSlides)
    {
        ShowSlides(launchSource, showUsageSlides, false);
    }
    public static void ShowSlides(string launchSource, bool showUsageSlides, bool startServiceOnSkip)
    {
        lock (Log)
        {
            if (instance == null)
            {
                instance = new AppLauncher();
            }
            // An existing window is reused, so every field LoadSlides reads is reassigned on each
            // call.
            instance.source = launchSource;
            Reporter.ReportSlidesShown(instance.source);
            instance.startService = startServiceOnSkip;
            instance.usageTrial = showUsageSlides;
            instance.notLicensed = !LicenseManager.GetInstance().IsFeatureEnabled(11);
            // LoadSlides reads usageTrial and notLicensed, so it must run after both are set.
            instance.LoadSlides();
            instance.Show();
            // With no slides, the form closes straight away. OnFormClosed then locks Log again on
            // the same thread, which Monitor allows, and clears instance.
            if (instance.slides.Count < 1)
            {
                instance.Close();
                return;
            }
            instance.ShowNextSlide();
        }
    }

    private void LoadSlides()
    {
        Theme theme = AppInfo.GetTheme();
        slides.Clear();
        if (usageTrial)
        {
            slides.AddRange(theme.IntroSlides_Usage);
        }
        if (notLicensed)
        {
            slides.AddRange(theme.IntroSlides_Pro);
        }
        // -1 makes the first ShowNextSlide land on slide 0.
        instance.slideIndex = -1;
        instance.reachedLastSlide = false;
    }

    private void ShowPreviousSlide()
    {
        this.ShowSlide(slideIndex - 1);
    }

    private void ShowNextSlide()
    {
        this.ShowSlide(slideIndex + 1);
    }

    /// <summary>
    /// Clamps into range, so Next on the last slide stays there. With one slide, the first call
    /// already counts as the last.
    /// </summary>
    private void ShowSlide(int index)
    {
        slideIndex = index;
        if (slideIndex < 0)
        {
            slideIndex = 0;
        }
        else if (slideIndex >= slides.Count)
        {
            slideIndex = slides.Count - 1;
        }
        if (slideIndex == slides.Count - 1)
        {
            // This flag is never cleared by going back. Only LoadSlides resets it, so once the end
            // is seen, the final buttons stay.
            reachedLastSlide = true;
        }
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        if (slideIndex >= 0 && slideIndex < slides.Count)
        {
            slidePicture.Image = slides[slideIndex];
        }
        // On the last slide, unlicensed users get store, skip and license buttons instead of Next.
        // Licensed users get Continue, which closes the form.
        if (reachedLastSlide)
        {
            if (notLicensed)
            {
                storeButton.Visible = true;
                skipButton.Visible = true;
                enterLicenseButton.Visible = true;
                nextButton.Visible = false;
                return;
            }
            storeButton.Visible = false;
            skipButton.Visible = false;
            enterLicenseButton.Visible = false;
            nextButton.Visible = true;
            nextButton.Text = "Continue";
            return;
        }
        storeButton.Visible = false;
        skipButton.Visible = false;
        enterLicenseButton.Visible = false;
        nextButton.Visible = true;
        nextButton.Text = "Next";
    }

    private void OnNextClicked(object sender, EventArgs e)
    {
        if (reachedLastSlide)
        {
            Close();
            return;
        }
        ShowNextSlide();
    }

    private void OnStoreClicked(object sender, EventArgs e)
    {
        try
        {
            Reporter.ReportStoreClicked(source);
            // Hidden while the modal store dialog is up so this topmost form does not cover it. It
            // is shown again unless the dialog returns OK.
            Hide();
            StorePurchaseController controller = new StorePurchaseController();
            DialogResult dialogResult = controller.ShowStoreDialog();
            if (dialogResult == DialogResult.OK)
            {
                Reporter.ReportStorePurchased(source);
                Close();
            }
            else
            {
                Reporter.ReportStoreCancelled(source);
                base.Show();
            }
        }
        catch (Exception exception)
        {
            Errors error = new Errors();
            error.errorText = "This feature is only available to Enterprise admins. And there was a problem using this feature. Please contact support for more information on activating this license in purchase mode.";
            error.errorCode = (uint)ErrorNumbers.UI_STORE_LAUNCH;
            ErrorDialogs.ShowErrorDialog(error, "Please Enter License", AppLauncher.Log, exception);
        }
    }

    private void OnEnterLicenseClicked(object sender, EventArgs e)
    {
        Reporter.ReportEnterLicenseClicked(source);
        MainForm mainForm = MainForm.GetInstance();
        if (mainForm != null)
        {
            // The license dialog opens only when the main form exists. The slideshow closes either
            // way.
            LicenseDialog.ShowDialog();
        }
        Close();
    }

    private void OnSkipClicked(object sender, EventArgs e)
    {
        Reporter.ReportSlidesSkipped(source);
        if (startService)
        {
            ServiceStarter.EnsureStarted();
            // Cleared so one ShowSlides call starts the service at most once.
            startService = false;
        }
        Close();
        MainForm.dashboard.ShowWindow();
    }

    private void OnFormClosed(object sender, FormClosedEventArgs e)
    {
        // Options are saved first. Then instance is cleared so the next ShowSlides builds a fresh
        // form.
        UiOptionsStore.SaveOptions();
        lock (Log)
        {
            instance = null;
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AppLauncher));
        this.layoutPanel = new TableLayoutPanel();
        this.primaryButtonsPanel = new FlowLayoutPanel();
        this.storeButton = new Button();
        this.nextButton = new Button();
        this.secondaryButtonsPanel = new FlowLayoutPanel();
        this.enterLicenseButton = new Button();
        this.skipButton = new Button();
        this.slidePicture = new PictureBox();
        this.layoutPanel.SuspendLayout();
        this.primaryButtonsPanel.SuspendLayout();
        this.secondaryButtonsPanel.SuspendLayout();
        ((ISupportInitialize)this.slidePicture).BeginInit();
        this.SuspendLayout();

        this.layoutPanel.ColumnCount = 1;
        this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.layoutPanel.Controls.Add(this.primaryButtonsPanel, 0, 1);
        this.layoutPanel.Controls.Add(this.secondaryButtonsPanel, 0, 2);
        this.layoutPanel.Controls.Add(this.slidePicture, 0, 0);
        this.layoutPanel.Dock = DockStyle.Fill;
        this.layoutPanel.Location = new Point(0, 0);
        this.layoutPanel.Name = StringTable.GetString(411626702);
        this.layoutPanel.RowCount = 3;
        this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        this.layoutPanel.RowStyles.Add(new RowStyle());
        this.layoutPanel.RowStyles.Add(new RowStyle());
        this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this.layoutPanel.Size = new Size(486, 434);
        this.layoutPanel.TabIndex = 0;

        this.primaryButtonsPanel.Anchor = AnchorStyles.Bottom;
        this.primaryButtonsPanel.AutoSize = true;
        this.primaryButtonsPanel.Controls.Add(this.storeButton);
        this.primaryButtonsPanel.Controls.Add(this.nextButton);
        this.primaryButtonsPanel.FlowDirection = FlowDirection.RightToLeft;
        this.primaryButtonsPanel.Location = new Point(83, 360);
        this.primaryButtonsPanel.Margin = new Padding(0);
        this.primaryButtonsPanel.Name = StringTable.GetString(411610313);
        this.primaryButtonsPanel.Size = new Size(320, 41);
        this.primaryButtonsPanel.TabIndex = 3;

        this.storeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.storeButton.AutoSize = true;
        this.storeButton.Font = new Font(StringTable.GetString(411627081), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.storeButton.Location = new Point(144, 8);
        this.storeButton.Margin = new Padding(3, 8, 3, 8);
        this.storeButton.Name = StringTable.GetString(411629194);
        this.storeButton.Size = new Size(173, 25);
        this.storeButton.TabIndex = 5;
        this.storeButton.Text = StringTable.GetString(411610342);
        this.storeButton.UseVisualStyleBackColor = true;
        this.storeButton.Click += new EventHandler(this.OnStoreClicked);

        this.nextButton.AutoSize = true;
        this.nextButton.Dock = DockStyle.Bottom;
        this.nextButton.Font = new Font(StringTable.GetString(411627081), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.nextButton.Location = new Point(12, 8);
        this.nextButton.Margin = new Padding(12, 8, 12, 8);
        this.nextButton.Name = StringTable.GetString(411610244);
        this.nextButton.Size = new Size(117, 25);
        this.nextButton.TabIndex = 7;
        this.nextButton.Text = "Next";
        this.nextButton.UseVisualStyleBackColor = true;
        this.nextButton.Click += new EventHandler(this.OnNextClicked);

        this.secondaryButtonsPanel.Anchor = AnchorStyles.Bottom;
        this.secondaryButtonsPanel.AutoSize = true;
        this.secondaryButtonsPanel.Controls.Add(this.enterLicenseButton);
        this.secondaryButtonsPanel.Controls.Add(this.skipButton);
        this.secondaryButtonsPanel.FlowDirection = FlowDirection.RightToLeft;
        this.secondaryButtonsPanel.Location = new Point(107, 401);
        this.secondaryButtonsPanel.Margin = new Padding(0);
        this.secondaryButtonsPanel.Name = StringTable.GetString(411631379);
        this.secondaryButtonsPanel.Size = new Size(271, 33);
        this.secondaryButtonsPanel.TabIndex = 1;

        this.enterLicenseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.enterLicenseButton.AutoSize = true;
        this.enterLicenseButton.Font = new Font(StringTable.GetString(411627081), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.enterLicenseButton.Location = new Point(130, 0);
        this.enterLicenseButton.Margin = new Padding(3, 0, 9, 8);
        this.enterLicenseButton.Name = StringTable.GetString(411610293);
        this.enterLicenseButton.Size = new Size(132, 25);
        this.enterLicenseButton.TabIndex = 6;
        this.enterLicenseButton.Text = StringTable.GetString(411610273);
        this.enterLicenseButton.UseVisualStyleBackColor = true;
        this.enterLicenseButton.Click += new EventHandler(this.OnEnterLicenseClicked);

        this.skipButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.skipButton.AutoSize = true;
        this.skipButton.Font = new Font(StringTable.GetString(411627081), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.skipButton.Location = new Point(3, 0);
        this.skipButton.Margin = new Padding(3, 0, 3, 8);
        this.skipButton.Name = StringTable.GetString(411610201);
        this.skipButton.Size = new Size(121, 25);
        this.skipButton.TabIndex = 4;
        this.skipButton.Text = StringTable.GetString(411610185);
        this.skipButton.UseVisualStyleBackColor = true;
        this.skipButton.Click += new EventHandler(this.OnSkipClicked);

        this.slidePicture.Dock = DockStyle.Fill;
        this.slidePicture.Location = new Point(3, 3);
        this.slidePicture.Name = StringTable.GetString(411625623);
        this.slidePicture.Size = new Size(480, 354);
        this.slidePicture.TabIndex = 2;
        this.slidePicture.TabStop = false;

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(486, 434);
        this.Controls.Add(this.layoutPanel);
        this.FormBorderStyle = FormBorderStyle.None;
        this.Icon = (Icon)resources.GetObject(StringTable.GetString(411626448));
        this.MaximizeBox = false;
        this.MaximumSize = new Size(486, 434);
        this.MinimizeBox = false;
        this.MinimumSize = new Size(486, 434);
        this.Name = StringTable.GetString(411610211);
        this.SizeGripStyle = SizeGripStyle.Hide;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringTable.GetString(411610211);
        this.TopMost = true;
        this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
        this.layoutPanel.ResumeLayout(false);
        this.layoutPanel.PerformLayout();
        this.primaryButtonsPanel.ResumeLayout(false);
        this.primaryButtonsPanel.PerformLayout();
        this.secondaryButtonsPanel.ResumeLayout(false);
        this.secondaryButtonsPanel.PerformLayout();
        ((ISupportInitialize)this.slidePicture).EndInit();
        this.ResumeLayout(false);
    }

    static AppLauncher()
    {
        AppLauncher.Log = LogManager.GetLogger(typeof(AppLauncher));
        AppLauncher.instance = null;
    }
}

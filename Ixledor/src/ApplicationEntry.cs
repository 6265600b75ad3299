/*
 * Provides a list row control that shows a named file entry with an icon and two state-dependent
 * buttons and accepts dropped files, plus a single shared license manager that decides which
 * features and editions are available. The row forwards clicks on an active entry to its settings
 * owner through Unblock, and forwards dropped file paths through DropFiles once LicenseManager's
 * feature check or a usage limit allows it. LicenseManager checks a key against two stores that
 * use different public keys and share one revoked-serial list. It parses the key's embedded data
 * into either a license or a ticket, applies expiry, grace and signing-time rules, and on Activate
 * keeps the accepted fields and notifies listeners with the new edition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


using static Ixledor.BuildProps;
using Ixledor.Branding;
using Ixledor.Branding.DefaultTheme;
using Ixledor.UiElements;
using Ixledor.Library;

public sealed partial class FileDropRow : BaseRowControl {
    /// <summary>
    /// File path handed to the owner's Unblock on click and returned by GetFilePath.
    /// </summary>
    private string address;
    /// <summary>
    /// Owner that receives Unblock requests from clicks and DropFiles requests from drops.
    /// </summary>
    private AccessIconSettings master;
    private ToolTip toolTip1;
    /// <summary>
    /// Kept apart from the label so SetActive(true) can restore the name after the inactive state
    /// has replaced the label text.
    /// </summary>
    private string _FullName;
    private string tag;
    private string tooltipText;
    /// <summary>
    /// Category used only by SetActive(false) to build the inactive label text.
    /// </summary>
    private Scannify.CategoryServiceData type;
    private IContainer components;
    private TableLayoutPanel layoutPanel;
    private Label NameTextLbl;
    private PictureBox PicBox;
    private PictureButton LinkBtn;
    private PictureButton BoxBtn;
    private ToolTip toolTip2;
    /// <summary>
    /// Starts true; while false, EntryBox_Click ignores clicks and the row shows LinkBtn instead of
    /// BoxBtn.
    /// </summary>
    private bool active = true;

    /// <summary>
    /// The order matters: InitializeComponent creates the controls that ThemeElements and
    /// SetTooltipText touch, and toolTip1 must exist before SetTooltipText uses it. It is owned by
    /// components, so Dispose releases it.
    /// </summary>
    internal FileDropRow(string fullName, string address, AccessIconSettings settings, string tooltipText, Scannify.CategoryServiceData type) {
        InitializeComponent();
        ThemeElements();
        this.type = type;
        master = settings;
        _FullName = fullName;
        NameTextLbl.Text = fullName;
        this.address = address;
        Dock = DockStyle.Top;
        toolTip1 = new ToolTip(components);
        SetTooltipText(tooltipText);
        AddClickHandler(new EventHandler(EntryBox_Click));
        UpdateOpenTooltip();
    }
    /// <summary>
    /// Runs after InitializeComponent, so these theme images replace the null images the designer
    /// code assigned to BoxBtn.
    /// </summary>
    private void ThemeElements() {
        Theme t = AppInfo.GetTheme();
        BoxBtn.HoverImage = t.BoxOver;
        BoxBtn.Image = t.BoxDefault;
        BoxBtn.PressedImage = t.BoxDown;
        BoxBtn.RestImage = t.BoxDefault;
        BoxBtn.ActiveImage = t.RowProgress;
    }

    #region Getters and Setters
    public string GetTitleText() {
        return NameTextLbl.Text;
    }
    public void SetTitleText(string s) {
        NameTextLbl.Text = s;
    }
    public string GetTag() {
        return tag;
    }
    public void SetTag(string s) {
        tag = s;
    }
    public string GetFilePath() {
        return address;
    }
    public string GetTooltipText() {
        return tooltipText;
    }
    /// <summary>
    /// A null tip is treated as empty before the fixed suffix is appended. The text goes on the
    /// panel, icon and label; BoxBtn keeps its own tip from toolTip2.
    /// </summary>
    public void SetTooltipText(string s) {
        tooltipText = s;
        string tipText = (tooltipText == null ? String.Empty : tooltipText) + StringTable.GetString(411578170);
        toolTip1.SetToolTip(layoutPanel, tipText);
        toolTip1.SetToolTip(PicBox, tipText);
        toolTip1.SetToolTip(NameTextLbl, tipText);
    }
    public Image GetIcon() {
        return PicBox.Image;
    }
    public void SetIcon(Image Pic) {
        PicBox.Image = Pic;
    }
    public bool IsActive() {
        return active;
    }
    /// <summary>
    /// Switches between two layouts: active shows the stored full name with BoxBtn, and inactive
    /// shows the category description plus a suffix with LinkBtn.
    /// </summary>
    public void SetActive(bool v) {
        active = v;
        if (active) {
            NameTextLbl.Text = _FullName;
            LinkBtn.Visible = false;
            BoxBtn.Visible = true;
        } else {
            string cat = ConnectionHelper.GetDescription(type) + StringTable.GetString(411578051);
            NameTextLbl.Text = cat;
            LinkBtn.Visible = true;
            BoxBtn.Visible = false;
        }
    }
    /// <summary>
    /// BoxBtn reacts to a single click and the other parts react to a double click. Each call adds
    /// to these events, so a listener added twice runs twice.
    /// </summary>
    public void AddClickHandler(EventHandler listener) {
        BoxBtn.Click += listener;
        DoubleClick += listener;
        layoutPanel.DoubleClick += listener;
        NameTextLbl.DoubleClick += listener;
        PicBox.DoubleClick += listener;
    }
    /// <summary>
    /// Registered by the constructor through AddClickHandler; clicks on an inactive row do nothing.
    /// </summary>
    void EntryBox_Click(object sender, EventArgs e) {
        if (active) {
            master.Unblock(this, address);
        }
    }
    /// <summary>
    /// Any exception from showing the slides is discarded, so a failed launch leaves the row
    /// unchanged.
    /// </summary>
    void LinkBtn_Click(object sender, EventArgs e) {
        try {
            AppLauncher.ShowSlides(StringTable.GetString(411578096), false);
        } catch (Exception) {
        }
    }
    #endregion Getters and Setters

    /// <summary>
    /// Packs the requested value and this row into an InvokeState and runs its Apply on the
    /// control's UI thread. Invoke blocks the calling thread until Apply returns.
    /// </summary>
    protected override void OnActiveChangeRequested(bool active) {
        InvokeState state = new InvokeState();
        state.Active = active;
        state.Owner = this;
        Invoke(new InvokeCallback(state.Apply));
    }

    /// <summary>
    /// Picks one of two tip texts for BoxBtn depending on the inherited IsOpen state.
    /// </summary>
    protected void UpdateOpenTooltip() {
        string tip = StringTable.GetString(411578082);
        if (IsOpen()) {
            tip = StringTable.GetString(411577992);
        }
        toolTip2.SetToolTip(BoxBtn, tip);
    }

    /// <summary>
    /// The drop is refused with a message only when feature 10 is off and the named usage limit has
    /// not expired; otherwise every dropped path goes to the owner.
    /// </summary>
    private void FileDropRow_DragDrop(object sender, DragEventArgs e) {
        LicenseManager license = LicenseManager.GetInstance();
        if (!license.IsFeatureEnabled(10) && !FeatureLimitManager.GetInstance().IsLimitExpired(StringTable.GetString(411630180))) {
            MessageBox.Show(StringTable.GetString(411631066));
            return;
        }
        string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
        master.DropFiles(files);
    }

    /// <summary>
    /// Only file-drop data is accepted and is marked as Copy with a custom cursor; any other data
    /// gets None, so DragDrop is not raised for it.
    /// </summary>
    private void FileDropRow_DragEnter(object sender, DragEventArgs e) {
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
            Console.WriteLine(StringTable.GetString(411630970));
            e.Effect = DragDropEffects.Copy;
            Cursor.Current = new Cursor(ImageResources.GetDropCursorIcon().Handle);
            return;
        }
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// components owns both tooltips, so disposing it releases them together with the row.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a one-row, five-column table. Column 0 is a 30px spacer, column 1 holds the 24px
    /// icon, column 2 holds the name and takes the remaining width, and columns 3 and 4 auto-size
    /// for BoxBtn and LinkBtn. LinkBtn starts hidden, which matches the default active state.
    /// </summary>
    private void InitializeComponent() {
        components = new Container();
        layoutPanel = new TableLayoutPanel();
        LinkBtn = new PictureButton();
        NameTextLbl = new Label();
        PicBox = new PictureBox();
        BoxBtn = new PictureButton();
        toolTip2 = new ToolTip(components);
        layoutPanel.SuspendLayout();
        ((ISupportInitialize)LinkBtn).BeginInit();
        ((ISupportInitialize)PicBox).BeginInit();
        ((ISupportInitialize)BoxBtn).BeginInit();
        SuspendLayout();
        // 
        // layoutPanel
        // 
        layoutPanel.ColumnCount = 5;
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        layoutPanel.ColumnStyles.Add(new ColumnStyle());
        layoutPanel.ColumnStyles.Add(new ColumnStyle());
        layoutPanel.Controls.Add(LinkBtn, 4, 0);
        layoutPanel.Controls.Add(NameTextLbl, 2, 0);
        layoutPanel.Controls.Add(PicBox, 1, 0);
        layoutPanel.Controls.Add(BoxBtn, 3, 0);
        layoutPanel.Dock = DockStyle.Fill;
        layoutPanel.Location = new Point(0, 0);
        layoutPanel.Name = StringTable.GetString(411626702);
        layoutPanel.RowCount = 1;
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        layoutPanel.Size = new Size(261, 24);
        layoutPanel.TabIndex = 0;
        // 
        // LinkBtn
        // 
        LinkBtn.ActiveImage = ImageResources.GetLinkImage();
        LinkBtn.Anchor = AnchorStyles.None;
        LinkBtn.DisabledImage = null;
        LinkBtn.HoverImage = ImageResources.GetLinkHoverImage();
        LinkBtn.Image = ImageResources.GetLinkImage();
        LinkBtn.Location = new Point(229, 4);
        LinkBtn.Margin = new Padding(3, 1, 3, 1);
        LinkBtn.Name = StringTable.GetString(411578025);
        LinkBtn.PressedImage = ImageResources.GetLinkPressedImage();
        LinkBtn.RestImage = ImageResources.GetLinkImage();
        LinkBtn.Size = new Size(29, 16);
        LinkBtn.SizeMode = PictureBoxSizeMode.Zoom;
        LinkBtn.TabIndex = 6;
        LinkBtn.TabStop = false;
        LinkBtn.UseNativeDraw = false;
        LinkBtn.Visible = false;
        LinkBtn.Click += new EventHandler(LinkBtn_Click);
        // 
        // NameTextLbl
        // 
        NameTextLbl.Dock = DockStyle.Fill;
        NameTextLbl.Font = new Font(StringTable.GetString(411627081), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        NameTextLbl.Location = new Point(57, 0);
        NameTextLbl.Name = StringTable.GetString(411577926);
        NameTextLbl.Size = new Size(138, 24);
        NameTextLbl.TabIndex = 0;
        NameTextLbl.Text = StringTable.GetString(411626630);
        NameTextLbl.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // PicBox
        // 
        PicBox.Dock = DockStyle.Fill;
        PicBox.Location = new Point(33, 3);
        PicBox.Name = StringTable.GetString(411577971);
        PicBox.Size = new Size(18, 18);
        PicBox.SizeMode = PictureBoxSizeMode.Zoom;
        PicBox.TabIndex = 1;
        PicBox.TabStop = false;
        // 
        // BoxBtn
        // 
        BoxBtn.ActiveImage = null;
        BoxBtn.DisabledImage = null;
        BoxBtn.HoverImage = null;
        BoxBtn.Location = new Point(201, 3);
        BoxBtn.Margin = new Padding(3, 3, 7, 3);
        BoxBtn.Name = StringTable.GetString(411577965);
        BoxBtn.PressedImage = null;
        BoxBtn.RestImage = null;
        BoxBtn.Size = new Size(18, 18);
        BoxBtn.SizeMode = PictureBoxSizeMode.Zoom;
        BoxBtn.TabIndex = 7;
        BoxBtn.TabStop = false;
        BoxBtn.UseNativeDraw = false;
        // 
        // FileDropRow
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackgroundImageLayout = ImageLayout.Stretch;
        Controls.Add(layoutPanel);
        Margin = new Padding(0);
        Name = StringTable.GetString(411577884);
        Size = new Size(261, 24);
        DragDrop += new DragEventHandler(FileDropRow_DragDrop);
        DragEnter += new DragEventHandler(FileDropRow_DragEnter);
        layoutPanel.ResumeLayout(false);
        ((ISupportInitialize)LinkBtn).EndInit();
        ((ISupportInitialize)PicBox).EndInit();
        ((ISupportInitialize)BoxBtn).EndInit();
        ResumeLayout(false);
    }

    private sealed partial class InvokeState {
        /// <summary>
        /// Row whose state Apply changes on the UI thread; Active carries the requested value.
        /// </summary>
        public FileDropRow Owner;
        public bool Active;
    }

    /// <summary>
    /// Parameterless signature used to pass InvokeState.Apply to Control.Invoke.
    /// </summary>
    protected delegate void InvokeCallback();
}

/// <summary>
/// Created lazily by GetInstance and shared by callers such as FileDropRow. Validate only inspects
/// a key, while Activate and Reset change the stored key, customer, edition, seats and extra text
/// and then notify listeners.
/// </summary>
internal sealed class LicenseManager {
    private static LicenseManager myInstance;
    /// <summary>
    /// Set by Activate from a successful validation and set back to NOT_CHECKED by Reset.
    /// </summary>
    private LicenseStatus status;

    public readonly LicenseStore primaryStore;
    public readonly LicenseStore secondaryStore;

    /// <summary>
    /// Multicast handler invoked with the current edition after Activate stores a license and after
    /// Reset.
    /// </summary>
    private StatusChangedHandler statusChanged;
    private string customerName = string.Empty;
    private string extraInfo = string.Empty;
    /// <summary>
    /// These defaults match ParsedLicense's defaults, so Reset and a license with missing fields
    /// end in the same state.
    /// </summary>
    private int seatCount = 1;
    private int edition = 1;
    private string licenseKey = string.Empty;

    /// <summary>
    /// The revoked serials are loaded once and the same array is given to both stores; the
    /// secondary store also receives an extra false argument.
    /// </summary>
    public LicenseManager() {
        long[] blockedSerials = LoadBlockedSerials();

        primaryStore = new LicenseStore(productName, storeKey);
        primaryStore.SetPublicKey(StringTable.GetString(411567978));
        primaryStore.SetRevokedNumbers(blockedSerials);

        secondaryStore = new LicenseStore(productName, storeKey, false);
        secondaryStore.SetPublicKey(StringTable.GetString(411567904));
        secondaryStore.SetRevokedNumbers(blockedSerials);
    }

    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LicenseManager));
    /// <summary>
    /// Static initializers run before the first instance constructor, so these are set before the
    /// constructor builds the stores.
    /// </summary>
    private static string storeKey = StringTable.GetString(411573260);
    private static string productName = StringTable.GetString(411626257);

    /// <summary>
    /// Creates the instance on the first call and returns the same instance afterwards.
    /// </summary>
    public static LicenseManager GetInstance() {
        if (myInstance == null) {
            myInstance = new LicenseManager();
        }
        return myInstance;
    }

    public string GetCustomerName() {
        return customerName;
    }

    public int GetEdition() {
        return edition;
    }

    /// <summary>
    /// Editions 2 and 3 get their own names; edition 4 and every other value, including the default
    /// 1, get the same name.
    /// </summary>
    public string GetEditionName() {
        if (edition == 2) {
            return StringTable.GetString(411610322);
        }
        if (edition == 3) {
            return StringTable.GetString(411567990);
        }
        if (edition == 4) {
            return StringTable.GetString(411567969);
        }
        return StringTable.GetString(411567969);
    }

    public string GetLicenseKey() {
        return licenseKey;
    }

    public string GetExtraInfo() {
        return extraInfo;
    }

    public int GetSeatCount() {
        return seatCount;
    }

    /// <summary>
    /// Returns a ParsedTicket, a ParsedLicense or null, and callers tell them apart with "as".
    /// Empty input, data carrying the outer prefix but not the full ticket prefix, and any parse
    /// exception all give null.
    /// </summary>
    private object ParseLicenseData(string data) {
        if (string.IsNullOrEmpty(data)) {
            return null;
        }
        try {
            log.Debug(StringTable.GetString(411567774) + data);
            if (data.StartsWith(StringTable.GetString(411623630))) {
                if (data.StartsWith(StringTable.GetString(411567746))) {
                    return ParseTicket(data);
                }
                return null;
            }
            return ParseLicense(data);
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Fields are positional after splitting on the separator: edition, customer, reference, seats,
    /// extra. Missing fields keep the ParsedLicense defaults, so two fields give an edition and a
    /// customer with reference "", 1 seat and no extra. A non-numeric seat count also keeps 1.
    /// </summary>
    private ParsedLicense ParseLicense(string data) {
        log.Info(StringTable.GetString(411567793));
        ParsedLicense license = new ParsedLicense();
        string[] parts = data.Split(new string[] { StringTable.GetString(411567703) }, StringSplitOptions.None);
        if (parts.Length > 0) {
            license.Edition = ParseEdition(parts[0]);
        }
        if (parts.Length > 1) {
            license.CustomerName = parts[1];
        }
        if (parts.Length > 2) {
            license.Reference = parts[2];
        }
        if (parts.Length > 3) {
            string seats = parts[3];
            if (!string.IsNullOrEmpty(seats)) {
                try {
                    license.SeatCount = int.Parse(seats);
                } catch (Exception) {
                }
            }
        }
        if (parts.Length > 4) {
            license.Extra = parts[4];
        }
        return license;
    }

    /// <summary>
    /// Exact, case-sensitive match against three strings; anything else maps to edition 1.
    /// </summary>
    private int ParseEdition(string text) {
        if (text.Equals(StringTable.GetString(411610322))) {
            return 2;
        }
        if (text.Equals(StringTable.GetString(411567711))) {
            return 3;
        }
        if (text.Equals(StringTable.GetString(411567680))) {
            return 4;
        }
        return 1;
    }

    /// <summary>
    /// The first field must equal the ticket marker, followed by name, product, edition and serial.
    /// A non-numeric serial makes ulong.Parse throw, which ParseLicenseData turns into null.
    /// </summary>
    private ParsedTicket ParseTicket(string data) {
        log.Info(StringTable.GetString(411567691));
        ParsedTicket ticket = new ParsedTicket();
        string[] parts = data.Split(new string[] { StringTable.GetString(411567703) }, StringSplitOptions.None);
        if (parts.Length < 1 || !parts[0].Equals(StringTable.GetString(411567746))) {
            return null;
        }
        if (parts.Length > 1) {
            ticket.Name = parts[1];
        }
        if (parts.Length > 2) {
            ticket.Product = parts[2];
        }
        if (parts.Length > 3) {
            ticket.Edition = ParseEdition(parts[3]);
        }
        if (parts.Length > 4) {
            ticket.Serial = ulong.Parse(parts[4]);
        }
        return ticket;
    }

    /// <summary>
    /// Asks the primary store when it validates the stored key, and the secondary store otherwise.
    /// </summary>
    public bool IsStoredActive() {
        if (primaryStore.Validate(licenseKey)) {
            return primaryStore.HasExpiry(licenseKey);
        }
        return secondaryStore.HasExpiry(licenseKey);
    }

    public DateTime GetStoredDate() {
        if (primaryStore.Validate(licenseKey)) {
            return primaryStore.GetExpiry(licenseKey);
        }
        return secondaryStore.GetExpiry(licenseKey);
    }

    /// <summary>
    /// Checks a key and name without changing the manager's fields. The store that accepts the key
    /// supplies embedded data, which is checked as either a license or a ticket. A valid result is
    /// downgraded to LISTED when that store's info text contains a marker. An exception produces an
    /// ERROR status with a generic message.
    /// </summary>
    public ValidationResult Validate(string key, string name) {
        ValidationResult result = new ValidationResult();
        result.Message = string.Empty;
        result.IsValid = false;
        result.Status = LicenseStatus.NOT_CHECKED;
        key = key.Trim();
        name = name.Trim();
        if (key == null || key.Equals(string.Empty)) {
            result.Message = StringTable.GetString(411567715);
            result.Status = LicenseStatus.ERROR;
            result.IsValid = false;
            return result;
        }
        try {
            string info = string.Empty;
            bool usePrimary = false;
            bool found = false;
            if (primaryStore.ValidateKey(key, out info)) {
                found = true;
                usePrimary = false;
            } else if (secondaryStore.ValidateKey(key, out info)) {
                found = true;
            }
            if (found) {
                object parsed = null;
                if (usePrimary) {
                    parsed = ParseLicenseData(primaryStore.GetEmbeddedData(key));
                } else {
                    parsed = ParseLicenseData(secondaryStore.GetEmbeddedData(key));
                }
                if (parsed == null) {
                    result.Message = StringTable.GetString(411567661);
                    result.Status = LicenseStatus.ERROR;
                    result.IsValid = false;
                } else {
                    ParsedLicense license = parsed as ParsedLicense;
                    if (license != null) {
                        result = ValidateLicense(license, key, name);
                    }
                    ParsedTicket ticket = parsed as ParsedTicket;
                    if (ticket != null) {
                        result = ValidateTicket(ticket, key, name);
                    }
                    // info comes from whichever ValidateKey call succeeded, so the marker test
                    // reads that store's report for the key.
                    if (result.IsValid && info.Contains(StringTable.GetString(411572715))) {
                        result.Message = StringTable.GetString(411572635);
                        result.Status = LicenseStatus.LISTED;
                        result.IsValid = false;
                    }
                }
            } else {
                result.Message = StringTable.GetString(411567661);
                result.Status = LicenseStatus.ERROR;
                result.IsValid = false;
            }
        } catch (Exception ex) {
            result.Message = StringTable.GetString(411572556);
            log.Error(StringTable.GetString(411572530), ex);
            result.Status = LicenseStatus.ERROR;
        }
        return result;
    }

    /// <summary>
    /// The only check is that the ticket's product equals the product name; passing it gives
    /// VALID_2PART.
    /// </summary>
    private ValidationResult ValidateTicket(ParsedTicket ticket, string key, string name) {
        ValidationResult result = new ValidationResult();
        result.Message = string.Empty;
        result.IsValid = false;
        result.Status = LicenseStatus.NOT_CHECKED;
        if (!StringTable.GetString(411626257).Equals(ticket.Product)) {
            result.Message = StringTable.GetString(411572441);
            result.Status = LicenseStatus.ERROR;
            result.IsValid = false;
            return result;
        }
        result.Message = StringTable.GetString(411572401);
        result.IsValid = true;
        result.Status = LicenseStatus.VALID_2PART;
        return result;
    }

    /// <summary>
    /// Needs a stored expiry, otherwise the result is ERROR. With expiry E, the warning window
    /// starts at E-5 days and grace ends at E+5 days. Now after E+5 gives EXPIRED; now between E
    /// and E+5 gives GRACE_PERIOD; now after E-5 gives SOON_TO_EXPIRE; earlier gives VALID. Edition
    /// 3, an expiry on or before a fixed cutoff, or a beta build turns the grace period into
    /// EXPIRED. The binary's signing time and the name match can still reject the result
    /// afterwards.
    /// </summary>
    private ValidationResult ValidateLicense(ParsedLicense license, string key, string name) {
        ValidationResult result = new ValidationResult();
        result.Message = string.Empty;
        result.IsValid = false;
        result.Status = LicenseStatus.NOT_CHECKED;
        bool stored = false;
        DateTime storedDate = DateTime.MinValue;
        if (primaryStore.Validate(key)) {
            stored = primaryStore.HasExpiry(key);
            if (stored) {
                storedDate = primaryStore.GetExpiry(key);
            }
        } else {
            stored = primaryStore.HasExpiry(key);
            if (stored) {
                storedDate = primaryStore.GetExpiry(key);
            }
        }
        if (stored) {
            DateTime expires = storedDate;
            DateTime graceEnd = expires.AddDays(5d);
            DateTime warnStart = expires.Subtract(TimeSpan.FromDays(5d));
            DateTime now = DateTime.Now;
            log.Debug(StringTable.GetString(411572346) + expires.ToString());
            bool noGrace = false;
            if (license.Edition == 3) {
                noGrace = true;
                log.Debug(StringTable.GetString(411572244));
            }
            if (expires.CompareTo(new DateTime(2012, 8, 1)) <= 0) {
                noGrace = true;
                log.Debug(StringTable.GetString(411572239));
            }
            int pastGrace = now.CompareTo(graceEnd);
            int pastExpiry = now.CompareTo(expires);
            int pastWarning = now.CompareTo(warnStart);
            // TimeSpan.Days truncates, so 2 days 23 hours left counts as 2.
            int daysLeft = expires.Subtract(now).Days;
            if (noGrace && pastExpiry > 0) {
                result.Message = StringTable.GetString(411572260) + expires.ToShortDateString() + StringTable.GetString(411573210);
                result.Status = LicenseStatus.EXPIRED;
                result.IsValid = false;
                return result;
            }
            if (pastGrace > 0) {
                result.Message = StringTable.GetString(411572260) + expires.ToShortDateString() + StringTable.GetString(411573210);
                result.Status = LicenseStatus.EXPIRED;
                result.IsValid = false;
                return result;
            }
            if (pastExpiry > 0) {
                if (Props.beta) {
                    result.Message = StringTable.GetString(411572260) + expires.ToShortDateString() + StringTable.GetString(411573210);
                    result.Status = LicenseStatus.EXPIRED;
                    result.IsValid = false;
                    return result;
                }
                result.Message = StringTable.GetString(411572260) + expires.ToShortDateString() + StringTable.GetString(411573210);
                result.Status = LicenseStatus.GRACE_PERIOD;
                result.IsValid = true;
            } else if (pastWarning > 0) {
                if (daysLeft == 1) {
                    result.Message = StringTable.GetString(411573220);
                } else {
                    result.Message = StringTable.GetString(411573161) + daysLeft + StringTable.GetString(411573085);
                }
                result.Status = LicenseStatus.SOON_TO_EXPIRE;
                result.IsValid = true;
            } else {
                // An expiry more than 733 whole days ahead is treated as an invalid key.
                if (daysLeft > 733) {
                    result.Message = StringTable.GetString(411567661);
                    result.Status = LicenseStatus.ERROR;
                    result.IsValid = false;
                    return result;
                }
                result.Message = StringTable.GetString(411573019);
                result.Status = LicenseStatus.VALID;
                result.IsValid = true;
            }
            // A zero signing time rejects the license outside beta builds. A signature dated after
            // the end of grace also rejects it; in both cases Status is left as the expiry step
            // set it.
            DateTime signingTime = WinCrypt.GetSigningTime(Directories.Install + StringTable.GetString(411573055));
            if (signingTime.Ticks == 0L) {
                if (!Props.beta) {
                    log.Error(StringTable.GetString(411572949));
                    result.Message = StringTable.GetString(411572979);
                    result.IsValid = false;
                    return result;
                }
            } else {
                int signedAfterGrace = signingTime.CompareTo(graceEnd);
                log.Debug(string.Concat(StringTable.GetString(411572909), expires.ToLocalTime(), StringTable.GetString(411572806), signingTime.ToLocalTime()));
                if (signedAfterGrace > 0) {
                    result.Message = StringTable.GetString(411572856);
                    result.IsValid = false;
                    return result;
                }
            }
        } else {
            result.Message = StringTable.GetString(411567661);
            result.Status = LicenseStatus.ERROR;
            result.IsValid = false;
        }
        // Only a plain VALID result gets the extended message listing seats above 1 and any extra
        // text.
        if (result.Status == LicenseStatus.VALID) {
            if (license.SeatCount > 1 || !string.IsNullOrEmpty(license.Extra)) {
                string message = StringTable.GetString(411572783);
                if (license.SeatCount > 1) {
                    message = string.Concat(message, StringTable.GetString(411613372), license.SeatCount, StringTable.GetString(411573696), license.SeatCount > 1 ? StringTable.GetString(411583674) : string.Empty);
                }
                if (!string.IsNullOrEmpty(license.Extra)) {
                    message = message + StringTable.GetString(411573748) + license.Extra;
                }
                message += StringTable.GetString(411625795);
                result.Message = message;
            }
        }
        // A license without a customer name passes only when its reference is empty too. A named
        // license must match the entered name ignoring case and also have an empty reference; an
        // empty entered name gives EMPTY_FIELD, and any other name gives a mismatch ERROR.
        if (license.CustomerName.Equals(string.Empty)) {
            if (IsEmptyField(license.Reference)) {
                log.Debug(StringTable.GetString(411573752));
                return result;
            }
            result.Message = StringTable.GetString(411573652);
            result.Status = LicenseStatus.ERROR;
            result.IsValid = false;
            return result;
        }
        if (license.CustomerName.ToUpperInvariant().Equals(name.ToUpperInvariant())) {
            log.Debug(StringTable.GetString(411573574));
            if (IsEmptyField(license.Reference)) {
                log.Debug(StringTable.GetString(411573752));
                return result;
            }
            result.Message = StringTable.GetString(411573652);
            result.Status = LicenseStatus.ERROR;
            result.IsValid = false;
            return result;
        }
        if (string.IsNullOrEmpty(name)) {
            result.Message = StringTable.GetString(411573629);
            result.Status = LicenseStatus.EMPTY_FIELD;
            result.IsValid = false;
            return result;
        }
        result.Message = StringTable.GetString(411573514);
        result.Status = LicenseStatus.ERROR;
        result.IsValid = false;
        return result;
    }

    /// <summary>
    /// Validates the stored key and customer again on every call, using the current clock.
    /// </summary>
    public bool IsLicenseValid() {
        ValidationResult result = Validate(licenseKey, customerName);
        return result.IsValid;
    }

    /// <summary>
    /// After a successful Validate, the key and status are stored and the embedded data is parsed
    /// again from the store that validates the key. Only a ParsedLicense updates customer, edition,
    /// seats and extra and fires the listeners, so an accepted ticket stores the key and status but
    /// keeps the previous edition. Exceptions are logged and the result built so far is returned.
    /// </summary>
    public ValidationResult Activate(string key, string name) {
        ValidationResult result = new ValidationResult();
        result.IsValid = false;
        key = key.Trim();
        name = name.Trim();
        try {
            result = Validate(key, name);
            if (result.IsValid) {
                licenseKey = key;
                status = result.Status;
                string data = null;
                if (primaryStore.Validate(licenseKey)) {
                    data = primaryStore.GetEmbeddedData(licenseKey);
                } else {
                    data = secondaryStore.GetEmbeddedData(licenseKey);
                }
                ParsedLicense license = ParseLicenseData(data) as ParsedLicense;
                if (license != null) {
                    customerName = license.CustomerName;
                    edition = license.Edition;
                    seatCount = license.SeatCount;
                    extraInfo = license.Extra;
                    if (statusChanged != null) {
                        statusChanged(edition);
                    }
                }
                return result;
            }
            log.Debug(result.Message);
        } catch (Exception ex) {
            log.Error(StringTable.GetString(411573491), ex);
        }
        return result;
    }

    /// <summary>
    /// Restores every field to its default and notifies listeners with edition 1.
    /// </summary>
    public void Reset() {
        licenseKey = string.Empty;
        customerName = string.Empty;
        seatCount = 1;
        extraInfo = string.Empty;
        edition = 1;
        status = LicenseStatus.NOT_CHECKED;
        if (statusChanged != null) {
            statusChanged(edition);
        }
    }

    /// <summary>
    /// Feature 3 needs edition 2, 3 or 4; features 2 and 4 through 10 need edition 2 or 3; feature
    /// 11 needs edition 2. Every other feature, and every feature under the default edition 1, is
    /// off.
    /// </summary>
    public bool IsFeatureEnabled(int feature) {
        switch (feature) {
            case 3:
                return edition == 2 || edition == 3 || edition == 4;
            case 2:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                return edition == 2 || edition == 3;
            case 11:
                return edition == 2;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns true only for exactly the empty string; whitespace counts as filled.
    /// </summary>
    public bool IsEmptyField(string value) {
        if (!value.Equals(string.Empty)) {
            log.Debug(StringTable.GetString(411573397));
            return false;
        }
        return true;
    }

    /// <summary>
    /// A missing cache file means no revoked serials.
    /// </summary>
    private long[] LoadBlockedSerials() {
        string cacheDir = Directories.Cache;
        string path = cacheDir + StringTable.GetString(411573329);
        if (!File.Exists(path)) {
            return new long[0];
        }
        string text = File.ReadAllText(path);
        List<long> serials = DecodeBlockedSerials(text);
        return serials.ToArray();
    }

    /// <summary>
    /// Base64-decodes the text, XORs each byte with a constant and inflates the result as raw
    /// deflate. The first 8 bytes give a count as an Int64 in machine byte order, followed by that
    /// many Int64 serials, so a count of 2 reads 24 bytes in total. Any failure is logged and the
    /// serials read so far are returned.
    /// </summary>
    private static List<long> DecodeBlockedSerials(string text) {
        List<long> serials = new List<long>();
        try {
            byte[] data = Convert.FromBase64String(text);
            for (int i = 0; i < data.Length; i++) {
                data[i] = (byte)(data[i] ^ 152);
            }
            using (MemoryStream memory = new MemoryStream(data)) {
                using (DeflateStream deflate = new DeflateStream(memory, CompressionMode.Decompress, true)) {
                    byte[] buffer = new byte[8];
                    deflate.Read(buffer, 0, 8);
                    long count = BitConverter.ToInt64(buffer, 0);
                    Console.WriteLine(StringTable.GetString(411573315) + count);
                    for (int i = 0; i < count; i++) {
                        deflate.Read(buffer, 0, 8);
                        long serial = BitConverter.ToInt64(buffer, 0);
                        Console.WriteLine(StringTable.GetString(411573367) + serial);
                        serials.Add(serial);
                    }
                }
            }
        } catch (Exception ex) {
            log.Debug(StringTable.GetString(411573369), ex);
        }
        return serials;
    }

    /// <summary>
    /// While the status is still NOT_CHECKED, the stored license is validated before the field is
    /// returned.
    /// </summary>
    public LicenseStatus GetStatus() {
        if (status == LicenseStatus.NOT_CHECKED) {
            IsLicenseValid();
        }
        return status;
    }

    /// <summary>
    /// Synchronized on an instance method locks this object, so adding and removing listeners
    /// cannot interleave.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddStatusListener(StatusChangedHandler handler) {
        statusChanged += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveStatusListener(StatusChangedHandler handler) {
        statusChanged -= handler;
    }

    /// <summary>
    /// Returns the ticket's name, or null when neither store validates the key, the data is empty
    /// or the data is not a ticket.
    /// </summary>
    internal string GetTicketName(string key) {
        string data = null;
        if (primaryStore.Validate(key)) {
            data = primaryStore.GetEmbeddedData(key);
        } else if (secondaryStore.Validate(key)) {
            data = secondaryStore.GetEmbeddedData(key);
        }
        if (string.IsNullOrEmpty(data)) {
            return null;
        }
        ParsedTicket ticket = ParseLicenseData(data) as ParsedTicket;
        if (ticket != null) {
            return ticket.Name;
        }
        return null;
    }

    /// <summary>
    /// Mutable result that starts as invalid with status NOT_CHECKED; the validators fill in all
    /// three fields on each path they take.
    /// </summary>
    internal sealed class ValidationResult {
        public bool IsValid;
        public string Message;
        public LicenseStatus Status;

        public ValidationResult() {
            IsValid = false;
            Message = null;
            Status = LicenseStatus.NOT_CHECKED;
        }
    }

    private sealed class ParsedLicense {
        /// <summary>
        /// Defaults apply whenever the split data has too few fields.
        /// </summary>
        public int Edition = 1;
        public string CustomerName = string.Empty;
        public string Reference = string.Empty;
        public int SeatCount = 1;
        public string Extra = string.Empty;
    }

    private sealed class ParsedTicket {
        /// <summary>
        /// Only assigned when a fifth field is present; it is not read anywhere else in this class.
        /// </summary>
        public ulong Serial;
        public string Name = string.Empty;
        /// <summary>
        /// Starts as the same product name that ValidateTicket compares against.
        /// </summary>
        public string Product = StringTable.GetString(411626257);
        public int Edition = 1;
    }

    /// <summary>
    /// Receives the edition in effect after Activate or Reset.
    /// </summary>
    public delegate void StatusChangedHandler(int edition);
}

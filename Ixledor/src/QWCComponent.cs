using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Scannify;
using Ixledor.Branding.DefaultTheme;
using Ixledor.UiElements;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

/// <summary>
/// The row of one device in a list (a hotspot client or a machine on the network): its icon, name
/// and addresses, a rescan and an expand button, and under it the rows of its services. The Tag is
/// the device's data.
/// </summary>
internal sealed class QWCComponent : UserControl
{
    private static readonly ILog log = LogManager.GetLogger(typeof(QWCComponent));
    private static readonly Dictionary<string, Image> icons = new Dictionary<string, Image>();

    private readonly MoveableComponent owner;
    private TableLayoutPanel header;
    private PictureBox icon;
    private Label nameLabel;
    private Label detailLabel;
    private PictureButton rescanButton;
    private PictureButton expandButton;
    private AccessIconSettings services;
    private string servicesIp;
    private bool expanded;
    private volatile bool busy;

    public QWCComponent(IxledorNOWClientData client, MoveableComponent owner)
    {
        Tag = client;
        this.owner = owner;
    }

    public QWCComponent getPhysicalComponent() { return this; }

    /// <summary>
    /// Builds the row on the UI thread; its handle is made here, so other threads can post to it.
    /// </summary>
    public void initialize()
    {
        Theme t = AppInfo.GetTheme();
        icon = new PictureBox();
        icon.Size = new Size(32, 32);
        icon.SizeMode = PictureBoxSizeMode.Zoom;
        nameLabel = new Label();
        nameLabel.AutoSize = true;
        nameLabel.Font = new Font(Font, FontStyle.Bold);
        detailLabel = new Label();
        detailLabel.AutoSize = true;
        FlowLayoutPanel texts = new FlowLayoutPanel();
        texts.FlowDirection = FlowDirection.TopDown;
        texts.Dock = DockStyle.Fill;
        texts.Controls.Add(nameLabel);
        texts.Controls.Add(detailLabel);
        rescanButton = NewButton(t.RefreshDefault, t.RefreshOver, t.RefreshDown);
        rescanButton.Click += new EventHandler(OnRescanClick);
        expandButton = NewButton(t.ListExpandDefault, t.ListExpandOver, t.ListExpandDown);
        expandButton.Click += new EventHandler(OnExpandClick);

        header = new TableLayoutPanel();
        header.ColumnCount = 4;
        header.RowCount = 1;
        header.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 38F));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 26F));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 26F));
        header.Controls.Add(icon, 0, 0);
        header.Controls.Add(texts, 1, 0);
        header.Controls.Add(rescanButton, 2, 0);
        header.Controls.Add(expandButton, 3, 0);
        header.Dock = DockStyle.Top;
        header.Height = 40;

        Controls.Add(header);
        Dock = DockStyle.Fill;
        Height = header.Height;
        CreateHandle();
        refreshDisplay();
    }

    private static PictureButton NewButton(Image rest, Image hover, Image pressed)
    {
        PictureButton button = new PictureButton();
        button.Size = new Size(20, 20);
        button.Anchor = AnchorStyles.None;
        button.RestImage = rest;
        button.HoverImage = hover;
        button.PressedImage = pressed;
        return button;
    }

    public void updateClientData(IxledorNOWClientData client)
    {
        Tag = client;
        refreshDisplay();
    }

    /// <summary>
    /// Shows the device's data; from another thread it is posted to the row's thread.
    /// </summary>
    public void refreshDisplay()
    {
        if (IsDisposed || !IsHandleCreated)
            return;
        if (InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(refreshDisplay));
            return;
        }
        IxledorNOWClientData data = (IxledorNOWClientData)Tag;
        nameLabel.Text = string.IsNullOrEmpty(data.hostname) ? data.IP : data.hostname;
        detailLabel.Text = string.Join("  ", new[] { data.IP, data.MacString, data.vendor }.Where(s => !string.IsNullOrEmpty(s)).ToArray());
        icon.Image = LoadIcon(data.icon);
        rescanButton.RestImage = busy ? AppInfo.GetTheme().RefreshProgress : AppInfo.GetTheme().RefreshDefault;
        rescanButton.Invalidate();
        if (services == null || servicesIp != data.IP)
        {
            if (services != null)
            {
                Controls.Remove(services);
                services.Dispose();
            }
            servicesIp = data.IP;
            services = new AccessIconSettings(data.IP);
            services.SetExpanded(expanded);
            services.SizeChanged += delegate { FitServices(); };
            Controls.Add(services);
            Controls.SetChildIndex(services, 0);
            refreshServices();
            FitServices();
        }
    }

    /// <summary>
    /// The row grows by its services while they show.
    /// </summary>
    private void FitServices()
    {
        Height = header.Height + services.Height;
    }

    /// <summary>
    /// Shows the services the scanner knows on the device; runs on the UI thread.
    /// </summary>
    public void refreshServices()
    {
        string ip = ((IxledorNOWClientData)Tag).IP;
        services.SetServices(string.IsNullOrEmpty(ip) ? new List<BaseServiceData>() : owner.GetServices(ip));
    }

    public void updateServices()
    {
        refreshServices();
    }

    /// <summary>
    /// True while a rescan asked for with the row's button runs.
    /// </summary>
    public bool isBusy() { return busy; }

    private void OnRescanClick(object sender, EventArgs e)
    {
        if (busy)
            return;
        busy = true;
        refreshDisplay();
        IxledorNOWClientData data = (IxledorNOWClientData)Tag;
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                owner.OnClientRescan(data);
            }
            catch (Exception ex)
            {
                log.Error(data.IP, ex);
            }
            busy = false;
            refreshDisplay();
        });
    }

    private void OnExpandClick(object sender, EventArgs e)
    {
        Theme t = AppInfo.GetTheme();
        expanded = !expanded;
        expandButton.RestImage = expanded ? t.ListCollapseDefault : t.ListExpandDefault;
        expandButton.HoverImage = expanded ? t.ListCollapseOver : t.ListExpandOver;
        expandButton.PressedImage = expanded ? t.ListCollapseDown : t.ListExpandDown;
        expandButton.Invalidate();
        services.SetExpanded(expanded);
    }

    /// <summary>
    /// The device picture embedded under the icon's name; missing art gives none.
    /// </summary>
    private static Image LoadIcon(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        lock (icons)
        {
            Image image;
            if (!icons.TryGetValue(name, out image))
            {
                Stream stream = typeof(QWCComponent).Assembly.GetManifestResourceStream(name);
                image = stream == null ? null : Image.FromStream(stream);
                icons[name] = image;
            }
            return image;
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using Ixledor.Plugin.Settings.Validation;
using Ixledor.ServiceComms.IxledorNOWServiceClient;

namespace Ixledor.Plugin.Settings
{
    /// <summary>
    /// One setting of a plugin, edited in the options and stored by the service. Value is a boxed
    /// int (edited by IntegerSettingControl) or a string (PasswordSettingControl).
    /// </summary>
    public class PluginSetting
    {
        public string Title;
        public string Description;
        public object Value;
        public SettingValidation Validation;
    }

    /// <summary>
    /// The options window (tray menu Options): under each plugin's name, one editor per setting,
    /// showing the value the service holds. OK confirms: each editor saves its setting.
    /// </summary>
    public class SettingsDialog : Form
    {
        public delegate void ConfirmHandler();

        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsDialog));

        private ConfirmHandler confirmed;

        private FlowLayoutPanel pages = new FlowLayoutPanel();

        public SettingsDialog()
        {
            Text = StringTable.GetString(411607293) + AppInfo.GetTheme().NameShort;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 300);

            pages.FlowDirection = FlowDirection.TopDown;
            pages.WrapContents = false;
            pages.AutoScroll = true;
            pages.SetBounds(8, 8, 344, 248);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(196, 266, 75, 23);
            ok.Click += delegate { if (confirmed != null) confirmed(); };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(277, 266, 75, 23);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { pages, ok, cancel });

            foreach (AvailablePlugin plugin in PluginHostImpl.GetInstance().GetPlugins())
            {
                try
                {
                    AddPage(plugin.Instance);
                }
                catch (Exception e)
                {
                    log.Error("Cannot show the settings of the plugin " + plugin.Instance.Name, e);
                }
            }
        }

        public void AddConfirmedHandler(ConfirmHandler handler)
        {
            confirmed += handler;
        }

        private void AddPage(IPlugin plugin)
        {
            PluginSetting[] settings = plugin.Settings;
            if (settings == null || settings.Length == 0)
                return;
            PluginSetting[] stored = GetStoredSettings(plugin.Name);
            Label heading = new Label();
            heading.Text = plugin.Name;
            heading.Font = new Font(Font, FontStyle.Bold);
            heading.AutoSize = true;
            pages.Controls.Add(heading);
            foreach (PluginSetting setting in settings)
            {
                PluginSetting saved = Array.Find(stored, s => s.Title == setting.Title);
                if (saved != null)
                    setting.Value = setting.Value is int ? int.Parse((string)saved.Value) : saved.Value;
                Control editor = setting.Value is int
                    ? (Control)new IntegerSettingControl(plugin.Name, setting, this)
                    : new PasswordSettingControl(plugin.Name, setting, this);
                // Mono sizes these auto-sized editors to nothing inside the flow panel.
                editor.AutoSize = false;
                editor.Size = new Size(320, 28);
                pages.Controls.Add(editor);
            }
        }

        /// <summary>The plugin's settings as the service holds them; none while it cannot be reached.</summary>
        private static PluginSetting[] GetStoredSettings(string pluginName)
        {
            IxledorWCFClient service = new IxledorWCFClient();
            try
            {
                return service.GetPluginSettings(pluginName);
            }
            catch (Exception e)
            {
                log.Warn("Cannot read the plugin settings from the service", e);
                return new PluginSetting[0];
            }
            finally
            {
                service.Close();
            }
        }
    }
}

namespace Ixledor.Plugin.Settings.Validation
{
    /// <summary>
    /// Checks a setting's value: null when valid, otherwise the reason.
    /// </summary>
    public abstract class SettingValidation
    {
        public abstract string IsValid(object value);
    }

    /// <summary>
    /// Marks a setting whose text is a password: its editor masks it. Any text is valid.
    /// </summary>
    public class ValidationPassword : SettingValidation
    {
        public override string IsValid(object value)
        {
            return value is string ? null : "Is not text";
        }
    }

    /// <summary>
    /// An integer setting that must lie between Minimum and Maximum (both included).
    /// </summary>
    public class ValidationInteger : SettingValidation
    {
        public int Minimum;
        public int Maximum;

        public ValidationInteger(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public override string IsValid(object value)
        {
            if (!(value is int))
                return "Is not a number";
            int number = (int)value;
            if (number < Minimum || number > Maximum)
                return "Must be between " + Minimum + " and " + Maximum;
            return null;
        }
    }
}

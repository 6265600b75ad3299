using System;
using System.Windows.Forms;
using Ixledor.Plugin.Settings.Validation;

namespace Ixledor.Plugin.Settings
{
    /// <summary>
    /// One setting of a plugin, edited in the options and stored by the service.
    /// </summary>
    public class PluginSetting
    {
        public string Title;
        public string Description;
        public object Value;
        public SettingValidation Validation;
    }

    /// <summary>
    /// The plugin settings page: its controls save their setting when it is confirmed.
    /// </summary>
    public class SettingsDialog : Form
    {
        public delegate void ConfirmHandler();

        private ConfirmHandler confirmed;

        public void AddConfirmedHandler(ConfirmHandler handler)
        {
            confirmed += handler;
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
    /// Marks a setting whose text is a password.
    /// </summary>
    public class ValidationPassword : SettingValidation
    {
        public override string IsValid(object value) { throw new NotImplementedException(); }
    }
}

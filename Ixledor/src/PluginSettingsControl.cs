using System;

using System.Windows.Forms;
using Ixledor.Plugin.Settings;

/// <summary>
/// Base UserControl used by the Settings interface in Ixledor.
/// </summary>
/// <remarks>
/// Ixledor's Settings interface allows for third party plugin developers
/// to place controls into the Ixledor configuration window.
/// To do this, create a subclass of <b>PluginSetting</b> that will hold as
/// member variables the settings for the specified plugin.  Create a subclass
/// of PluginSettingsControl that will allow the user to change the settings.
/// </remarks>
public class PluginSettingsControl : UserControl
{
    //name of the plugin
    protected String pluginName;

    //settings object containing settings for this plugin
    protected PluginSetting pluginSetting;

    /// <summary>
    /// Creates a new instance of PluginSettingsControl
    /// </summary>
    public PluginSettingsControl()
    {
    }

    /// <summary>
    /// Creates a new instance of PluginSettingsControl using the specified plugin name and PluginSetting
    /// </summary>
    public PluginSettingsControl(String name, PluginSetting settings, SettingsDialog dialog)
    {
        // Subclasses read and update this pair when the user confirms the dialog.
        this.pluginName = name;
        this.pluginSetting = settings;

        //registers the user control with the dialog passed to this control's constructor
        dialog.AddConfirmedHandler(new SettingsDialog.ConfirmHandler(this.OnSettingChanged));
    }

    /// <summary>
    /// Override this to apply or store pluginSetting; the base version does nothing.
    /// </summary>
    protected virtual void OnSettingChanged()
    {

    }
}

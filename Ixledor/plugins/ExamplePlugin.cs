// Example plugin: shows the host's contract; it is not part of the product's build. A plugin is a
// public class implementing Ixledor.Plugin.IPlugin (here through IMenuPlugin, which adds a tray menu
// item) in an assembly placed in the plugin folder, Plugins in the settings folder (see README).
using System.Windows.Forms;
using Ixledor.Plugin.Settings;
using Ixledor.Plugin.Settings.Validation;
using Ixledor.Plugin.UI;

public class ExamplePlugin : IMenuPlugin
{
    public string Name { get { return "Example"; } }

    public PluginSetting[] Settings
    {
        get
        {
            return new PluginSetting[] {
                new PluginSetting { Title = "Interval", Description = "Minutes between reminders (1 to 60)", Value = 5, Validation = new ValidationInteger(1, 60) },
                new PluginSetting { Title = "Password", Description = "Password of the example account", Value = "", Validation = new ValidationPassword() } };
        }
    }

    public ToolStripItem Menu
    {
        get { return new ToolStripMenuItem("Example plugin", null, (sender, e) => MessageBox.Show("Hello from the example plugin", Name)); }
    }
}

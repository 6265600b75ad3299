using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ixledor.Plugin
{
    /// <summary>
    /// What every plugin offers the program.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
    }

    /// <summary>
    /// A loaded plugin.
    /// </summary>
    public class AvailablePlugin
    {
        public IPlugin Instance;
    }

    public class AvailablePlugins : List<AvailablePlugin>
    {
    }

    /// <summary>
    /// Finds and loads the plugins.
    /// </summary>
    public class PluginHostImpl
    {
        private static PluginHostImpl instance;

        public static PluginHostImpl GetInstance()
        {
            if (instance == null)
                instance = new PluginHostImpl();
            return instance;
        }

        public AvailablePlugins GetMenuPlugins()
        {
            return new AvailablePlugins();
        }
    }
}

namespace Ixledor.Plugin.UI
{
    /// <summary>
    /// A plugin that adds an item to the tray menu.
    /// </summary>
    public interface IMenuPlugin : IPlugin
    {
        ToolStripItem Menu { get; }
    }
}

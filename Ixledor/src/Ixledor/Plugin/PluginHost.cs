using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Ixledor.Plugin.Settings;

namespace Ixledor.Plugin
{
    /// <summary>
    /// What every plugin offers the program: a public class with a parameterless constructor, in an
    /// assembly in the plugin folder (see PluginHostImpl.Folder).
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        /// <summary>The settings shown in the options window (none: null or empty).</summary>
        PluginSetting[] Settings { get; }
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
    /// Finds and loads the plugins. Each call reads the plugin folder again, so a plugin copied there
    /// shows in the next options window and, after a restart, in the tray menu.
    /// </summary>
    public class PluginHostImpl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PluginHostImpl));

        private static PluginHostImpl instance;

        /// <summary>The plugin folder: Plugins in the per-user settings folder.</summary>
        public static string Folder
        {
            get { return Ixledor.Library.Directories.Settings + "Plugins" + Path.DirectorySeparatorChar; }
        }

        public static PluginHostImpl GetInstance()
        {
            if (instance == null)
                instance = new PluginHostImpl();
            return instance;
        }

        /// <summary>
        /// Creates every plugin class of every assembly in the plugin folder. An assembly or a plugin
        /// that fails to load is logged and skipped.
        /// </summary>
        public AvailablePlugins GetPlugins()
        {
            AvailablePlugins plugins = new AvailablePlugins();
            if (!Directory.Exists(Folder))
                return plugins;
            foreach (string file in Directory.GetFiles(Folder, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        if (type.IsClass && !type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
                            plugins.Add(new AvailablePlugin { Instance = (IPlugin)Activator.CreateInstance(type) });
                    }
                }
                catch (Exception e)
                {
                    log.Error("Skipping the plugin " + file + ", it failed to load", e);
                }
            }
            return plugins;
        }

        public AvailablePlugins GetMenuPlugins()
        {
            AvailablePlugins menus = new AvailablePlugins();
            menus.AddRange(GetPlugins().FindAll(p => p.Instance is UI.IMenuPlugin));
            return menus;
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

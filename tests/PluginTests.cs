using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ixledor.Plugin;
using Ixledor.Plugin.Settings;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Microsoft.CSharp;
using Xunit;

namespace Ixledor.Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            TestSandbox.Enter();
            UiOptionsStore.SaveOptions();
            if (Directory.Exists(PluginHostImpl.Folder))
                Directory.Delete(PluginHostImpl.Folder, true);
        }

        /// <summary>Builds the example plugin (Ixledor/plugins) into the plugin folder.</summary>
        private static void InstallExamplePlugin()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Ixledor/plugins/ExamplePlugin.cs");
            CompilerParameters options = new CompilerParameters(new[] {
                typeof(PluginHostImpl).Assembly.Location, "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" });
            Directory.CreateDirectory(PluginHostImpl.Folder);
            options.OutputAssembly = PluginHostImpl.Folder + "ExamplePlugin.dll";
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Output.Cast<string>()));
        }

        private static int CountExampleItems()
        {
            using (TrayContextMenu menu = new TrayContextMenu())
                return menu.Items.Cast<ToolStripItem>().Count(i => i.Text == "Example plugin");
        }

        /// <summary>
        /// The tray menu shows the item of each plugin in the plugin folder; without the folder it
        /// shows none, and an assembly that does not load is skipped without losing the others.
        /// </summary>
        [Fact]
        public void TrayMenuShowsTheItemsOfThePluginsThatLoad()
        {
            Assert.Equal(0, CountExampleItems());

            InstallExamplePlugin();
            File.WriteAllText(PluginHostImpl.Folder + "Broken.dll", "not an assembly");

            Assert.Equal(1, CountExampleItems());
        }

        /// <summary>The Interval text after pressing OK and opening the options again.</summary>
        private static string ConfirmInterval(string text)
        {
            using (SettingsDialog options = new SettingsDialog())
            {
                options.Show();
                Find<TextBox>(Find<IntegerSettingControl>(options)).Text = text;
                ((Button)options.AcceptButton).PerformClick();
            }
            using (SettingsDialog reopened = new SettingsDialog())
            {
                reopened.Show();
                return Find<TextBox>(Find<IntegerSettingControl>(reopened)).Text;
            }
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// OK in the options saves an integer setting to the service only when it is a number within
        /// the validator's range (the example's Interval: 1 to 60, 5 by default).
        /// </summary>
        [Fact]
        public void OptionsSaveAnIntegerSettingOnlyWhenItIsANumberInRange()
        {
            File.Delete(IxledorWCFClient.StateFile);
            new IxledorWCFClient().StartService();
            InstallExamplePlugin();

            Assert.Equal("5", ConfirmInterval("61"));
            Assert.Equal("5", ConfirmInterval("3x"));
            Assert.Empty(new IxledorWCFClient().GetPluginSettings("Example"));

            Assert.Equal("30", ConfirmInterval("30"));
            Assert.Equal("30", new IxledorWCFClient().GetPluginSettings("Example").Single().Value);
        }

        /// <summary>
        /// The Interval box lets through the keys that edit a number (Home, End, Delete, keypad
        /// digits) and blocks letters.
        /// </summary>
        [Fact]
        public void IntegerSettingBlocksLettersButNotEditingKeys()
        {
            File.Delete(IxledorWCFClient.StateFile);
            new IxledorWCFClient().StartService();
            InstallExamplePlugin();
            using (SettingsDialog options = new SettingsDialog())
            {
                options.Show();
                TextBox box = Find<TextBox>(Find<IntegerSettingControl>(options));
                System.Reflection.MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                foreach (Keys key in new[] { Keys.Home, Keys.End, Keys.Delete, Keys.NumPad5, Keys.A })
                {
                    KeyEventArgs args = new KeyEventArgs(key);
                    keyDown.Invoke(box, new object[] { args });
                    Assert.Equal(key == Keys.A, args.SuppressKeyPress);
                }
            }
        }
    }
}

using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Ixledor.Tests
{
    public class TrayProgramTests
    {
        public TrayProgramTests()
        {
            TestSandbox.Enter();
        }

        /// <summary>
        /// The main form builds the tray menu as Main starts it; unlicensed, the restart item is
        /// greyed and the store item is shown.
        /// </summary>
        [Fact]
        public void MainFormBuildsTheWholeTrayMenu()
        {
            UiOptionsStore.SaveOptions();
            MainForm form = new MainForm(false);
            try
            {
                ToolStripItemCollection items = TrayContextMenu.Instance().Items;
                string[] texts = items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                string name = AppInfo.GetTheme().NameShort;

                Assert.Equal(new[] {
                    StringTable.GetString(411610161) + name, "",
                    StringTable.GetString(411610149), StringTable.GetString(411611091), StringTable.GetString(411610761), "",
                    StringTable.GetString(411607506), StringTable.GetString(411607498), StringTable.GetString(411607526),
                    StringTable.GetString(411607453), StringTable.GetString(411607420),
                    StringTable.GetString(411607293) + name, StringTable.GetString(411607264), StringTable.GetString(411607186) + name, "",
                    StringTable.GetString(411607169) }, texts.Select(t => t ?? "").ToArray());

                var service = (ToolStripMenuItem)items[3];
                Assert.Equal(8, service.DropDownItems.Count);
                var restart = ((ToolStripMenuItem)items[4]).DropDownItems[0];
                Assert.False(restart.Enabled);
                Assert.Equal(StringTable.GetString(411610720) + StringTable.GetString(411610629), restart.Text);
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}

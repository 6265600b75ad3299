using System;
using Xunit;

namespace Ixledor.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void RegistryStringsAreWrittenReadAndDeleted()
        {
            string key = "Software\\IxledorTests\\" + Guid.NewGuid().ToString("N");
            var root = Microsoft.Win32.Registry.CurrentUser;

            Assert.Null(Library.Registry.ReadString(root, key, "Email"));
            Library.Registry.WriteString(root, key, "Email", "someone@example.org");
            Assert.Equal("someone@example.org", Library.Registry.ReadString(root, key, "Email"));
            Library.Registry.DeleteKey(root, key, "Email");
            Assert.Null(Library.Registry.ReadString(root, key, "Email"));
            Library.Registry.DeleteKey(root, key + "\\missing", "Email");
            root.DeleteSubKeyTree(key);
        }

        [Fact]
        public void BuildPropsLoadsItsEmbeddedSettings()
        {
            BuildProps props = BuildProps.Props;
            Assert.False(string.IsNullOrEmpty(props.baseUrl));
            Assert.False(string.IsNullOrEmpty(props.updatesFile));
            Assert.NotEqual(new Version(0, 0, 0, 0), props.Version);
            Assert.Equal(props.Version.ToString(), props.FullVersionStr);
        }

        /// <summary>Text set while the box is disabled still gets its extension and is announced.</summary>
        [Fact]
        public void ADisabledExtensionedTextBoxKeepsItsExtension()
        {
            using (var box = new UiElements.ExtensionedTextBox())
            {
                box.SetPrepend(false);
                box.SetExtension(".txt");
                box.Enabled = false;
                int changes = 0;
                box.TextChanged += (sender, e) => changes++;

                box.Text = "notes";

                Assert.Equal("notes.txt", box.Text);
                Assert.NotEqual(0, changes);
            }
        }
    }
}

// Example: shows a caller the Ixledor.UiElements controls and the library calls that the tray program
// does not use; it is not part of the product's build. The README compiles it against the built
// assemblies with mcs and runs it under Xvfb.
using System;
using System.Drawing;
using System.Windows.Forms;
using Ixledor;
using Ixledor.UiElements;

public static class Example
{
    [STAThread]
    public static void Main()
    {
        Form form = new Form { Text = "UiElements example", ClientSize = new Size(260, 200) };

        // With prepend off the extension stays at the end of whatever is typed.
        ExtensionedTextBox textBox = new ExtensionedTextBox { Location = new Point(10, 10), Width = 240, BorderColor = Color.SteelBlue };
        textBox.SetPrepend(false);
        textBox.SetExtension(".txt");
        textBox.Text = "notes";

        FlatComboBox comboBox = new FlatComboBox { Location = new Point(10, 45), Width = 240, BorderColor = Color.SteelBlue };
        comboBox.Items.AddRange(new object[] { "WPA2", "WPA", "Open" });
        comboBox.SelectedIndex = 0;

        PictureButtonWithText button = new PictureButtonWithText { Location = new Point(10, 80), Size = new Size(240, 40), BackColor = Color.SteelBlue };
        button.setText("Connect");

        SelectablePanel panel = new SelectablePanel { Location = new Point(10, 130), Size = new Size(240, 60), BorderStyle = BorderStyle.FixedSingle };
        panel.Controls.Add(new Label { Text = "Selectable panel", Dock = DockStyle.Top });

        form.Controls.AddRange(new Control[] { textBox, comboBox, button, panel });

        Console.WriteLine("Text box: " + textBox.Text);
        Console.WriteLine("Icon for .txt: " + (IconFinder.IconFromExtension(".txt", IconFinder.SystemIconSize.Small) ?? (object)"null"));
        Console.WriteLine("URL variables: " + UrlDecoration.GetUrlVariables());
        Application.Run(form);
    }
}

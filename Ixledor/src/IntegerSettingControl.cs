/*
 * Edits one integer plugin setting as a label beside a text box. On Load the title, tooltip and
 * current value are shown, and the box turns red when validation rejects the value; each text
 * change repeats that check. Key presses without modifiers are filtered to block letters and
 * symbols, and pasted text is reduced to its digits. OnSettingChanged parses and validates the
 * text and, only when the number differs from the stored one, writes it into pluginSetting and
 * sends it through a new IxledorWCFClient, restoring the old value if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ixledor.Plugin.Settings;
using Ixledor.Plugin.Settings.Validation;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using System.Drawing;

public sealed class IntegerSettingControl : PluginSettingsControl {
	System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanel1;
    private Label _title;
    private TextBox _value;

    public IntegerSettingControl(string name, PluginSetting setting, SettingsDialog dialog)
        : base(name, setting, dialog) {
        
		InitializeComponent();
	}
	
	/// <summary>
	/// pluginSetting.Value must hold a boxed int, or the cast throws before the box is filled.
	/// Validation.IsValid returns null for a valid number and error text otherwise; any exception
	/// from it also marks the box red.
	/// </summary>
	void IntegerSettingControl_Load(object sender, EventArgs _)
	{
        _title.Text = pluginSetting.Title;

        ToolTip toolTip = new ToolTip();
        toolTip.SetToolTip(_title, pluginSetting.Description);

        int value = (int)pluginSetting.Value;
        _value.Text = "" + value;

        string error = null;
        try {
            error = pluginSetting.Validation == null ? null : pluginSetting.Validation.IsValid(Int32.Parse(_value.Text));
        } catch (Exception e) {
            error = "Is not a number";
        }

        if (error != null) {
            _value.BackColor = Color.Red;
        } else {
            _value.BackColor = Color.White;
        }
	}

    /// <summary>
    /// With no Validation the colour is never changed here. Empty text or "12a" fails Int32.Parse,
    /// and "9999999999", which fits MaxLength 10, is above 2147483647 and overflows, so each turns
    /// the box red.
    /// </summary>
    private void TextBox_TextChanged(object sender, EventArgs _) {
        //Is this value valid?
        if (pluginSetting.Validation != null) {
            string error = null;
            try {
                error = pluginSetting.Validation == null ? null : pluginSetting.Validation.IsValid(Int32.Parse(_value.Text));
            } catch (Exception e) {
                error = "Is not a number";
            }
            if (error != null) {
                _value.BackColor = Color.Red;
            }
            else {
                _value.BackColor = Color.White;
            }
        }
    }

    private void _value_KeyDown(object sender, KeyEventArgs e) {
        switch(e.KeyCode) {
            case Keys.PageUp:
            case Keys.PageDown:
            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
            case Keys.Home:
            case Keys.End:
            case Keys.Delete:
                // Navigation and delete keys always pass through, even with modifiers held.
                e.SuppressKeyPress = false;
                break;
            default:
                // The key code is treated as a character, so digit keys pass, while letters and
                // many OEM key codes are blocked when no modifier is held. Keypad digits, whose
                // codes read as letters, pass too.
                char key = (char)e.KeyCode;
                bool isOtherKey = e.Control || e.Alt || e.Shift;
                bool isInValidKey = !(e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) && (Char.IsLetter(key)
                            || Char.IsSymbol(key)
                            || Char.IsWhiteSpace(key)
                            || Char.IsPunctuation(key));
                // With Ctrl, Alt or Shift held nothing is suppressed here, so shortcuts such as
                // Ctrl+C and Ctrl+V reach the box.
                if (!isOtherKey) {
                    // If we are pressing any keys that are in valid key
                    // we suppress the keypress (do not write anything into textbox)
                    if (isInValidKey) {
                        e.SuppressKeyPress = true;
                    }
                }
                // Suppress paste and keep only numbers
                if (e.Control && e.KeyCode == Keys.V) {
                    string clipboardText = Clipboard.GetText();
                    string clipboardDigits = string.Empty;
                    for(int i =0; i < clipboardText.Length; i++) {
                        if(Char.IsDigit(clipboardText[i])) {
                            clipboardDigits += clipboardText[i].ToString();
                        }
                    }
                    // Equal strings mean every character is a digit, or the clipboard is empty, so
                    // the normal paste goes ahead. Otherwise the digits replace the selection by
                    // hand: text "50" with the caret at 1 and clipboard "a7" becomes "570" with
                    // the caret at 2.
                    if(clipboardDigits != clipboardText) {
                        e.SuppressKeyPress = true;

                        TextBox ourTextBoxControl = (TextBox)sender;
                        int rememberStartSelection = ourTextBoxControl.SelectionStart;
                        string controlText = ourTextBoxControl.Text;
                        // Remove selection text
                        controlText = controlText.Remove(ourTextBoxControl.SelectionStart, ourTextBoxControl.SelectionLength);
                        // Add numbers to textbox
                        controlText = controlText.Insert(ourTextBoxControl.SelectionStart, clipboardDigits);
                        // Set new text
                        ourTextBoxControl.Text = controlText;
                        // Set cursor
                        ourTextBoxControl.SelectionStart = rememberStartSelection + clipboardDigits.Length;

                    } else {
                        e.SuppressKeyPress = false;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Numeric text that fails validation stays in the box and is not saved. Parse or service
    /// failures land in the catch, which also undoes pluginSetting.Value, because that is set
    /// before SetPluginSetting is called.
    /// </summary>
    protected override void OnSettingChanged() {
        int originalValue = (int)pluginSetting.Value;
        IxledorWCFClient service = null;
        try {

            // Can throw an exception:
            if (pluginSetting.Validation == null || pluginSetting.Validation.IsValid(int.Parse(_value.Text)) == null) {
                int value = int.Parse(_value.Text);
                // Just in case, lets not reset the service all the time
                if (value != originalValue) {
                    pluginSetting.Value = value;
                    service = new IxledorWCFClient();
                    service.SetPluginSetting(pluginName, pluginSetting);
                }

            }
        }
        catch (Exception e) {
            pluginSetting.Value = originalValue;
            _value.Text = "" + originalValue;
        }
        finally {
            // Close can itself throw; Abort is then called on the same client instead.
            try {
                if (service != null) {
                    service.Close();
                    service = null;
                }
            } catch (Exception e) {
                if (service != null) {
                    service.Abort();
                }
            }

        }
    }
	
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The TextChanged and KeyDown handlers are attached here, so Load's write to _value.Text
	/// already runs the TextChanged check; the sample text is replaced on Load.
	/// </summary>
	void InitializeComponent()
	{
		this.tableLayoutPanel1 = new TableLayoutPanel();
		this._title = new Label();
		this._value = new TextBox();
		this.tableLayoutPanel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanel1
		// 
		this.tableLayoutPanel1.AutoSize = true;
		this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
		this.tableLayoutPanel1.ColumnCount = 2;
		this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
		this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
		this.tableLayoutPanel1.Controls.Add(this._title, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this._value, 1, 0);
		this.tableLayoutPanel1.Dock = DockStyle.Top;
		this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		this.tableLayoutPanel1.RowCount = 2;
		this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
		this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		this.tableLayoutPanel1.Size = new System.Drawing.Size(150, 26);
		this.tableLayoutPanel1.TabIndex = 0;
		// 
		// _title
		// 
		this._title.AutoEllipsis = true;
		this._title.AutoSize = true;
		this._title.Dock = DockStyle.Top;
		this._title.Location = new System.Drawing.Point(3, 3);
		this._title.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
		this._title.Name = "_title";
		this._title.Size = new System.Drawing.Size(54, 13);
		this._title.TabIndex = 2;
		this._title.Text = "_title";
		this._title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _value
		// 
		this._value.Dock = DockStyle.Fill;
		this._value.Location = new System.Drawing.Point(63, 3);
		this._value.MaxLength = 10;
		this._value.Name = "_value";
		this._value.Size = new System.Drawing.Size(84, 20);
		this._value.TabIndex = 3;
        this._value.Text = "1234567890";
		this._value.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
        this._value.KeyDown += new KeyEventHandler(_value_KeyDown);
		// 
		// SettingsNumericUpDown
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add(this.tableLayoutPanel1);
		this.Name = "SettingsNumericUpDown";
		this.Load += new System.EventHandler(this.IntegerSettingControl_Load);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
}

/*
 * Edits one string plugin setting, following the same load, validate-on-change and save-or-revert
 * flow as the integer control but comparing and storing text, with no key filtering. The box shows
 * bullets only when the setting's Validation is a ValidationPassword.
 */
using System;
using System.Windows.Forms;
using Ixledor.Plugin.Settings;
using Ixledor.Plugin.Settings.Validation;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using System.Drawing;

public sealed class PasswordSettingControl : PluginSettingsControl {
    System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanel1;
    private Label _title;
    private TextBox _value;

    public PasswordSettingControl(string name, PluginSetting setting, SettingsDialog dialog) : base(name, setting, dialog) {
    	InitializeComponent();
    }

    void PasswordSettingControl_Load(object sender, EventArgs _) {
        _title.Text = pluginSetting.Title;

        ToolTip toolTip = new ToolTip();
        toolTip.SetToolTip(_title, pluginSetting.Description);

        // A null Value casts to a null string without error.
        string value = (string)pluginSetting.Value;
        _value.Text = value;

        if(pluginSetting.Validation != null && pluginSetting.Validation is ValidationPassword) {
            _value.PasswordChar = '•';
        }

        // Without Validation the box keeps its default colour; with it, a non-null error string
        // from IsValid paints it red.
        if (pluginSetting.Validation != null) {
            string error = pluginSetting.Validation == null ? null : pluginSetting.Validation.IsValid(_value.Text);
            if (error != null) {
                _value.BackColor = Color.Red;
            }
            else {
                _value.BackColor = Color.White;
            }
        }
    }

	void TextBox_TextChanged(object sender, EventArgs e)
	{
        //Is this input valid:
        if (pluginSetting.Validation != null) {
            string error = pluginSetting.Validation == null ? null : pluginSetting.Validation.IsValid(_value.Text);
            if (error != null) {
                _value.BackColor = Color.Red;
            }
            else {
                _value.BackColor = Color.White;
            }
        }
	}

    /// <summary>
    /// String.Equals compares ordinally and treats null apart from empty, so a stored null with an
    /// empty box counts as a change and sends "" to the service.
    /// </summary>
    protected override void OnSettingChanged() {
        string originalValue = (string)pluginSetting.Value;
        IxledorWCFClient service = null;
        try {
            // Can throw an exception
            if (pluginSetting.Validation == null || pluginSetting.Validation.IsValid(_value.Text) == null) {

                // Just in case, lets not reset the service all the time
                if (!String.Equals(_value.Text, originalValue)) {
                    pluginSetting.Value = _value.Text;
                    service = new IxledorWCFClient();
                    service.SetPluginSetting(pluginName, pluginSetting);
                }

            }
        } catch (Exception e) {
            // Value may already hold the new text when SetPluginSetting throws, so it is put back;
            // ?? keeps a null original out of the box.
            pluginSetting.Value = originalValue;
            _value.Text = originalValue ?? String.Empty;

        } finally {
            // If Close throws, Abort is called on the same client.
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

    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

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
		this._value.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this._value.Location = new System.Drawing.Point(63, 3);
        this._value.MaxLength = 100;
		this._value.Name = "_value";
		this._value.Size = new System.Drawing.Size(84, 20);
		this._value.TabIndex = 3;
		this._value.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
		// 
		// SettingsTextBox
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.Controls.Add(this.tableLayoutPanel1);
		this.Name = "SettingsTextBox";
		this.Load += new System.EventHandler(this.PasswordSettingControl_Load);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}

/*
 * Small fixed dialog prefilled with the given text; OK, or Enter through AcceptButton, copies the
 * box into EnteredText and closes, while Cancel or Escape closes and leaves EnteredText empty.
 */
using System;
using System.Windows.Forms;

internal sealed class InputDialog : Form {
    System.ComponentModel.IContainer components;
    private TextBox _value;
    private Button _cancel;
    private Button _ok;

    public string EnteredText = string.Empty;

    public InputDialog(string text) {
        InitializeComponent();
        _value.Text = text;
    }

    void Cancel_Click(object sender, EventArgs e) {
        Close();
    }

    void Ok_Click(object sender, EventArgs e) {
        EnteredText = _value.Text;
        Close();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputDialog));
        this._value = new TextBox();
        this._cancel = new Button();
        this._ok = new Button();
        this.SuspendLayout();
        // 
        // _value
        // 
        this._value.Location = new System.Drawing.Point(9, 13);
        this._value.Name = "_value";
        this._value.Size = new System.Drawing.Size(277, 20);
        this._value.TabIndex = 0;
        // 
        // _cancel
        // 
        this._cancel.DialogResult = DialogResult.Cancel;
        this._cancel.Location = new System.Drawing.Point(211, 39);
        this._cancel.Name = "_cancel";
        this._cancel.Size = new System.Drawing.Size(75, 23);
        this._cancel.TabIndex = 1;
        this._cancel.Text = "Cancel";
        this._cancel.UseVisualStyleBackColor = true;
        this._cancel.Click += new System.EventHandler(this.Cancel_Click);
        // 
        // _ok
        // 
        this._ok.Location = new System.Drawing.Point(130, 39);
        this._ok.Name = "_ok";
        this._ok.Size = new System.Drawing.Size(75, 23);
        this._ok.TabIndex = 2;
        this._ok.Text = "OK";
        this._ok.UseVisualStyleBackColor = true;
        this._ok.Click += new System.EventHandler(this.Ok_Click);
        // 
        // InputDialog
        // 
        this.AcceptButton = this._ok;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this._cancel;
        this.ClientSize = new System.Drawing.Size(296, 70);
        this.Controls.Add(this._ok);
        this.Controls.Add(this._cancel);
        this.Controls.Add(this._value);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.Name = "InputDialog";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "Input";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

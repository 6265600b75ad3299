using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;

/// <summary>
/// Lets the user send a report (name, e-mail and a description) to the reporting server through
/// Reporter. An empty description is refused. onSubmitted runs once the report is sent and the
/// form has closed.
/// </summary>
internal class ReportBugs : Form
{
    private static readonly ILog log = LogManager.GetLogger(typeof(ReportBugs));

    public delegate void SubmittedHandler();

    public SubmittedHandler onSubmitted;

    private readonly string kind;
    private readonly TextBox nameBox = new TextBox();
    private readonly TextBox emailBox = new TextBox();
    private readonly TextBox descriptionBox = new TextBox();
    private readonly Label footNote = new Label();
    private bool submitted;

    public ReportBugs(string title, string heading, string description) : this("bug", title, heading, description)
    {
    }

    protected ReportBugs(string kind, string title, string heading, string description)
    {
        this.kind = kind;

        Label headingLabel = new Label();
        headingLabel.AutoSize = true;
        headingLabel.Font = new Font(headingLabel.Font, FontStyle.Bold);
        headingLabel.Text = heading;

        descriptionBox.Multiline = true;
        descriptionBox.ScrollBars = ScrollBars.Vertical;
        descriptionBox.Dock = DockStyle.Fill;
        descriptionBox.Text = description;
        nameBox.Dock = DockStyle.Fill;
        emailBox.Dock = DockStyle.Fill;
        footNote.AutoSize = true;

        Button sendButton = new Button();
        sendButton.AutoSize = true;
        sendButton.Text = "Send";
        sendButton.Click += new EventHandler(this.OnSendClicked);

        Button cancelButton = new Button();
        cancelButton.AutoSize = true;
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;

        FlowLayoutPanel buttons = new FlowLayoutPanel();
        buttons.AutoSize = true;
        buttons.Anchor = AnchorStyles.Right;
        buttons.Controls.Add(sendButton);
        buttons.Controls.Add(cancelButton);

        TableLayoutPanel layout = new TableLayoutPanel();
        layout.Dock = DockStyle.Fill;
        layout.Padding = new Padding(8);
        layout.ColumnCount = 2;
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        layout.Controls.Add(headingLabel, 0, 0);
        layout.SetColumnSpan(headingLabel, 2);
        AddRow(layout, "Name:", nameBox, 1);
        AddRow(layout, "E-mail:", emailBox, 2);
        AddRow(layout, "Message:", descriptionBox, 3);
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        layout.Controls.Add(footNote, 0, 4);
        layout.SetColumnSpan(footNote, 2);
        layout.Controls.Add(buttons, 1, 5);

        this.Controls.Add(layout);
        this.CancelButton = cancelButton;
        this.ClientSize = new Size(440, 320);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = title;
        this.FormClosed += new FormClosedEventHandler(this.OnClosed);
    }

    private static void AddRow(TableLayoutPanel layout, string label, Control box, int row)
    {
        Label caption = new Label();
        caption.AutoSize = true;
        caption.Text = label;
        layout.Controls.Add(caption, 0, row);
        layout.Controls.Add(box, 1, row);
    }

    public void setFootNote(string text)
    {
        footNote.Text = text;
    }

    private void OnSendClicked(object sender, EventArgs e)
    {
        Ixledor.Errors error = new Ixledor.Errors();
        if (descriptionBox.Text.Trim().Length == 0)
        {
            error.errorText = "Please enter a message.";
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_REPORT_DESCRIPTION;
            ErrorDialogs.ShowErrorDialog(error, this.Text, log);
            return;
        }
        try
        {
            Reporter.SendMessage(kind, nameBox.Text, emailBox.Text, descriptionBox.Text);
        }
        catch (Exception ex)
        {
            error.errorText = "The report could not be sent. Check the internet connection.";
            error.errorCode = (uint)Ixledor.ErrorNumbers.UI_REPORT_GENERIC;
            ErrorDialogs.ShowErrorDialog(error, this.Text, log, ex);
            return;
        }
        submitted = true;
        DialogResult = DialogResult.OK;
    }

    private void OnClosed(object sender, FormClosedEventArgs e)
    {
        if (submitted && onSubmitted != null)
        {
            onSubmitted();
        }
    }
}

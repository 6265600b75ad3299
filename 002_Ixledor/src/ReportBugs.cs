using System;
using System.Windows.Forms;

internal sealed class ReportBugs : Form
{
    public delegate void SubmittedHandler();

    public SubmittedHandler onSubmitted;

    public ReportBugs(string title, string heading, string description) { throw new NotImplementedException(); }

    public void setFootNote(string text) { throw new NotImplementedException(); }
}

using System;
using System.Windows.Forms;

internal sealed class FeedbackDialog : Form
{
    public FeedbackDialog() { throw new NotImplementedException(); }
}

using System;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Label that adjusts its height to fit its word-wrapped text
/// </summary>
public sealed class AutoSizeLabel : Label
{
    private bool isResizing; // used to stop reentrant resizing
    
    public AutoSizeLabel()
    {
        // AutoSize is kept off so the width stays fixed and only the height follows the text.
        this.AutoSize = false;
    }

    private void fitHeightToText()
    {
        if (isResizing)
        {
            return;
        }

        try
        {
            // Setting Height below raises OnSizeChanged, which calls this method again. The flag
            // stops that nested call.
            isResizing = true;
            // Unbounded height, so the measured height is exactly what the wrapped text needs at
            // the current width.
            Size maxSize = new Size(this.Width, System.Int32.MaxValue);
            maxSize = TextRenderer.MeasureText(this.Text, this.Font, maxSize, TextFormatFlags.WordBreak);
            this.Height = maxSize.Height;
        }
        finally
        {
            isResizing = false;
        }
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
        base.OnTextChanged(e);
        fitHeightToText();
    }

    protected override void OnFontChanged(System.EventArgs e)
    {
        base.OnFontChanged(e);
        fitHeightToText();
    }

    protected override void OnSizeChanged(System.EventArgs e)
    {
        base.OnSizeChanged(e);
        fitHeightToText();
    }
}

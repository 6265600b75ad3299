/*
 * An IconComboBox drawn flat and double-buffered, with the same border painting as FlatComboBox.
 * borderPen is drawn after the base handles message 0xF, BorderColor swaps in a two-pixel pen, and
 * OnResize invalidates so the border is redrawn.
 */
using System;
using Ixledor.UiElements.vbAccelerator.Components.Controls;
using System.Windows.Forms;
using System.Drawing;


namespace Ixledor.UiElements
{
    public class ImagedComboBox : IconComboBox
    {
        private Color borderColor;

        public ImagedComboBox()
            : base()
        {
            DoubleBuffered = true;
            FlatStyle = FlatStyle.Flat;
        }

        private Pen borderPen = new Pen(Color.Black);
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0xF)
            {
                using (Graphics g = CreateGraphics())
                    g.DrawRectangle(borderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                borderPen.Dispose();
                borderPen = new Pen(borderColor, 2);

                Invalidate();
            }
        }

        /// <summary>
        /// Hides the base SelectedItem with a typed getter that returns null when nothing is
        /// selected. A selected item that is not an ImagedComboBoxItem makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public new ImagedComboBoxItem SelectedItem
        {
            get
            {
                ImagedComboBoxItem item = null;
                if (base.SelectedItem != null)
                {
                    item = (ImagedComboBoxItem)base.SelectedItem;
                }
                return item;
            }
        }

    }
}

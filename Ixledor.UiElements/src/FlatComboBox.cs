/*
 * A flat-style ComboBox that draws a border with borderPen after the base has handled message 0xF.
 * BorderColor swaps in a two-pixel pen, and OnResize invalidates so the border is redrawn at the
 * new size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixledor.UiElements
{
    [ToolboxBitmap(typeof(System.Windows.Forms.ComboBox))]
    public class FlatComboBox : ComboBox
    {
        private Color borderColor; 

		public FlatComboBox() : base()
		{
			FlatStyle = FlatStyle.Flat;
		}
		
		/// <summary>
		/// Black and one pixel wide until BorderColor is set.
		/// </summary>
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
    }
}

using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixledor.UiElements
{
	/// <summary>
	/// Picture button with centered text drawn over its image.
	/// </summary>
	public class PictureButtonWithText : PictureButton
	{
		public PictureButtonWithText()
		{
		}
		string text = "";
		public void setText(string text)
		{
			this.text = text;
			Invalidate();
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaint(pe);
			// The text is drawn after the base paint so it lies on top of the image.
			Paint(pe.Graphics, text);

			
		}

		void Paint (Graphics g, String t)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			// The font and brush are created on every paint and never disposed.
			g.DrawString(t, new Font("Microsoft Sans Serif",10,FontStyle.Bold ), 
				new SolidBrush(Color.White), DisplayRectangle, sf);
			
		}
	}
}

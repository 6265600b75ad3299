/*
 * Paints the base button image, then draws setText's string centred in DisplayRectangle in a bold
 * white 10-point font. The text is drawn even when UseNativeDraw is set, since base.OnPaint
 * returns normally.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixledor.UiElements
{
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
			Paint(pe.Graphics, text);

			
		}

		/// <summary>
		/// The font, brush and StringFormat are created for each paint and disposed after drawing.
		/// </summary>
		void Paint (Graphics g, String t)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			using (Font font = new Font("Microsoft Sans Serif",10,FontStyle.Bold ))
			using (SolidBrush brush = new SolidBrush(Color.White))
				g.DrawString(t, font, brush, DisplayRectangle, sf);
			sf.Dispose();
		}
	}
}

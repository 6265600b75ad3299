/*
 * Draws and measures one column cell of a multi-column row by passing straight to the base class
 * defaults, with no background, indent or lines of its own.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ixledor.UiElements.vbAccelerator.Components.Controls
{
	public class IconComboSubItem : IconComboItemBase
	{
		public IconComboSubItem()
		{
		}

		public override void DrawItem(System.Drawing.Graphics graphics, System.Windows.Forms.ImageList imageList, 
			System.Drawing.Rectangle bounds, System.Drawing.Font defaultFont,  
			bool selected, bool rightToLeft, bool inList) {
			// Passes false for the first-text-colour flag, as IconComboItem does for its own
			// column 0.
			IconComboItemBase.DefaultDrawItem( this, graphics, imageList, bounds, defaultFont, selected, 
				false, rightToLeft, inList);
		}

		public override System.Drawing.Size MeasureItem(Graphics graphics, 
			ImageList imageList, Font defaultFont, int width) {
			
			return IconComboItemBase.DefaultMeasureItem( this, 
				graphics, imageList, defaultFont, width);
		}

	}
}

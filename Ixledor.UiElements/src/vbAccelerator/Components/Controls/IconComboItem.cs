/*
 * Draws and measures one row of an owner-drawn icon combo box, either as a single cell or as
 * columns filled from the row itself and its sub-items. DrawItem indents the row and paints its
 * background by selection state and highlight style. It then hands each cell to
 * IconComboItemBase.DefaultDrawItem or to a sub-item, and adds optional separator lines. Both
 * methods read Owner; DrawItem draws nothing while it is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixledor.UiElements.vbAccelerator.Components.Controls
{
	public class IconComboItem : IconComboItemBase
	{
		private IconComboSubItemCollection subItems = new IconComboSubItemCollection();
		private bool groupRow;
		private int indentation;
		private bool lineAbove;
		private bool lineBelow;

		public IconComboItem()
		{
		}

		public bool LineAbove {
			get {
				return lineAbove;
			}
			set {
				lineAbove = value;
			}
		}
		
		public bool LineBelow {
			get {
				return lineBelow;
			}
			set {
				lineBelow = value;
			}
		}
		
		public int Indentation {
			get {
				return indentation;
			}
			set {
				indentation = value;
				// Only this setter calls OnItemChanged; changing LineAbove, LineBelow or GroupRow
				// raises no change notification.
				this.OnItemChanged();
			}
		}
		
		public IconComboSubItemCollection SubItems {
			get {
				return subItems;
			}
		}
			
		public bool GroupRow {
			get {
				return groupRow;
			}
			set {
				groupRow = value;
			}
		}

		public override void DrawItem(System.Drawing.Graphics graphics, System.Windows.Forms.ImageList imageList, 
			System.Drawing.Rectangle bounds, System.Drawing.Font defaultFont,  
			bool selected, bool rightToLeft, bool inList) {
				
			if (this.Owner == null) return;
		
			int indentSize = this.Owner.IndentationSize;
			if (!inList) {
				indentSize = 0;
			}
			
			Rectangle itemBounds = new Rectangle(bounds.Location, bounds.Size);
			// Width shrinks by two pixels less than the indent. With Indentation 2 and
			// IndentationSize 16 it loses 30 pixels while X moves 32 right. In right-to-left X
			// stays put, so the indent falls on the right.
			itemBounds.Width -= (this.Indentation * indentSize ) - 2;
			if (! rightToLeft) {
				itemBounds.X += this.Indentation * indentSize;
			}
			
			bool firstTextColor = false;
			if (selected) {
				// Only reset the text colour if a normal
				// colour
				if (this.Owner.ColumnCount == 1 && !this.Owner.FullRowSelect) {
					// With one column and no full-row select, the background stays the window
					// colour and DefaultDrawItem gets true for firstTextColor.
					graphics.FillRectangle(SystemBrushes.Window, itemBounds);
					firstTextColor = true;

				}
				else if (this.Owner.HighlightStyle == ComboHighlightStyle.Standard) {
					graphics.FillRectangle(SystemBrushes.Highlight, itemBounds);
				} else {
					// Use the new VS colors						
					Color selectionColor = IconComboItemBase.VSNetSelectionColor;
					Brush selectionBrush = new SolidBrush(selectionColor);
					// The fill is inset one pixel on the left, three on the right and one at the
					// bottom, and the outline uses the same rectangle.
					graphics.FillRectangle(selectionBrush, itemBounds.X+1, itemBounds.Y,
						itemBounds.Width-4, itemBounds.Height-1);
					selectionBrush.Dispose();
					// Draw rectangle
					graphics.DrawRectangle(SystemPens.Highlight, itemBounds.X+1, itemBounds.Y,
						itemBounds.Width-4, itemBounds.Height-1);
				}				
			} else {
				graphics.FillRectangle(SystemBrushes.Window, itemBounds);
			}
			if (this.groupRow || this.Owner.ColumnCount <= 1) {
				IconComboItemBase.DefaultDrawItem(this, graphics, imageList, itemBounds, 
					defaultFont, selected, firstTextColor, rightToLeft, inList);
			} else {
				Rectangle itemColumnBounds = new Rectangle(itemBounds.Location, itemBounds.Size);
				if (rightToLeft) {
					// In right-to-left the cursor starts at the right edge and each width is
					// subtracted before drawing, so display position 0 ends up rightmost.
					itemColumnBounds.X += itemColumnBounds.Width;
				}
				for (int i = 0; i < this.Owner.ColumnCount; i++) {
					int iSubItem = this.Owner.ColumnIndex(i);
					// Cell 0 is this row's own text and icon and cell k is subItems[k-1], so the
					// upper bound is Count. Out-of-range positions are skipped and take no space.
					if (iSubItem > -1 && iSubItem <= subItems.Count) {
						int iWidth = this.Owner.ColumnWidth(iSubItem);
						if (rightToLeft) {
							itemColumnBounds.X -= iWidth;
						}
						itemColumnBounds.Width = iWidth;
						if (iSubItem == 0) {
							IconComboItemBase.DefaultDrawItem(this, graphics, imageList, itemColumnBounds, 
								defaultFont, selected, false, rightToLeft, inList);
						} else {
							IconComboSubItem subItem = subItems[iSubItem-1];
							subItem.Owner = this.Owner;
							subItem.DrawItem(graphics, imageList, itemColumnBounds, 
								defaultFont, selected, rightToLeft, inList);
						}
						// Grid lines go at the right edge of every column except the last display
						// position.
						if (this.Owner.GridLines && i < this.Owner.ColumnCount - 1 ) {
							graphics.DrawLine(SystemPens.ControlDark, new Point(itemColumnBounds.Right, itemColumnBounds.Top), new Point(itemColumnBounds.Right, itemColumnBounds.Bottom-1));
						}
						if (!rightToLeft) {
							itemColumnBounds.X += iWidth;
						}
					}
				}
			}
			if (lineAbove) {
				// Separator lines use the unindented bounds, so they also span the indent.
				graphics.DrawLine(SystemPens.WindowText, bounds.Location, new Point(bounds.X + bounds.Width, bounds.Y));
			}
			if (lineBelow || this.Owner.GridLines) {
				graphics.DrawLine(LineBelow ? SystemPens.WindowText: SystemPens .ControlDark, 
					new Point(bounds.Left, bounds.Bottom-1),
					new Point(bounds.Right, bounds.Bottom-1));
			}
		}

		/// <summary>
		/// Height comes from the default measure at column 0's width. Multi-column rows then sum
		/// the widths of the columns that DrawItem draws.
		/// </summary>
		public override System.Drawing.Size MeasureItem(Graphics graphics, 
			ImageList imageList, Font defaultFont, int width) {
			
			Size size = IconComboItemBase.DefaultMeasureItem( this, 
				graphics, imageList, defaultFont, this.Owner.ColumnWidth(0));
				
			if (! this.groupRow && this.Owner.ColumnCount > 1) {
				// Width is rebuilt from the drawn columns. For example, cells 0 and 2 with widths
				// 100 and 60 give 160.
				size.Width = 0;
				for (int i = 0; i < this.Owner.ColumnCount; i++) {
					int iSubItem = this.Owner.ColumnIndex(i);
					if (iSubItem > -1 && iSubItem <= subItems.Count) {
						size.Width += this.Owner.ColumnWidth(iSubItem);
					}
				}
			}
			return size;
		}
	}
}

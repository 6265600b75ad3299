/*
 * A one-column TableLayoutPanel that stacks controls in auto-sized rows, one control per row, and
 * outlines every cell with BorderColor. With Sorted on, Add inserts each control in IComparable
 * order by shifting the rows below it down, and Update moves a changed control up or down until it
 * sits in order. Remove shifts later rows up and drops the last row. All of these find a row's
 * occupant with GetAnyControlAt, a linear scan of Controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ixledor.UiElements
{
    public class ListPanel: TableLayoutPanel 
    {
        public Color BorderColor = Color.Black;
        public ListPanel()
        {
            DoubleBuffered = true;
            this.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
            this.ColumnCount = 1;
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            CellPaint += new TableLayoutCellPaintEventHandler(OnCellPaint);
        }

        /// <summary>
        /// The last row and column shrink by one pixel so their bottom and right edges fall inside
        /// the panel. Interior cells share edges with their neighbours.
        /// </summary>
        void OnCellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {

            Graphics g = e.Graphics;

            Rectangle r = e.CellBounds;
            using (Pen pen = new Pen(this.BorderColor, 0))
            {
                pen.Alignment = PenAlignment.Center;
                pen.DashStyle = DashStyle.Solid;
                if (e.Row == this.RowCount - 1)
                {
                    r.Height -= 1;
                }
                if (e.Column == this.ColumnCount - 1)
                {
                    r.Width -= 1;
                }
                e.Graphics.DrawRectangle(pen, r);
            }
        }

        private bool sorted = true;
        public bool Sorted
        {
            get { return sorted; }
            set { sorted = value; }
        }

        /// <summary>
        /// addRow first appends an empty row and returns its index. The scan stops at the first row
        /// whose occupant the new control compares less than or equal to, and non-comparable
        /// occupants are passed over. Rows from there to the old end move down one, starting at the
        /// bottom so no two controls share a cell. For example, rows A, C and a new B give pos = 2
        /// and insertAt = 1; C moves to row 2 and B goes into row 1.
        /// </summary>
        public void Add(Control c)
        {
            int pos = addRow();

            if (Sorted)
            {
                int insertAt = 0;
                for (; insertAt < pos; insertAt++)
                {

                    Control neighbour = GetAnyControlAt(this, 0, insertAt);
                    IComparable neighbourComparable = neighbour as IComparable;
                    IComparable comparable = c as IComparable;
                    if(neighbourComparable != null && comparable != null && comparable.CompareTo(neighbourComparable) < 1)
                        {
                            break;
                        }
                }
                if (pos > 0)
                {
                    for (int i = pos - 1; i >= insertAt; i--)
                    {
                        Control neighbour = GetAnyControlAt(this, 0, i);
                        if (neighbour != null)
                        {
                            this.SetCellPosition(neighbour, new TableLayoutPanelCellPosition(0, i + 1));
                        }
                    }
                }
                pos = insertAt;
            }
            
            this.Controls.Add(c, 0, pos);
        }

        int addRow() 
        {
            int currentRow = this.RowCount;
            this.RowCount = this.RowCount + 1;
            RowStyle rs = new RowStyle(SizeType.AutoSize);
            this.RowStyles.Add(rs);
            return currentRow;
        }


        /// <summary>
        /// Returns the first child whose cell is at col, row, or null when that cell is empty.
        /// </summary>
        public static Control GetAnyControlAt(TableLayoutPanel panel, int col, int row) 
        {
            bool found = false;
            Control c = null ;
            foreach (Control control in panel.Controls) 
            {
                TableLayoutPanelCellPosition position = panel.GetCellPosition(control);
                if (position.Column == col) 
                {
                    if (panel.GetCellPosition(control).Row == row) 
                    {
                        c = control;
                        found = true;
                        break;
                    }
                }
            }
            if (found)
                return c ;
            else
                return null;
            
        }


        /// <summary>
        /// Does nothing when GetRow gives -1. Otherwise each later row moves up one, and then the
        /// last row and its RowStyle are dropped.
        /// </summary>
        public new void Remove(Control c)
        {
             int row = GetRow(c);
             if (row > -1)
             {
                 this.Controls.Remove(c);
                 for (int i = row + 1; i < this.RowCount; i++)
             {
                 Control neighbour = GetAnyControlAt(this, 0, i);
                 if (neighbour != null)
                 {
                     this.SetCellPosition(neighbour, new TableLayoutPanelCellPosition(0, i - 1));
                 }
             }
                 this.RowCount--;
                 this.RowStyles.RemoveAt(this.RowCount);
             }
        }

        /// <summary>
        /// Expects the other rows to be in order already. The upward pass swaps c with each row
        /// above whose occupant it sorts strictly before, and the downward pass swaps it with each
        /// later row whose occupant it sorts strictly after. For example, with rows A, C, B and c =
        /// B: at i = 1, B sorts before C, so C goes to row 2 and B to row 1. A and C then cause no
        /// swap, giving A, B, C.
        /// </summary>
        public void Update(Control c)
        {
            if (Sorted)
            {
                int row = GetRow(c);
                if (row > -1)
                {
                    if (row > 0) 
                    { 
                        for (int i = row - 1; i >= 0; i--)
                        {
                            Control neighbour = GetAnyControlAt(this, 0, i);
                            IComparable neighbourComparable = neighbour as IComparable;
                            IComparable comparable = c as IComparable;
                            if (neighbourComparable != null && comparable != null && comparable.CompareTo(neighbourComparable) < 0)
                            {
                                this.SetCellPosition(neighbour, new TableLayoutPanelCellPosition(0, i + 1));
                                this.SetCellPosition(c, new TableLayoutPanelCellPosition(0, i));
                                row = i;
                            }
                        }
                    }
                    if (row < RowCount)
                    {
                        for (int i = row + 1; i < RowCount; i++)
                        {
                            Control neighbour = GetAnyControlAt(this, 0, i);
                            IComparable neighbourComparable = neighbour as IComparable;
                            IComparable comparable = c as IComparable;

                            if (neighbourComparable != null && comparable != null && comparable.CompareTo(neighbourComparable) > 0)
                            {
                                this.SetCellPosition(neighbour, new TableLayoutPanelCellPosition(0, i - 1));
                                this.SetCellPosition(c, new TableLayoutPanelCellPosition(0, i));
                                row = i;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first child repeatedly through Remove, so rows and row styles shrink along
        /// with the children.
        /// </summary>
        public new void Clear() {
            while (Controls.Count > 0)
            {
                Remove(Controls[0]);
            }
        }
    }


}

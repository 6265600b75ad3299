/*
 * A Panel that can take keyboard focus. The Selectable style and TabStop let it be tabbed to, and
 * a mouse down focuses it. Arrow keys count as input keys, so they reach its key events instead of
 * moving focus. Entering and leaving repaint it, and ShowFocusCues is false so no focus rectangle
 * is drawn.
 */
using System;
using System.Windows.Forms;

namespace Ixledor.UiElements
{
    public class SelectablePanel : Panel
    {
        public SelectablePanel()
        {
            SetStyle( ControlStyles.Selectable, true );
            TabStop = true;
        }

        protected override void OnMouseDown( MouseEventArgs e )
        {
            Focus();
            base.OnMouseDown( e );
        }

        protected override bool IsInputKey( Keys keyData )
        {
            if ( keyData == Keys.Up || keyData == Keys.Down )
            {
                return true;
            }

            if ( keyData == Keys.Left || keyData == Keys.Right )
            {
                return true;
            }

            return base.IsInputKey( keyData );
        }

        protected override void OnEnter( EventArgs e )
        {
            Invalidate();
            base.OnEnter( e );
        }

        protected override void OnLeave( EventArgs e )
        {
            Invalidate();
            base.OnLeave( e );
        }


        protected override void OnPaint( PaintEventArgs pe )
        {
            base.OnPaint( pe );
        }

        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }
    }
}

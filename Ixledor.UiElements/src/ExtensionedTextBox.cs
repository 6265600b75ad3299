/*
 * A TextBox that keeps a fixed extension string at the start of its text (prepend true) or at its
 * end, and keeps the caret and selection off that string. Every text change runs validateText,
 * which restores a damaged extension, and then checkPointer, which clamps the caret. SetExtension
 * and SetPrepend run the same pair at once. Most input handlers do nothing while the control is
 * disabled. WndProc draws a border with borderPen after each message 15 is handled.
 */
using System;
using System.Drawing;
using log4net;
using System.Windows.Forms;

namespace Ixledor.UiElements
{
    [ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
    public class ExtensionedTextBox: System.Windows.Forms.TextBox
    {
		protected static readonly ILog log = LogManager.GetLogger(typeof(ExtensionedTextBox));
		
		/// <summary>
		/// Only returned by the BorderColor getter. It stays Color.Empty until that setter runs,
		/// while borderPen meanwhile draws a black one-pixel border.
		/// </summary>
		private Color borderColor; 
		
		public ExtensionedTextBox()
		{
		}
        /// <summary>
        /// The text that validateText keeps at the start or end of Text and that checkPointer keeps
        /// the caret out of.
        /// </summary>
        private string extension = string.Empty;
        private string oldValue = string.Empty;
        private bool prepend = true;
        private Pen borderPen = new Pen(Color.Black);
        /// <summary>
        /// The border is drawn after base.WndProc so it lands on top of the control's own handling
        /// of message 15. The rectangle is one pixel smaller in width and height so its right and
        /// bottom edges stay inside ClientRectangle.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 15)
            {
                using (Graphics g = CreateGraphics())
                    g.DrawRectangle(borderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }
        }

        /// <summary>
        /// Applies the new extension right away: validateText adds it where it is missing, and
        /// checkPointer moves the caret past it.
        /// </summary>
        public void SetExtension(string extension)
        {
            this.extension = extension;
            validateText();
            checkPointer();
        }
        
        public void SetPrepend(bool prepend)
        {
            this.prepend = prepend;
            validateText();
            checkPointer();
        }

        /// <summary>
        /// Setting Text inside validateText raises this again. On that second pass the extension is
        /// already in place, so validateText leaves Text alone and the recursion stops.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            validateText();
            checkPointer();
        }

        /// <summary>
        /// Repairs Text by counting how many characters of the extension are still in place and
        /// writing the whole extension over that run. Any exception is logged with the control name
        /// instead of being thrown.
        /// </summary>
        private void validateText()
        {
            try
            {
                if (prepend)
                {
                    if (!this.Text.StartsWith(extension))
                    {
                        // i ends as the length of the matching run. For example, extension "ab"
                        // and Text "aXc" stop at i = 1, so "Xc" is kept and Text becomes "abXc".
                        int i = 0;

                        for (i = 0; i < extension.Length && i < Text.Length; i++)
                        {
                            if (extension[i] != Text[i])
                            {
                                break;
                            }
                        }

                        String kept = this.Text.Substring(i);
                        this.Text = extension + kept;
                    }
                }
                else
                {
                    if (!this.Text.EndsWith(extension))
                    {
                        int i = 0;

                        for (i = 0; i < extension.Length && i < Text.Length; i++)
                        {
                            // Compares from the back. For example, extension "kg" and Text "12g"
                            // match the g and then fail on k against 2, so i = 1, kept is "12" and
                            // Text becomes "12kg".
                            if (extension[extension.Length - i - 1] != this.Text[this.Text.Length - i - 1])
                            {
                                break;
                            }
                        }

                        String kept = this.Text.Substring(0, this.Text.Length - i);
                        this.Text = kept + extension;


                    }

                }
				
				oldValue = this.Text;

            }
            catch (Exception e1)
            {
                log.Error(Name + "validate", e1);
            }
        }

        /// <summary>
        /// While disabled, the method returns before calling base, so neither MouseDown subscribers
        /// nor caret handling run. The other input overrides below follow the same rule.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnMouseDown(e);
            checkPointer();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (!this.Enabled)
            {
                return;
            }
            base.OnMouseUp(mevent);
            checkPointer();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnMouseClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnMouseWheel(e);
            checkPointer();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnMouseDoubleClick(e);
            checkPointer();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnKeyUp(e);
            checkPointer();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnKeyDown(e);
            checkPointer();
        }


        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Called when the enabled value is changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (this.Enabled)
            {
                this.BackColor = Color.White;
                this.ReadOnly = false;
            }
            else
            {
                this.ReadOnly = true;
                this.BackColor = SystemColors.Control;
                // Releases any mouse capture the control holds as it becomes disabled.
                this.Capture = false;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnEnter(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnGotFocus(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (!this.Enabled)
            {
                return;
            }
            
            base.OnClick(e);
        }



        /// <summary>
        /// Runs after each input that can move the caret. Prepend mode pushes SelectionStart to at
        /// least extension.Length. Suffix mode clamps the selection so it ends before the
        /// extension: for example, Text "12kg" with extension "kg" caps SelectionStart at 2 and
        /// cuts SelectionLength so that start plus length is at most 2.
        /// </summary>
        private void checkPointer()
        {
            if (prepend)
            {
                if (SelectionStart < extension.Length)
                {
                    SelectionStart = extension.Length;
                }
            }
            else
            {
                if (SelectionStart > Text.Length - extension.Length)
                {
                    SelectionStart = Text.Length - extension.Length;
                }
                if (SelectionStart + SelectionLength > Text.Length - extension.Length)
                {
                    SelectionLength = Text.Length - extension.Length - SelectionStart;
                }
            }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                // The old pen is disposed before it is replaced, and the new pen is two pixels
                // wide. Invalidate causes a repaint, and WndProc then draws the border with the
                // new pen.
                borderPen.Dispose();
                borderPen = new Pen(borderColor, 2);
                
                Invalidate();
            }
        }
   }
}

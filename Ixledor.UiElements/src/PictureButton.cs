/*
 * A PictureBox that behaves like an image button. Mouse, key and focus handlers update two flags,
 * pressed and mouseOver, and invalidate, and OnPaint picks an image from those flags. The order is
 * pressed image, hover image, disabled image, rest image, and otherwise the ordinary PictureBox
 * painting; a state whose image is null falls through to the next. UseNativeDraw skips all of
 * this.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using log4net;

namespace Ixledor.UiElements
{
    public class PictureButton : PictureBox
    {
		protected static readonly ILog log = LogManager.GetLogger(typeof(PictureButton));
		public PictureButton()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
            DoubleBuffered = true;
        }

        /// <summary>
        /// Shown while the pointer is over the control or the control has focus, unless it is
        /// pressed.
        /// </summary>
        private Image hoverImage;
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Icon during mouveover")]
        [System.ComponentModel.AmbientValue(null)]
        [System.ComponentModel.Category("Appearance")]
        public Image HoverImage
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        /// <summary>
        /// Takes precedence over every other state image while the control is enabled.
        /// </summary>
        private Image pressedImage;
        [System.ComponentModel.AmbientValue(null)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Icon while pressed")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        public Image PressedImage
        {
            get { return pressedImage; }
            set { pressedImage = value; }
        }

        /// <summary>
        /// Fallback image when no state image applies. If it is null, PictureBox draws its Image as
        /// usual.
        /// </summary>
        private Image restImage;
        [System.ComponentModel.AmbientValue(null)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Icon while control is at rest")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        public Image RestImage
        {
            get { return restImage; }
            set { restImage = value; }
        }

        private Image activeImage;
        [System.ComponentModel.AmbientValue(null)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Icon while control is active")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        public Image ActiveImage
        {
            get { return activeImage; }
            set { activeImage = value; }
        }

        /// <summary>
        /// Used only while the control is disabled; pressed and hover states are ignored then.
        /// </summary>
        private Image disabledImage;
        [System.ComponentModel.AmbientValue(null)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Icon while control is disabled")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Localizable(true)]
        public Image DisabledImage
        {
            get { return disabledImage; }
            set { disabledImage = value; }
        }
        /// <summary>
        /// When true, OnPaint defers to PictureBox painting and the state images are ignored.
        /// </summary>
        private bool useNativeDraw = false;
        public bool UseNativeDraw
        {
            get { return useNativeDraw; }
            set { useNativeDraw = value; }
        }
        /// <summary>
        /// Pressed and hover images are used only while Enabled, so a disabled button with no
        /// DisabledImage shows RestImage. Exceptions from drawing are logged with the control name,
        /// and the rest of the paint is skipped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {

                if (useNativeDraw)
                {
                    base.OnPaint(pe);
                    return;
                }

                if (this.Enabled && pressed && pressedImage != null)
                {
                    Paint(pe.Graphics, pressedImage);
                }
                else if (this.Enabled && mouseOver && hoverImage != null)
                {
                    Paint(pe.Graphics, hoverImage);
                }

                else if (this.Enabled && mouseOver && hoverImage != null)
                {
                    Paint(pe.Graphics, hoverImage);
                }
                else if (!this.Enabled && disabledImage != null)
                {
                    Paint(pe.Graphics, disabledImage);
                }
                else if (restImage != null)
                {
                    Paint(pe.Graphics, restImage);
                }

                else
                {
                    base.OnPaint(pe);

                }


            }
            catch (Exception e1)
            {
                log.Error("Error drawing " + Name, e1);
            }

        }

        /// <summary>
        /// StretchImage, Zoom, AutoSize and CenterImage all scale i to fill DisplayRectangle.
        /// Normal and any other mode draw it unscaled at 0, 0.
        /// </summary>
        void Paint(Graphics g, Image i)
        {
            switch (SizeMode)
            {
                case PictureBoxSizeMode.StretchImage:
                    g.DrawImage(i, DisplayRectangle);
                    break;

                case PictureBoxSizeMode.Zoom:
                    g.DrawImage(i, DisplayRectangle);
                    break;
                case PictureBoxSizeMode.AutoSize:
                    g.DrawImage(i, DisplayRectangle);
                    break;
                case PictureBoxSizeMode.CenterImage:
                    g.DrawImage(i, DisplayRectangle);
                    break;
                case PictureBoxSizeMode.Normal:
                    g.DrawImage(i, 0, 0);
                    break;
                default:
                    g.DrawImage(i, 0, 0);
                    break;

            }

        }

        /// <summary>
        /// Set both by mouse hover and by keyboard focus through OnEnter and OnLeave, so a focused
        /// button also shows HoverImage.
        /// </summary>
        private bool mouseOver = false;

        protected override void OnMouseEnter(EventArgs e)
        {
            mouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            mouseOver = true;
            Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            mouseOver = false;
            Invalidate();
            base.OnLeave(e);
        }
        /// <summary>
        /// Set on any key down or mouse button down and cleared on the matching up event. Each
        /// change invalidates, so OnPaint runs again with the new state.
        /// </summary>
        bool pressed = false;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnKeyUp(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);

        }

    }
}

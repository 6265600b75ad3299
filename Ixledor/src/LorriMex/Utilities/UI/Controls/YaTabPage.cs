/*
 * A container control used as a tab page that always fills its parent and cannot hold another
 * YaTabPage. The Dock override ignores the assigned value and reapplies Fill.
 * CreateControlsInstance swaps in TabPageControlCollection, whose Add rejects null and nested
 * pages before passing the control to the base collection. ImageIndex starts at -1.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LorriMex.Utilities.UI.Controls
{
    [System.ComponentModel.Designer(typeof(ControlDesigner))]
    public class YaTabPage : ContainerControl
    {
        public YaTabPage()
        {
            base.Dock = DockStyle.Fill;
            mImageIndex = -1;
        }
        int mImageIndex;
        public int ImageIndex
        {
            get { return mImageIndex; }
            set { mImageIndex = value; }
        }
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                // Any assignment, including DockStyle.None, is replaced by Fill, so neither the
                // designer nor callers can undock the page.
                base.Dock = DockStyle.Fill;
            }
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        protected override Control.ControlCollection CreateControlsInstance()
        {
            return new TabPageControlCollection(this);
        }

        public sealed class TabPageControlCollection : Control.ControlCollection
        {
            /// <summary>
            /// Only a YaTabPage owner is accepted; CreateControlsInstance always passes this, so
            /// these throws guard any other caller.
            /// </summary>
            public TabPageControlCollection(Control control) : base(control)
            {
                if (control == null)
                {
                    throw new ArgumentNullException("owner", "OwnerInvalid");
                }
                YaTabPage page = control as YaTabPage;
                if (page == null)
                {
                    throw new ArgumentException("notAnYaTabPage","owner");
                }
            }

            public override void Add(Control control)
            {
                if (control == null)
                {
                    throw new ArgumentNullException("value", "ControlInvalid");
                }
                // A control that is a YaTabPage, or derives from it, is refused, which stops pages
                // from nesting inside pages.
                YaTabPage page = control as YaTabPage;
                if (page != null)
                {
                    throw new ArgumentException("NestPagesNotSupported", "value");
                }
                base.Add(control);
            }
        }
    }
}

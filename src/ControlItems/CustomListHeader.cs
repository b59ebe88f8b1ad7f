using System;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace StockControl.ControlItems
{
    /// <summary>
    /// This is a header control for the CustomList - it is purely optional and only serves as a visual cue to the user
    /// There is no real program functionality involved here
    /// </summary>
    internal sealed class CustomListHeader : Control
    {
        private string _title;
        private int _desiredHeight;

        public CustomListHeader()
            : base()
        {
            Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Dock = DockStyle.Top;
            Padding = new Padding(0, 0, 0, 0);
            Margin = new Padding(0, 0, 0, 0);
            DoubleBuffered = true;

            Size = new Size(10, 10);    // This is just an arbitrary start value
        }

        /// <summary>
        /// This is the header name
        /// </summary>
        [Browsable(true),
        Description("The header text"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title
        {
            set 
            { 
                _title = value;
                SetupHeight();
            }
            get { return _title; }
        }

        /// <summary>
        /// Height is the measured text height plus 20 px of padding, e.g. a 15 px line gives 35.
        /// CreateGraphics needs a window handle, so setting Title creates one if it does not exist
        /// yet.
        /// </summary>
        private void SetupHeight()
        {
            // Measure the size of the text
            SizeF size;
            using (Graphics graphics = CreateGraphics())
                size = graphics.MeasureString(_title, Font);

            // Save that value
            _desiredHeight = (int)size.Height;

            // Add on a bit of padding
            _desiredHeight += 20;
        }

        /// <summary>
        /// Width is taken from the proposal and height is always the value measured from the title.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, _desiredHeight);
        }

        /// <summary>
        /// MaximumSize and MinimumSize are equal, so layout can never stretch or shrink the height.
        /// Width follows the parent and is 0 while there is no parent.
        /// </summary>
        public override Size MaximumSize
        {
            get
            {
                return GetPreferredSize(new Size(GetParentWidth(), _desiredHeight));
            }
        }

        public override Size MinimumSize
        {
            get
            {
                return GetPreferredSize(new Size(GetParentWidth(), _desiredHeight));
            }
        }

        private int GetParentWidth()
        {
            if (Parent != null)
                return Parent.Width;
            else
                return 0;
        }

        /// <remarks>
        /// I used to rely on the OnLayout event, however that was not called when moving the parent form - so I am using this event
        /// </remarks>
        protected override void InitLayout()
        {
            base.InitLayout();
            
            // Horizontal padding is subtracted so the header fits inside the parent's padded area.
            // Parent is used without a null check here, unlike in OnLayout.
            Left = 0;
            Width = Parent.ClientSize.Width - Parent.Padding.Right - Parent.Padding.Left;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (Parent != null)
            {
                Left = 0;
                // This uses Parent.Width, while InitLayout uses Parent.ClientSize.Width, so the
                // two can give different widths when the parent has a border.
                Width = Parent.Width - Parent.Padding.Right - Parent.Padding.Left;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color lightBlueColor = Color.FromArgb(220, 235, 255);
            Color darkBlueColor = Color.FromArgb(186, 217, 255);
            // The gradient spans the clip rectangle rather than the whole control, so a partial
            // repaint starts a new gradient at the top of the clipped area.
            Brush gradBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, e.ClipRectangle.Height),
                lightBlueColor, darkBlueColor);
            e.Graphics.FillRectangle(gradBrush, e.ClipRectangle);
            gradBrush.Dispose();

            Brush foreBrush = new SolidBrush(ForeColor);
            float xPos = 2;
            // Integer division centres the text vertically, e.g. Height 35 and FontHeight 15 give
            // 17 - 7 = 10.
            float yPos = Height / 2 - FontHeight / 2;

            e.Graphics.DrawString(_title, Font, foreBrush, new PointF(xPos, yPos));
            foreBrush.Dispose();

            Pen bottomBorder = new Pen(Color.Blue, 2);
            // The 2 px border is drawn on the bottom edge of the clip rectangle.
            e.Graphics.DrawLine(bottomBorder, new Point(e.ClipRectangle.Left, e.ClipRectangle.Bottom), new Point(e.ClipRectangle.Width, e.ClipRectangle.Bottom));
            bottomBorder.Dispose();
        }
    }

    /// <summary>
    /// These are the event arguments when an item is clicked
    /// </summary>
    internal class ItemSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// These fields carry the details of the advertisement that was clicked.
        /// </summary>
        public string url;
        public string title;
        public string price;
        public string location;
        public string category;
    }
}

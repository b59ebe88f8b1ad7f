using System;

using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace StockControl.ControlItems
{
    /// <summary>
    /// This is one advertisement within a ListItemContainer, made from one row of ListViewModel.DataSource
    /// </summary>
    internal class CustomListItem : Control
    {
        /// <summary>
        /// This is the fixed height of every item, which the container adds to its own height.
        /// </summary>
        private static readonly int ITEM_HEIGHT = 64;

        public event EventHandler OnArrowPressed;     // Fired when Up or Down is pressed on this item
        public event EventHandler OnSelect;           // Fired when this item gets clicked, or Enter is pressed on it

        // The values are copied from the row, since the model clears its rows before new data comes
        private Image _image;
        private string _title;
        private string _link;
        private string _price;
        private string _location;
        private string _category;
        private bool _selected;

        /// <summary>
        /// Constructor
        /// </summary>
        ///
        /// <param name="row">The row of the ad to show</param>
        public CustomListItem(DataRow row)
            : base()
        {
            _image = row["image"] as Image;
            _title = row["title"] as string;
            _link = row["link"] as string;
            _price = row["price"] as string;
            _location = row["location"] as string;
            _category = row["category"] as string;
            _selected = false;
            Padding = new Padding(0, 0, 0, 0);
            Margin = new Padding(0, 0, 0, 0);
            DoubleBuffered = true;

            Height = ITEM_HEIGHT;
        }

        /// <summary>
        /// A selected item is drawn highlighted and takes the focus, so that the arrow keys reach it
        /// </summary>
        public bool Selected
        {
            set
            {
                _selected = value;
                if (_selected)
                    Focus();
                Invalidate();
            }
            get { return _selected; }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // The arrow keys would otherwise move the focus to another control, and Enter press the form's button
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && OnArrowPressed != null)
            {
                ArrowPressedEventArgs args = new ArrowPressedEventArgs();
                args.down = e.KeyCode == Keys.Down;
                OnArrowPressed(this, args);
            }
            else if (e.KeyCode == Keys.Enter && _selected)
            {
                RaiseOnSelect();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            RaiseOnSelect();
        }

        /// <summary>
        /// This raises OnSelect with the details of this ad
        /// </summary>
        private void RaiseOnSelect()
        {
            if (OnSelect == null)
                return;

            ItemSelectedEventArgs args = new ItemSelectedEventArgs();
            args.url = _link;
            args.title = _title;
            args.price = _price;
            args.location = _location;
            args.category = _category;
            OnSelect(this, args);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color backColor = _selected ? SystemColors.Highlight : BackColor;
            Color foreColor = _selected ? SystemColors.HighlightText : ForeColor;

            Brush backBrush = new SolidBrush(backColor);
            e.Graphics.FillRectangle(backBrush, ClientRectangle);
            backBrush.Dispose();

            // The image on the left, then the texts beside it, one line each
            int imageSize = Height - 8;
            if (_image != null)
                e.Graphics.DrawImage(_image, new Rectangle(4, 4, imageSize, imageSize));

            Brush foreBrush = new SolidBrush(foreColor);
            float xPos = imageSize + 10;
            float yPos = 2;
            Font titleFont = new Font(Font, FontStyle.Bold);
            e.Graphics.DrawString(_title, titleFont, foreBrush, new PointF(xPos, yPos));
            titleFont.Dispose();
            yPos += FontHeight + 2;
            e.Graphics.DrawString(_price, Font, foreBrush, new PointF(xPos, yPos));
            yPos += FontHeight + 2;
            e.Graphics.DrawString(_location + ", " + _category, Font, foreBrush, new PointF(xPos, yPos));
            foreBrush.Dispose();

            Pen bottomBorder = new Pen(Color.LightGray, 1);
            e.Graphics.DrawLine(bottomBorder, new Point(0, Height - 1), new Point(Width, Height - 1));
            bottomBorder.Dispose();
        }
    }
}

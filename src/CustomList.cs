/*
 * CustomList builds a header, a non-scrolling container for sticky ads and a scrolling container
 * held in a fill-docked panel, and wires both containers to one ListViewModel. Data goes one way
 * round: a container raises RequestNewData, this control calls RefreshData with the stored
 * credentials and filters, and ModelRefreshed rebuilds both containers from the model's rows,
 * sorting each row by its sticky column. Clicks travel back the same way, from a container's
 * ItemSelected to the model's AdClicked. The credentials are pushed into both containers, while
 * the keyword, category and location filters stay here and are read only in
 * container_RequestNewData, so changing them affects the next request and not the ads already on
 * screen.
 */
using System;

using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using StockControl.ControlItems;
using StockControl.Model;

namespace StockControl
{
    /// <summary>
    /// This is the ads list control: a header, a fixed list of the sticky ads, and below it a list of the
    /// other ads which scrolls by itself and asks the webservice for new ads once it has scrolled through them all
    /// </summary>
    public class CustomList : UserControl
    {
        private ListViewModel     _model;               // The ads and the webservice client
        private CustomListHeader  _header;              // The title bar
        private ListItemContainer _fixedContainer;      // The sticky ads, which do not scroll
        private ListItemContainer _scrollContainer;     // The other ads, which scroll
        /// <summary>
        /// _scrollContainer is not docked, so this panel bounds what is visible while the container
        /// inside it moves; the tests watch the container's Top go negative as it scrolls.
        /// </summary>
        private Panel             _scrollPanel;         // The visible band of the scrolling container

        /// <summary>
        /// These filters start as empty strings and are passed to RefreshData each time new data is
        /// requested.
        /// </summary>
        private string _keyword;
        private string _category;
        private string _adLocation;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomList()
            : base()
        {
            _keyword = "";
            _category = "";
            _adLocation = "";

            _model = new ListViewModel();
            // This is subscribed before anything can request data, so the first reply already
            // reaches _model_ModelRefreshed.
            _model.ModelRefreshed += new EventHandler(_model_ModelRefreshed);

            _header = new CustomListHeader();

            // The container starts at height 0 and grows by each item's fixed height as items are
            // added.
            _fixedContainer = new ListItemContainer(false);
            _fixedContainer.Dock = DockStyle.Top;
            _fixedContainer.Height = 0;

            // It has no dock style, so its size follows the panel only through the Resize
            // forwarding below.
            _scrollContainer = new ListItemContainer(true);
            _scrollContainer.Height = 0;

            _scrollPanel = new Panel();
            _scrollPanel.Dock = DockStyle.Fill;
            _scrollPanel.Controls.Add(_scrollContainer);
            // The panel's Resize is forwarded to the container's ParentResize, since docking does
            // not size the container.
            _scrollPanel.Resize += new EventHandler(_scrollContainer.ParentResize);

            // The containers are linked both ways; the arrow-key test relies on this link. In that
            // test, Down past the last fixed item selects the first scrolling one, and Up brings
            // the selection back.
            _fixedContainer.SetOther(_scrollContainer);
            _scrollContainer.SetOther(_fixedContainer);

            // Both containers share the same three handlers, and
            // container_ChildrenNotifySizeChange tells them apart by sender.
            foreach (ListItemContainer container in new ListItemContainer[] { _fixedContainer, _scrollContainer })
            {
                container.ChildrenNotifySizeChange += new EventHandler(container_ChildrenNotifySizeChange);
                container.ItemSelected += new EventHandler(container_ItemSelected);
                container.RequestNewData += new EventHandler(container_RequestNewData);
            }

            // The last one added is docked first, so the header comes at the top
            Controls.Add(_scrollPanel);
            Controls.Add(_fixedContainer);
            Controls.Add(_header);
        }

        /// <summary>
        /// This is the header text
        /// </summary>
        [Browsable(true),
        Description("The header text"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title
        {
            set
            {
                _header.Title = value;
                // Only the height of the preferred size is used, so a changed title can make the
                // bar taller or shorter, while its width stays as the layout sets it.
                _header.Height = _header.GetPreferredSize(Size.Empty).Height;
            }
            get { return _header.Title; }
        }

        [Browsable(true),
        Description("Address of the webservice"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string WebServiceUrl
        {
            set { _model.WebServiceUrl = value; }
            get { return _model.WebServiceUrl; }
        }

        /// <summary>
        /// This is the number of seconds to wait between scrolls
        /// </summary>
        [Browsable(true),
        Description("Items scroll delay"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ScrollingTime
        {
            // Only the scrolling container gets the delay, as the fixed one holds the sticky ads
            // that do not move.
            set { _scrollContainer.ScrollingTime = value; }
            get { return _scrollContainer.ScrollingTime; }
        }

        [Browsable(true),
        Description("Password for the webservice"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Password
        {
            // Both containers get the same value, and the getter reads it back from the scrolling
            // one; MachineID and AppID below work the same way.
            set
            {
                _fixedContainer.Password = value;
                _scrollContainer.Password = value;
            }
            get { return _scrollContainer.Password; }
        }

        [Browsable(true),
        Description("Machine ID"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MachineID
        {
            set
            {
                _fixedContainer.MachineID = value;
                _scrollContainer.MachineID = value;
            }
            get { return _scrollContainer.MachineID; }
        }

        [Browsable(true),
        Description("Application ID"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int AppID
        {
            set
            {
                _fixedContainer.AppID = value;
                _scrollContainer.AppID = value;
            }
            get { return _scrollContainer.AppID; }
        }

        [Browsable(true),
        Description("Only ads whose title holds this keyword"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Keyword
        {
            // The value is only stored here; it takes effect at the next request for data.
            set { _keyword = value; }
            get { return _keyword; }
        }

        [Browsable(true),
        Description("Only ads of this category"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Category
        {
            set { _category = value; }
            get { return _category; }
        }

        [Browsable(true),
        Description("Only ads of this location"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string AdLocation
        {
            set { _adLocation = value; }
            get { return _adLocation; }
        }

        /// <summary>
        /// Once the control is shown, the empty scrolling container asks for data at once
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // This is skipped in the designer, so placing the control on a form at design time
            // neither scrolls nor contacts the webservice.
            if (!DesignMode)
            {
                _scrollContainer.StartScrolling();
                _scrollContainer.ScrollItems();
            }
        }

        #region EVENTS

        private void container_RequestNewData(object sender, EventArgs e)
        {
            // The last argument true makes the model fetch from the service; the model test shows
            // that false only raises ModelRefreshed. The filters go in RefreshData's order:
            // location, category, keyword.
            _model.RefreshData(Password, MachineID, AppID, AdLocation, Category, Keyword, true);
        }

        /// <summary>
        /// The sticky ads go into the fixed container and the others into the scrolling one
        /// </summary>
        private void _model_ModelRefreshed(object sender, EventArgs e)
        {
            // Both containers are cleared before any row is placed, so a refresh replaces the ads
            // rather than appending to them; the container test shows the reset also puts the
            // scrolling container back at Top 0.
            _fixedContainer.ResetContent();
            _scrollContainer.ResetContent();

            foreach (DataRow row in _model.DataSource.Rows)
            {
                // The sticky column must hold a bool, because unboxing DBNull with this cast
                // throws.
                ListItemContainer container = (bool)row["sticky"] ? _fixedContainer : _scrollContainer;
                CustomListItem item = new CustomListItem(row);
                // The item is not docked, so its width is set here and kept in step later by
                // container_ChildrenNotifySizeChange.
                item.Width = container.Width;
                // The hover handlers belong to the container; the CustomList test expects hovering
                // to pause the scrolling and leaving to resume it.
                item.MouseEnter += new EventHandler(container.item_MouseEnter);
                item.MouseLeave += new EventHandler(container.item_MouseLeave);
                container.AddItem(item);
            }

            // Scrolling is restarted once the new items are in place, so it begins again from the
            // top of the new set.
            _scrollContainer.StartScrolling();
        }

        private void container_ChildrenNotifySizeChange(object sender, EventArgs e)
        {
            ListItemContainer container = sender as ListItemContainer;

            // Every child of the sending container is stretched to that container's width.
            foreach (Control item in container.Controls)
                item.Width = container.Width;
        }

        private void container_ItemSelected(object sender, EventArgs e)
        {
            ItemSelectedEventArgs args = e as ItemSelectedEventArgs;

            // Only the ad's url is reported, with the same credentials that are used to fetch the
            // ads.
            _model.AdClicked(Password, MachineID, AppID, args.url);
        }
        #endregion
    }
}

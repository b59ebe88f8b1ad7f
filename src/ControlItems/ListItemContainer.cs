using System;

using System.Windows.Forms;
using System.ComponentModel;
using StockControl.StockProvider;
using System.Drawing;

namespace StockControl.ControlItems
{
    /// <summary>
    /// This is a customized FlowLayoutPanel which provides for more graceful scrolling of the contained items
    /// The items that this control can contain are of type CustomListItem
    /// </summary>
    internal class ListItemContainer : FlowLayoutPanel
    {
        /// <summary>
        /// This is the number of pixels the container moves per animation tick.
        /// </summary>
        private static readonly int DEFAULT_SCROLL_HEIGHT = 5;

        public event EventHandler                   ChildrenNotifySizeChange;   // Internal event which gets fired whenever the children want to change size
        public event EventHandler                   ItemSelected;               // Public event which gets fired whenever an item gets clicked
        public event EventHandler                   RequestNewData;             // Public event which gets fired whenever more data should get loaded

        private int               _scrollingTime;       // The internal store of the scrolling delay
        private Timer             _scrollTimer;         // The timer responsible for scrolling down after the appropriate delay
        private Timer             _animationTimer;      // The timer responsible for doing an animated scroll
        private int               _remainingScrollHeight;       // The internal tracking of the remaining height
        private bool              _doScroll;            // Indicates whether to scroll or not
        private int               _itemsScrolled;       // Tracks the number of items that have been scrolled
        /// <summary>
        /// The two containers hand keyboard selection back and forth through this reference.
        /// </summary>
        private ListItemContainer _other;               // This item holds a reference to the other containers

        private string _machineID;
        private int _appID;
        private string _password;

        /// <summary>
        /// Constructor
        /// </summary>
        ///
        /// <param name="scroll">Pass in whether scrolling is required or not</param>
        public ListItemContainer(bool scroll)
         : base()
        {
            _doScroll = scroll;
            _scrollingTime = 5;
            _machineID = "";
            _appID = 1;
            _password = "";
            _itemsScrolled = 0;
            _remainingScrollHeight = 0;
            DoubleBuffered = true;          

            SetupSize();
            SetupScrollTimer();
            SetupAnimationTimer(); 
        }

        /// <summary>
        /// Starts the scrolling operation. This assumes that SetOther() has been called
        /// </summary>
        public void StartScrolling()
        {
            // This assumes SetOther has already been called, because arrow navigation at the edges
            // uses _other.
            _scrollTimer.Enabled = true;
        }

        /// <summary>
        /// This is used for passing in a reference to the other container (since there are 2 of them)
        /// </summary>
        public void SetOther(ListItemContainer other)
        {
            _other = other;
        }

        /// <summary>
        /// This is the method to call when we want to add a new item to the container
        /// </summary>
        /// 
        /// <param name="item">The item to add to the list</param>
        public void AddItem(CustomListItem item)
        {
            item.OnArrowPressed += new EventHandler(item_OnArrowPressed);
            item.OnSelect += new EventHandler(item_OnSelect);
            item.Font = Font;
            item.ForeColor = ForeColor;
            item.BackColor = BackColor;

            Controls.Add(item);

            // Update the list height as well
            this.Height += item.Height;
        }

        /// <summary>
        /// This is the method responsible for clearing out the list's contents
        /// </summary>
        public void ResetContent()
        {
            // The scrolled offset, the grown height and the scrolled counter start over with the
            // controls and timers.
            Controls.Clear();

            // Reset other attributes
            _scrollTimer.Enabled = false;
            _animationTimer.Enabled = false;
            _itemsScrolled = 0;
            Top = 0;
            Height = 0;
        }

        /// <summary>
        /// This scrolls the items. It also issues new-data requests when there are no more items left to display - but becareful to not do this if all of the items are already in view
        /// </summary>
        public void ScrollItems()
        {
            // Animation starts only while some items are still unscrolled. Once all items have
            // been scrolled but some remain, nothing happens here, and only an empty container
            // triggers a request.
            if (Controls.Count > _itemsScrolled)    // Do not do anything if there are no items to scroll
            {
                // In case we have scrolled on our own manually before, let's only show the next item
                Control item = GetFirstItemInView();   // So get the top item in view (not partially showing)

                // For scrolling, we need to have the item's height only since we are not actually moving the item
                // instead we are moving this container
                _remainingScrollHeight = item.Height;

                // We now trigger the animation to commence
                _animationTimer.Enabled = true;
            }
            else if (Controls.Count == 0)   // if there are no controls we must send out a request for new data 
            {
                // The counter is reset before the request so the new batch is counted from zero.
                _itemsScrolled = 0;     // remember to reset this variable since we are starting over here

                RequestNewData(this, new EventArgs());
            }
        }

        /// <summary>
        /// This method selects the CustomListItem within the viewable frame
        /// </summary>
        public void SelectLastItemInView()
        {
            if (!_doScroll)
            {

                if (Controls.Count > 0)
                {
                    CustomListItem item = Controls[Controls.Count - 1] as CustomListItem;
                    item.Selected = true;
                }
            }
            else
            {
                foreach (Control ctrl in Controls)
                {
                    // This selects the first item whose bottom edge, relative to the scrolled
                    // offset, reaches the parent's bottom. E.g. Top -100 and an item at 300 with
                    // height 50 gives 251, which is at least a Parent.Height of 250.
                    if (ctrl.Top + ctrl.Height - Math.Abs(Top) + 1 >= Parent.Height)
                    {
                        DeselectAllVisibleItems();
                        (ctrl as CustomListItem).Selected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method selects the CustomListItem at the top - most within the viewable bounds
        /// </summary>
        public void SelectFirstItemInView()
        {
            if (!_doScroll)
            {
                if (Controls.Count > 0)
                {
                    CustomListItem item = Controls[0] as CustomListItem;
                    item.Selected = true;
                }
            }
            else
            {
                CustomListItem item = GetFirstItemInView();
                if (item != null)
                {
                    DeselectAllVisibleItems();
                    item.Selected = true;
                }
            }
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
            set 
            { 
                _scrollingTime = value;

                // You must have at least 1 second of delay and 
                // _scrollTimer interval is in milliseconds
                if (_scrollingTime == 0)
                    _scrollingTime = 5;

                ResetScrollTimer();
            }
            get { return _scrollingTime; }
         }

        [Browsable(true),
        Description("Password for the webservice"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Password
        {
            set { _password = value; }
            get { return _password; }
        }

        [Browsable(true),
        Description("Machine ID"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MachineID
        {
            set { _machineID = value; }
            get { return _machineID; }
        }

        [Browsable(true),
        Description("Application ID"),
        Category("Behavior"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int AppID
        {
            set { _appID = value; }
            get { return _appID; }
        }

        private void SetupSize()
        {
            // Set the anchors so that this control grow and shrinks with it's parent
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Set some properties of the control
            Padding = new Padding(0, 0, 0, 0);
            Margin = new Padding(0, 0, 0, 0);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // The width follows the parent only when the layout concerns this container itself.
            if ((Parent != null) &&
                (e.AffectedControl == this))
            {
                Left = 0;
                Width = Parent.Width;

                if (ChildrenNotifySizeChange != null)
                    ChildrenNotifySizeChange(this, null);
            }

            // Finish up
            base.OnLayout(e);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
        }

        /// <summary>
        /// The timers are stopped with the container, since their ticks need its Parent
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _scrollTimer.Dispose();
                _animationTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method finds the item that is first in view AND that is not partially visible
        /// </summary>
        private CustomListItem GetFirstItemInView()
        {
            // Go through the childer and find the 1st item there
            foreach (Control ctrl in Controls)
            {
                // If the item top is less than or equal to the current top of the container
                // it already is scrolled out of view so must not be selected
                if (ctrl.Top >= Math.Abs(Top))
                    return ctrl as CustomListItem;      // as soon as we hit the 1st visible item, return it
            }

            return null;
        }

        /// <summary>
        /// This method allocates the scroll timer and assigns the first event handler
        /// </summary>
        private void SetupScrollTimer()
        {
            _scrollTimer = new Timer();
            _scrollTimer.Enabled = false;                   // Only allow it to run if the autoscroll is checked
            _scrollTimer.Interval = _scrollingTime * 1000;  // _scrollTimer interval is in milliseconds
            _scrollTimer.Tick += new EventHandler(_scrollTimer_Tick);
        }

        private void SetupAnimationTimer()
        {
            _animationTimer = new Timer();
            _animationTimer.Enabled = false;
            // 33 ms gives about 30 animation frames per second.
            _animationTimer.Interval = 33;  // just 1 frame - 33 ms
            _animationTimer.Tick += new EventHandler(_animationTimer_Tick);
        }

        /// <summary>
        /// This method is here to make sure no unnecessary scrolling occurs
        /// </summary>
        private void ResetScrollTimer()
        {
            // So we need to stop it, and reset it
            _scrollTimer.Enabled = false;
            // The timer is disabled before the interval changes so the countdown starts again from
            // the new value.
            _scrollTimer.Interval = _scrollingTime * 1000;

            // and enable it only if the auto-scroll is enabled
            _scrollTimer.Enabled = _doScroll;
        }

        #region EVENTS

        private void _scrollTimer_Tick(object sender, EventArgs e)
        {
            ScrollItems();
        }

        /// <summary>
        /// Each tick moves the container up 5 px until one item's height is used up, e.g. a 42 px
        /// item takes 8 ticks of 5 px and then one of 2 px.
        /// </summary>
        private void _animationTimer_Tick(object sender, EventArgs e)
        {
            // Only scroll the remaining height if there is remaining to scroll (else we would be moving it unneccessarily)
            if (_remainingScrollHeight > 0)
            {
                // Check whether what remains is much more than the default scroll count
                // or else just eat up the whole height (We don't want an effect which will
                // last forever if the item's height is too large and we scroll by too little
                if (_remainingScrollHeight > DEFAULT_SCROLL_HEIGHT)
                {
                    Top -= DEFAULT_SCROLL_HEIGHT;
                    _remainingScrollHeight -= DEFAULT_SCROLL_HEIGHT; // and subtract away some height
                }
                else
                {
                    Top -= _remainingScrollHeight;
                    _remainingScrollHeight = 0; // so as to make sure that we don't go past a certain amount
                    _animationTimer.Enabled = false;

                    // This is to make life a little easier to track on the contents
                    _itemsScrolled += 1;

                    // Once every item has been scrolled past, auto-scroll stops and new data is
                    // requested. The return skips the invalidation because the content is about to
                    // be replaced.
                    if (Controls.Count <= _itemsScrolled)
                    {
                        // If we reach here, it means that there are no more controls to be scrolled. we need to get
                        // (more) new images, but only if it is necessary (that is, there is no active timer here)
                        _scrollTimer.Enabled = false;

                        if (RequestNewData != null)
                        {
                            // Clear the items scrolled here so that we start a new set of items
                            _itemsScrolled = 0; // remember to reset this variable since we are starting over here

                            // Trigger the event here
                            RequestNewData(this, new EventArgs());
                            return;
                        }
                    }
                }

                // This is where we do the actual invalidation to cause a repaint
                // The effect is that the container seems to move, giving it some fancy effect
                // I have considered inching it gradually down and up with some velocity however
                // this might result in the other container getting really close and then the user
                // can't click on the item he wants.
                Rectangle parentBounds = Parent.Bounds;
                // Top is negative while scrolled, so Math.Abs(Top) is the visible band's offset in
                // container coordinates.
                Invalidate(new Rectangle(0, Math.Abs(Top), parentBounds.Width, parentBounds.Height), true);  // It is much better to invalidate just the area that we are viewing since that will help speed rendering up significantly
            }
            else
            {
                // Just in case this fires by itself without a call initiated, we need to reset it's remaining height to 0
                _remainingScrollHeight = 0;
                _animationTimer.Enabled = false;

                // This is to make life a little easier to track on the contents
                _itemsScrolled += 1;

                if (Controls.Count <= _itemsScrolled)
                {
                    // If we reach here, it means that there are no more controls to be scrolled. we need to get
                    // (more) new images, but only if it is necessary (that is, there is no active timer here)
                    _scrollTimer.Enabled = false;

                    if (RequestNewData != null)
                    {
                        // Clear the items scrolled here so that we start a new set of items
                        _itemsScrolled = 0; // remember to reset this variable since we are starting over here

                        // Trigger the event here
                        RequestNewData(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Hovering an item pauses auto-scroll. Leaving resumes it only when scrolling was enabled
        /// in the constructor.
        /// </summary>
        internal void item_MouseEnter(object sender, EventArgs e)
        {
            _scrollTimer.Enabled = false;

            // Clear up the selection
            DeselectAllVisibleItems();
        }

        internal void item_MouseLeave(object sender, EventArgs e)
        {
            _scrollTimer.Enabled = _doScroll;

            // Clear up the selection
            DeselectAllVisibleItems();
        }

        internal void ParentResize(object sender, EventArgs e)
        {
            // We don't need to parse the event since we know the parent,
            // we only need to make sure that the width is responsive
            Left = 0;
            Width = Parent.Width;

            if (ChildrenNotifySizeChange != null)
                ChildrenNotifySizeChange(this, null);
        }

        private void item_OnArrowPressed(object sender, EventArgs args)
        {
            // This is fired when an item within this container is selected by an arrow key (so we need to append this item to the other container)
            ArrowPressedEventArgs eArgs = args as ArrowPressedEventArgs;

            CustomListItem item = sender as CustomListItem;

            // Determine the next item according to the direction
            bool bDoDown = eArgs.down;

            CustomListItem nextItem = GetNextItem(item, bDoDown) as CustomListItem;

            if (nextItem != null)
            {
                // Deselect previous selection
                item.Selected = false;

                // Update the current selection
                nextItem.Selected = true;
            }
            else
            {
                // There are more items which need to get shown
                if (bDoDown)
                {
                    // Deselect what was previously selected
                    DeselectAllVisibleItems();

                    // Then select the first item in the other container
                    _other.SelectFirstItemInView();
                }
                else
                {
                    // Deselect what was previously selected
                    DeselectAllVisibleItems();

                    // Then select the last item in the other container
                    _other.SelectLastItemInView();
                }   
            }            
        }

        /// <summary>
        /// This event fires when an item within the container gets clicked on...
        /// </summary>
        private void item_OnSelect(object sender, EventArgs e)
        {
            if (ItemSelected != null)
                ItemSelected(sender, e);                
        }
        #endregion

        #region HELPERS

        private Control GetNextItem(Control item, bool down)
        {
            int index = Controls.IndexOf(item);

            if (index < 0)     // Make sure that the current item is in this control. if not return null
                return null;

            if (down)
            {
                if (_doScroll)
                {
                    // Get the next item if the flag is on and if the next item is in view
                    if (index < Controls.Count - 1 &&
                       (Controls[index + 1].Top - Math.Abs(Top)) <= Parent.Height)
                        return Controls[index + 1];
                    else
                        return null;
                }
                else if (index < Controls.Count - 1)
                {
                    // Just get the next item
                    return Controls[index + 1];
                }
            }
            else
            {
                if (_doScroll)
                {
                    // Get the bottom-most item if the flag is on if the top item is in view
                    if (index > 0 && (Controls[index - 1].Top - Math.Abs(Top)) >= 0)
                        return Controls[index - 1];
                    else
                        return null;
                }
                else if (index > 0)
                {
                    // Just get the next item
                    return Controls[index - 1];
                }
            }

            // If something did not meet the requirements, then there is no next item
            return null;
        }

        /// <summary>
        /// This makes sure that no items are unintentionally selected in case that a selection happened very last moment
        /// </summary>
        private void DeselectAllVisibleItems()
        {
            foreach (Control ctrl in Controls)
            {
                if (ctrl.Top < Parent.Height)   // Only deselect the one which are visible
                {
                    CustomListItem item = ctrl as CustomListItem;
                    item.Selected = false;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This is an event argument which are used in conjunction with the CustomListItem for passing an indicator as to whether the user wants to move upwards or downwards in the list
    /// </summary>
    internal sealed class ArrowPressedEventArgs : EventArgs
    {
        public bool down;       // false - means that we are moving upwards, true - means we are moving downwards
    }
}

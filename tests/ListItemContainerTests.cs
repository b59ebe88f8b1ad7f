/*
 * These are unit tests for ListItemContainer that need no service. They cover arrow-key selection
 * across two linked containers, check that ResetContent returns a scrolled container to its start,
 * and confirm that a click reaches ItemSelected with the item's link. AddItem builds one item from
 * a row of a fresh ListViewModel's table and adds it sized to the container. Each test runs on the
 * shared UI thread through Helpers.OnUiThread.
 */
using System;

using System.Data;
using System.Windows.Forms;
using StockControl.ControlItems;
using StockControl.Model;
using Xunit;

namespace StockControl.Tests
{
    public class ListItemContainerTests
    {
        private static CustomListItem AddItem(ListItemContainer container, string link)
        {
            // NewRow gives a row with the table's columns but never adds it to the table. Columns
            // left unset hold DBNull, which the item's as casts turn into null.
            DataRow row = new ListViewModel().DataSource.NewRow();
            row["title"] = "Ad";
            row["link"] = link;
            CustomListItem item = new CustomListItem(row);
            item.Width = container.Width;
            container.AddItem(item);
            return item;
        }

        [Fact]
        public void ArrowKeysMoveTheSelectionAndHandItToTheOtherContainerAtTheEnd()
        {
            Helpers.OnUiThread(() =>
            {
                using (Form form = new Form())
                {
                    ListItemContainer fixedContainer = new ListItemContainer(false);
                    ListItemContainer scrollContainer = new ListItemContainer(true);
                    Panel band = new Panel();
                    band.Top = 200;
                    band.Controls.Add(scrollContainer);
                    form.Controls.Add(fixedContainer);
                    form.Controls.Add(band);
                    // The containers are linked both ways, as CustomList links them, so the
                    // selection can cross in either direction.
                    fixedContainer.SetOther(scrollContainer);
                    scrollContainer.SetOther(fixedContainer);
                    CustomListItem first = AddItem(fixedContainer, "1");
                    CustomListItem last = AddItem(fixedContainer, "2");
                    CustomListItem scrolling = AddItem(scrollContainer, "3");
                    AddItem(scrollContainer, "4");

                    first.Selected = true;
                    // Down on the first fixed item moves the selection to the next item in the
                    // same container.
                    Helpers.Raise(first, "OnKeyDown", new KeyEventArgs(Keys.Down));
                    Assert.False(first.Selected);
                    Assert.True(last.Selected);

                    // Down on the last fixed item hands the selection to the first scrolling item.
                    Helpers.Raise(last, "OnKeyDown", new KeyEventArgs(Keys.Down));
                    Assert.False(last.Selected);
                    Assert.True(scrolling.Selected);

                    // Up on the first scrolling item hands the selection back to the last fixed
                    // item, not the first.
                    Helpers.Raise(scrolling, "OnKeyDown", new KeyEventArgs(Keys.Up));
                    Assert.False(scrolling.Selected);
                    Assert.True(last.Selected);
                }
            });
        }

        [Fact]
        public void ResetContentAfterScrollingStartsTheScrollingOver()
        {
            Helpers.OnUiThread(() =>
            {
                ListItemContainer container = new ListItemContainer(true);
                Panel band = new Panel();
                band.Controls.Add(container);
                AddItem(container, "1");
                AddItem(container, "2");
                // This scrolls once by hand; 64 is CustomListItem's fixed height, so one step
                // reaches Top -64.
                container.ScrollItems();
                Helpers.WaitFor(() => container.Top == -64);

                // After the reset, one new item gives a height of 64 and a Top of 0, so none of
                // the earlier offset remains.
                container.ResetContent();
                AddItem(container, "3");
                Assert.Equal(0, container.Top);
                Assert.Equal(64, container.Height);

                // If the old offset had been kept, this scroll would go past -64; reaching exactly
                // -64 shows the scrolling started over.
                container.ScrollItems();
                Helpers.WaitFor(() => container.Top == -64);
            });
        }

        [Fact]
        public void ClickReachesItemSelectedWithTheLink()
        {
            Helpers.OnUiThread(() =>
            {
                ListItemContainer container = new ListItemContainer(false);
                CustomListItem item = AddItem(container, "http://ads.example/clicked");
                string url = null;
                // The container passes on the item's ItemSelectedEventArgs, so the link stored in
                // the row arrives as url.
                container.ItemSelected += (sender, e) => url = ((ItemSelectedEventArgs)e).url;

                Helpers.Raise(item, "OnClick", EventArgs.Empty);

                Assert.Equal("http://ads.example/clicked", url);
            });
        }
    }
}

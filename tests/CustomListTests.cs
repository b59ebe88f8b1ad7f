/*
 * These are end-to-end tests that show a full CustomList against the service at SEARCH_URL,
 * filtered to location York with a one-second scrolling delay. They check where the ads land, how
 * scrolling moves, and that a click is reported. Each test runs on the shared UI thread through
 * WithList, which disposes the form afterwards, and ShowList returns only once the scrolling
 * container holds items. The containers are found by layout: the fixed one is a direct child of
 * the list, and the scrolling one sits one level deeper inside its panel.
 */
using System;

using System.Linq;
using System.Windows.Forms;
using StockControl.ControlItems;
using Xunit;

namespace StockControl.Tests
{
    public class CustomListTests
    {
        /// <summary>
        /// Shows a CustomList as the example host does, with the ads of York, waits for them and runs the test
        /// on the controls' thread
        /// </summary>
        private static void WithList(Action<Form> test)
        {
            Helpers.OnUiThread(() =>
            {
                using (Form form = ShowList())
                    test(form);
            });
        }

        private static Form ShowList()
        {
            CustomList list = new CustomList();
            list.Dock = DockStyle.Fill;
            list.WebServiceUrl = Helpers.ServiceUrl;
            list.Password = Helpers.Password;
            list.MachineID = "machine1";
            list.AppID = 3;
            list.AdLocation = "York";
            list.Title = "Ads";
            // One second between scrolls keeps the waits below well inside WaitFor's 15-second
            // limit.
            list.ScrollingTime = 1;

            Form form = new Form();
            form.Height = 400;
            form.Controls.Add(list);
            form.Show();
            // The list asks for data on load, so waiting for the first scrolling item means
            // waiting for the service's reply.
            Helpers.WaitFor(() => ScrollContainer(form).Controls.Count > 0);
            return form;
        }

        private static ListItemContainer FixedContainer(Form form)
        {
            // form.Controls[0] is the list, and Single fails unless exactly one container sits at
            // that level.
            return form.Controls[0].Controls.OfType<ListItemContainer>().Single();
        }

        private static ListItemContainer ScrollContainer(Form form)
        {
            // This looks inside each child of the list, and only the scroll panel holds a
            // container.
            return form.Controls[0].Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ListItemContainer>()).Single();
        }

        [Fact]
        public void StickyAdsLandInTheFixedContainerAndTheOthersInTheScrollingOne()
        {
            WithList(form =>
            {
                // The York ads are expected to be one sticky ad and two others.
                Assert.Single(FixedContainer(form).Controls);
                Assert.Equal(2, ScrollContainer(form).Controls.Count);
            });
        }

        [Fact]
        public void ScrollingMovesUpOneItemAtATimeAndAsksAgainAfterTheLast()
        {
            WithList(form =>
            {
                ListItemContainer container = ScrollContainer(form);
                Control first = container.Controls[0];

                // First the container moves up by exactly one item's height.
                Helpers.WaitFor(() => container.Top == -first.Height);
                // Then the first item is replaced and the count is back to two, which shows that a
                // new request followed the last item.
                Helpers.WaitFor(() => container.Controls.Count == 2 && container.Controls[0] != first);
                // The rebuilt container starts again at the top.
                Assert.Equal(0, container.Top);
            });
        }

        [Fact]
        public void HoveringAnItemPausesTheScrollingAndLeavingResumesIt()
        {
            WithList(form =>
            {
                ListItemContainer container = ScrollContainer(form);
                Control item = container.Controls[0];

                Helpers.Raise(item, "OnMouseEnter", EventArgs.Empty);
                // 2.5 seconds spans more than two one-second intervals, so Top still being 0 shows
                // that hovering paused the scrolling.
                Helpers.Pump(2500);
                Assert.Equal(0, container.Top);

                Helpers.Raise(item, "OnMouseLeave", EventArgs.Empty);
                Helpers.WaitFor(() => container.Top < 0);
            });
        }

        [Fact]
        public void ClickReachesTheServiceWithTheAdsLink()
        {
            WithList(form =>
            {
                Helpers.Raise(ScrollContainer(form).Controls[0], "OnClick", EventArgs.Empty);

                // The service logs each call it receives, and this line must carry the credentials
                // set in ShowList and the first scrolling ad's link.
                Helpers.WaitFor(() => Helpers.ServiceOutput().Contains("AdClicked password=secret machineID=machine1 url=http://ads.example/4 appID=3"));
            });
        }
    }
}

/*
 * These tests run ListViewModel against the service at SEARCH_URL on the test's own thread.
 * Refresh subscribes a handler, calls RefreshData for machine1 and app 1, and pumps messages until
 * ModelRefreshed fires. It then unsubscribes, so a later refresh cannot set a flag from an earlier
 * one. The tests check the row columns filled from the service, that false for the last argument
 * leaves the rows alone, that AdClicked reaches the service, and that a failed call still ends in
 * ModelRefreshed with the next call working.
 */
using System;

using System.Data;
using System.Drawing;
using StockControl.Model;
using Xunit;

namespace StockControl.Tests
{
    public class ListViewModelTests
    {
        private static void Refresh(ListViewModel model, string password, string keyword, string location, string category)
        {
            bool refreshed = false;
            EventHandler handler = (sender, e) => refreshed = true;
            model.ModelRefreshed += handler;
            // The filters go in RefreshData's order: location, category, keyword.
            model.RefreshData(password, "machine1", 1, location, category, keyword, true);
            Helpers.WaitFor(() => refreshed);
            model.ModelRefreshed -= handler;
        }

        [Fact]
        public void RefreshDataLoadsTheAdsMatchingKeywordLocationAndCategory()
        {
            ListViewModel model = new ListViewModel();
            model.WebServiceUrl = Helpers.ServiceUrl;

            // Keyword n with location Leeds and category Garden is expected to match exactly two
            // ads, the sticky one first.
            Refresh(model, Helpers.Password, "n", "Leeds", "Garden");

            DataRowCollection rows = model.DataSource.Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal("Garden shed", rows[0]["title"]);
            Assert.Equal("http://ads.example/1", rows[0]["link"]);
            Assert.Equal("450", rows[0]["price"]);
            Assert.True((bool)rows[0]["sticky"]);
            // ToArgb compares only the colour values, since Color equality also compares how a
            // colour was named.
            Assert.Equal(Color.FromArgb(70, 130, 180).ToArgb(), ((Bitmap)rows[0]["image"]).GetPixel(0, 0).ToArgb());
            Assert.Equal("Lawn mower", rows[1]["title"]);
            Assert.False((bool)rows[1]["sticky"]);
            Assert.Equal("Leeds", rows[1]["location"]);
            Assert.Equal("Garden", rows[1]["category"]);
            // An ad without an image is expected to get a white bitmap of its own rather than the
            // shared Resources.empty instance.
            Assert.Equal(Color.White.ToArgb(), ((Bitmap)rows[1]["image"]).GetPixel(0, 0).ToArgb());
            Assert.NotSame(Properties.Resources.empty, rows[1]["image"]);
        }

        [Fact]
        public void RefreshDataWithoutRefreshFromDBOnlyRaisesModelRefreshed()
        {
            ListViewModel model = new ListViewModel();
            bool refreshed = false;
            model.ModelRefreshed += (sender, e) => refreshed = true;

            // No WebServiceUrl is set. With false, ModelRefreshed is expected to fire before
            // RefreshData returns, so the flag is checked without pumping.
            model.RefreshData(Helpers.Password, "machine1", 1, "", "", "", false);

            Assert.True(refreshed);
            Assert.Equal(0, model.DataSource.Rows.Count);
        }

        [Fact]
        public void AdClickedReachesTheService()
        {
            ListViewModel model = new ListViewModel();
            model.WebServiceUrl = Helpers.ServiceUrl;

            model.AdClicked(Helpers.Password, "machine9", 42, "http://ads.example/model");

            // The test waits on the service's log rather than on the call itself.
            Helpers.WaitFor(() => Helpers.ServiceOutput().Contains("AdClicked password=secret machineID=machine9 url=http://ads.example/model appID=42"));
        }

        [Fact]
        public void AnErrorStillRaisesModelRefreshedAndTheRecreatedClientWorks()
        {
            ListViewModel model = new ListViewModel();
            model.WebServiceUrl = Helpers.ServiceUrl;

            // With a wrong password the call fails, yet ModelRefreshed must still fire and leave
            // no rows.
            Refresh(model, "wrong", "", "", "");
            Assert.Equal(0, model.DataSource.Rows.Count);

            // The same model then loads all seven ads with no filters, so the earlier failure does
            // not spoil later calls.
            Refresh(model, Helpers.Password, "", "", "");
            Assert.Equal(7, model.DataSource.Rows.Count);
        }
    }
}

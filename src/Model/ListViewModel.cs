using System;

using System.Data;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using StockControl.StockProvider;

namespace StockControl.Model
{
    internal sealed class ListViewModel
    {
        private DataTable _dataSource;
        private StockProvider.Search _stockProvider;

        public event EventHandler ModelRefreshed;

        public ListViewModel()
        {
            _stockProvider = new StockProvider.Search();
            // The same handler is attached again whenever the client is recreated after an error.
            _stockProvider.GetAdsFromAppCompleted += new StockProvider.GetAdsFromAppCompletedEventHandler(RefreshWebServiceDataAsync_Completed);

            SetupDataSource();
        }

        public DataTable DataSource
        {
            get { return _dataSource; }
        }

        public string WebServiceUrl
        {
            get { return _stockProvider.Url; }
            set { _stockProvider.Url = value; }
        }

        private void SetupDataSource()
        {
            _dataSource = new DataTable("Stocks");
            // Column order matters because the completion handler fills rows by index 0 to 8.
            _dataSource.Columns.Add("id", typeof(int));
            _dataSource.Columns.Add("image", typeof(Image));
            _dataSource.Columns.Add("title", typeof(string));
            _dataSource.Columns.Add("link", typeof(string));
            _dataSource.Columns.Add("price", typeof(string));
            _dataSource.Columns.Add("date", typeof(DateTime));
            _dataSource.Columns.Add("sticky", typeof(bool));
            _dataSource.Columns.Add("location", typeof(string));
            _dataSource.Columns.Add("category", typeof(string));
        }

        /// <summary>
        /// This procedure issues a request for more data to be transferred
        /// </summary>
        /// 
        /// <param name="refreshFromDB">If true, this means that we should try to load new data, otherwise we should try to refresh the current dataset
        /// if nothing is there we should still just do nothing</param>
        public void RefreshData(string password, string machineID, int appID, string location, string category, string keyword, bool refreshFromDB)
        {
            RefreshWebServiceDataAsync(password, machineID, appID, location, category, keyword, refreshFromDB);
        }

        public void AdClicked(string password, string machineID, int appID, string url)
        {
            // The click report is sent asynchronously, and no completion handler is attached for
            // it.
            _stockProvider.AdClickedAsync(password, machineID, url, appID);
        }

        /// <summary>
        /// This procedure refreshes the data using the webservice asynchronously
        /// </summary>
        private void RefreshWebServiceDataAsync(string password, string machineID, int appID, string location, string category, string keyword, bool refreshFromDB)
        {
            if (refreshFromDB)
            {
                // Delete the data only here since the stockProvider is about to request more data - do NOT clear the data elsewhere!
                _dataSource.Rows.Clear();
                // The table has already been emptied at this point, so the completed handler
                // appends to an empty table.
                _stockProvider.GetAdsFromAppAsync(password, machineID, keyword, location, category, appID);
            }
            else
            {
                // If we do not want to refresh, we just need to notify that the data has been loaded already    
                if (ModelRefreshed != null)
                    ModelRefreshed(this, new EventArgs());
            }
        }

        private void RefreshWebServiceDataAsync_Completed(object sender, GetAdsFromAppCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    // Get results from updateService
                    Ad[] arrResults = e.Result;

                    if(arrResults.Length > 0)
                    {
                        // Ids continue from the current row count, e.g. 3 existing rows and 2 new
                        // ads give ids 4 and 5.
                        int i = _dataSource.Rows.Count;

                        foreach (Ad ad in arrResults)
                        {
                            DataRow row = _dataSource.NewRow();
                            row[0] = ++i;
                            if (ad.Image == null)
                            {
                                // Each row gets its own copy of the placeholder image rather than
                                // sharing the resource instance.
                                row[1] = new Bitmap(Properties.Resources.empty);
                            }
                            else
                            {
                                // The stream is not closed because a Bitmap created from a stream
                                // needs that stream for the lifetime of the image.
                                MemoryStream ms = new MemoryStream(ad.Image);

                                row[1] = new Bitmap(ms);
                            }
                            row[2] = ad.Title;
                            row[3] = ad.Link;
                            row[4] = ad.Price;
                            // This stores the time the data was received, not a date supplied by
                            // the service.
                            row[5] = DateTime.Now;
                            row[6] = ad.StickFlag;
                            row[7] = ad.Location;
                            row[8] = ad.Category;

                            _dataSource.Rows.Add(row);
                        }
                    }

                    // The event fires even when no ads came back, so listeners always get an
                    // answer to their request.
                    if (ModelRefreshed != null)
                        ModelRefreshed(this, new EventArgs());
                }
                catch (Exception)
                {
                    // here to ignore the response data since we may be shutting down 
                }
            }
            else
            {
                // Try to renew connection
                string url = _stockProvider.Url;
                // On error the client is replaced with a new one using the same URL and completion
                // handler, and ModelRefreshed is still raised so the caller is not left waiting.
                _stockProvider = new StockProvider.Search();
                _stockProvider.Url = url;
                _stockProvider.GetAdsFromAppCompleted += new StockProvider.GetAdsFromAppCompletedEventHandler(RefreshWebServiceDataAsync_Completed);
  
                if (ModelRefreshed != null)
                    ModelRefreshed(this, new EventArgs());
            }
        }
    }
}

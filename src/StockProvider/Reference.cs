/*
 * Search is a SOAP client built on SoapHttpClientProtocol with two operations, GetAdsFromApp and
 * AdClicked. Each has a blocking form that goes through Invoke and an asynchronous form that goes
 * through InvokeAsync. An asynchronous call posts its completion to the matching private callback.
 * For GetAdsFromApp, that callback wraps the results in GetAdsFromAppCompletedEventArgs and raises
 * GetAdsFromAppCompleted; the AdClicked callback does nothing. Ad is the XML shape of one
 * advertisement in the GetAdsFromApp reply.
 */
using System;

using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace StockControl.StockProvider
{
    /// <summary>
    /// This is the client of the Search web service, in the form a web reference generates.
    /// Its address is set through ListViewModel.WebServiceUrl.
    /// </summary>
    [WebServiceBinding(Name = "SearchSoap", Namespace = "http://tempuri.org/")]
    public class Search : SoapHttpClientProtocol
    {
        /// <summary>
        /// Each callback is created on first use and then reused for every later call of the same
        /// operation.
        /// </summary>
        private SendOrPostCallback _getAdsFromAppOperationCompleted;
        private SendOrPostCallback _adClickedOperationCompleted;

        public event GetAdsFromAppCompletedEventHandler GetAdsFromAppCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetAdsFromApp",
        RequestNamespace = "http://tempuri.org/",
        ResponseNamespace = "http://tempuri.org/",
        Use = SoapBindingUse.Literal,
        ParameterStyle = SoapParameterStyle.Wrapped)]
        public Ad[] GetAdsFromApp(string password, string machineID, string keyword, string location, string category, int appID)
        {
            // The values must follow this method's parameter order, because Invoke matches them by
            // position to the method named in its first argument; results[0] holds the returned
            // array.
            object[] results = Invoke("GetAdsFromApp", new object[] { password, machineID, keyword, location, category, appID });
            return (Ad[])results[0];
        }

        public void GetAdsFromAppAsync(string password, string machineID, string keyword, string location, string category, int appID)
        {
            if (_getAdsFromAppOperationCompleted == null)
                _getAdsFromAppOperationCompleted = new SendOrPostCallback(OnGetAdsFromAppOperationCompleted);

            // The user state is null, so overlapping requests each raise GetAdsFromAppCompleted
            // with nothing to tell which request a reply belongs to.
            InvokeAsync("GetAdsFromApp", new object[] { password, machineID, keyword, location, category, appID }, _getAdsFromAppOperationCompleted, null);
        }

        private void OnGetAdsFromAppOperationCompleted(object arg)
        {
            // With no subscriber, the completion is dropped, including any error it carries.
            if (GetAdsFromAppCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                // The raw results stay wrapped, and Result reads them only after checking for an
                // error.
                GetAdsFromAppCompleted(this, new GetAdsFromAppCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [SoapDocumentMethod("http://tempuri.org/AdClicked",
        RequestNamespace = "http://tempuri.org/",
        ResponseNamespace = "http://tempuri.org/",
        Use = SoapBindingUse.Literal,
        ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AdClicked(string password, string machineID, string url, int appID)
        {
            Invoke("AdClicked", new object[] { password, machineID, url, appID });
        }

        public void AdClickedAsync(string password, string machineID, string url, int appID)
        {
            if (_adClickedOperationCompleted == null)
                _adClickedOperationCompleted = new SendOrPostCallback(OnAdClickedOperationCompleted);

            InvokeAsync("AdClicked", new object[] { password, machineID, url, appID }, _adClickedOperationCompleted, null);
        }

        private void OnAdClickedOperationCompleted(object arg)
        {
            // The completion must be posted somewhere, but nobody waits for the click report
        }
    }

    public delegate void GetAdsFromAppCompletedEventHandler(object sender, GetAdsFromAppCompletedEventArgs e);

    public class GetAdsFromAppCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] _results;

        internal GetAdsFromAppCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            _results = results;
        }

        public Ad[] Result
        {
            get
            {
                // This throws if the call failed or was cancelled, so the results of a failed call
                // are never cast.
                RaiseExceptionIfNecessary();
                return (Ad[])_results[0];
            }
        }
    }

    /// <summary>
    /// This is one advertisement as the service sends it
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class Ad
    {
        /// <summary>
        /// The XML serializer reads this as base64 text and decodes it into bytes.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] Image { get; set; }
        public string Title { get; set; }
        public string Link { get; set; }
        public string Price { get; set; }
        public bool StickFlag { get; set; }
        public string Location { get; set; }
        public string Category { get; set; }
    }
}

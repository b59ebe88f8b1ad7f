using System;

using System.Drawing;

namespace StockControl.Properties
{
    /// <summary>
    /// This gives the images embedded in the assembly
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _empty;

        /// <summary>
        /// This is the blank placeholder for an ad without an image
        /// </summary>
        internal static Bitmap empty
        {
            get
            {
                if (_empty == null)
                    _empty = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("StockControl.Properties.empty.png"));
                return _empty;
            }
        }
    }
}

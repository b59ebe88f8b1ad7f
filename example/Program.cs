using System;

using System.Windows.Forms;
using StockControl;

namespace Example
{
    /// <summary>
    /// This is an example host: one Form holding a docked CustomList, set from the command line
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Arguments: url password machineID appID [keyword [location [category [title]]]]
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            CustomList list = new CustomList();
            list.Dock = DockStyle.Fill;
            list.WebServiceUrl = args[0];
            list.Password = args[1];
            list.MachineID = args[2];
            list.AppID = int.Parse(args[3]);
            list.Keyword = args.Length > 4 ? args[4] : "";
            list.AdLocation = args.Length > 5 ? args[5] : "";
            list.Category = args.Length > 6 ? args[6] : "";
            list.Title = args.Length > 7 ? args[7] : "Ads";

            Form form = new Form();
            form.Text = "StockControl example";
            form.Size = new System.Drawing.Size(360, 480);
            form.Controls.Add(list);

            Application.Run(form);
        }
    }
}

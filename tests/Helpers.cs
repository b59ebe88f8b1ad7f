using System;

using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace StockControl.Tests
{
    /// <summary>
    /// The stand-in service that tests/run.sh starts, and what the tests need to drive the controls
    /// </summary>
    internal static class Helpers
    {
        public static readonly string Password = "secret";

        public static string ServiceUrl
        {
            get { return Environment.GetEnvironmentVariable("SEARCH_URL"); }
        }

        /// <summary>
        /// This is what the stand-in has printed so far
        /// </summary>
        public static string ServiceOutput()
        {
            return File.ReadAllText(Environment.GetEnvironmentVariable("SEARCH_LOG"));
        }

        /// <summary>
        /// Runs the message loop until the condition holds, and fails after 15 seconds
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Pump(20);
            }
        }

        /// <summary>
        /// Runs the message loop for the given number of milliseconds
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        /// <summary>
        /// Calls a control's protected On... method, as Windows does for a mouse or key event
        /// </summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }
    }
}

using System;

using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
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

        // Mono posts the async completions of every control to the thread that made the first control,
        // while xunit may move from thread to thread between tests, so all the controls live on this one
        private static readonly BlockingCollection<Action> _uiWork = StartUiThread();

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

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs a test that makes controls on the thread of all the tests' controls, and throws what it threw
        /// </summary>
        public static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _uiWork.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }

            if (error != null)
                error.Throw();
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

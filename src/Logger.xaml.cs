/*
 * Writes each message to the console, appends it with a timestamp to a log file under App.Path,
 * and shows it in this control's text box. Messages logged before the control exists are queued
 * and flushed into the box when it is constructed. File writes are serialized by WriteLock, and
 * updates to the text box go through the control's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;

namespace FenreVo
{
    public partial class Logger : UserControl
    {
        private static Logger _instance;
        /// <summary>
        /// Holds messages logged while _instance is still null. The constructor empties it.
        /// </summary>
        private static List<string> queue = new List<string>();

        private static readonly string LogFile = App.Path + @"\OBVIRIO.log";

        ///<summary>An object used to synchronize access to the <see cref="LogFile"/>.</summary>
        private static object WriteLock = new object();

        public Logger ()
        {
            InitializeComponent ();
            // Once _instance is set, later messages skip the queue and go straight to the text
            // box.
            _instance = this;
            foreach (var message in queue)
            {
                LogTextBox.Text += message + "\n";
            }
            queue.Clear();
        }

        public static void Log (string message)
        {
            Console.WriteLine(message);

            // Debug File
            try
            {
                lock (WriteLock)
                {
                    // DateTime.Now.ToString() uses the current culture, so the timestamp format
                    // depends on system settings.
                    File.AppendAllText(LogFile, "[" + DateTime.Now.ToString() + "] " + message + "\n");
                }
            }
            catch (Exception ex)
            {
                // We can't log exceptions about file IO. That would be madness.
                Console.Error.WriteLine(ex);
            }
            
            // UI
            if (_instance == null)
            {
                queue.Add(message);
                return;
            }

            _instance.Dispatcher.Invoke(new Action(() =>
            {
                _instance.LogTextBox.Text += message + "\n";
            }));
        }

        /// <summary>
        /// Switches between Visible and Collapsed. A Logger must already have been constructed.
        /// </summary>
        public static void ToggleUi ()
        {
            _instance.Visibility = _instance.Visibility == System.Windows.Visibility.Collapsed? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}

/*
 * Writes log lines to the debug output. The MessageSourceType overloads also add a LogDataItem to
 * LogViewerControl.LogDataItems on the UI thread through DelegateLauncher, while the string
 * overloads write only debug output.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Box2FlexConverter
{
    public class Logger
    {
        public static void SetLogSource()
        {

        }

        public static void Log(string messageSource, string messageType, string message)
        {
            Debug.WriteLine(DateTime.Now.ToString() + "\t" + messageSource + "\t" + messageType + "\t" + message);
        }

        public static void Log(string messageSource, MessageType messageType, string message)
        {
            Debug.WriteLine(DateTime.Now.ToString() + "\t" + messageSource + "\t" + messageType.ToString() + "\t" + message);
        }

        public static void Log(MessageSourceType messageSource, MessageType messageType, string message)
        {
            // Entries without a platform are tagged as Conversion.
            Log(messageSource, messageType, message, SourcePlatformName.Conversion);
        }

        public static void Log(MessageSourceType messageSource, MessageType messageType, string message, SourcePlatformName platformName)
        {
            Debug.WriteLine(DateTime.Now.ToString() + "\t" + messageSource.ToString() + "\t" + messageType.ToString() + "\t" + platformName.ToString() + "\t" + message);

            // The viewer's collection is changed only on the dispatcher thread. Its LogTime is
            // read again there, so it can differ from the debug timestamp when the call is queued.
            DelegateLauncher.RunAsyncOnUI(() =>
            {
                LogDataItem item = new LogDataItem();
                item.MessageType = messageType;
                item.MessageSource = messageSource;
                item.LogText = message;
                item.PlatformName = platformName;
                item.LogTime = DateTime.Now.ToString();
                LogViewerControl.LogDataItems.Add(item);
            });
        }
    }

    public class DelegateLauncher
    {
        public static void RunAsyncOnUI(Action action)
        {
            // On the UI thread the action runs at once. From another thread it is queued at Send
            // priority, and the caller continues without waiting.
            if (App.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                App.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    action();
                }), DispatcherPriority.Send);
            }
        }

        public static void RunAsync(Action action)
        {
            // On the UI thread the work moves to a background thread so the UI isn't blocked; that
            // thread does not keep the process alive. Other threads run the action inline.
            if (App.Current.Dispatcher.CheckAccess())
            {
                Thread myThread = new Thread(() => { action(); });
                myThread.IsBackground = true;
                myThread.Start();
            }
            else
            {
                action();
            }
        }
    }
}

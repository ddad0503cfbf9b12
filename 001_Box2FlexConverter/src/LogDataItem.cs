/*
 * Holds one log entry, and a collection of entries that raises change notifications so a bound
 * view can update as items are added.
 */
using System.Collections.ObjectModel;
using System.Windows;
namespace Box2FlexConverter
{
    public class DataItems : ObservableCollection<LogDataItem>
    {
        public DataItems()
            : base()
        {
        }
    }

    public class LogDataItem
    {
        /// <summary>
        /// Set by Logger to the DateTime.Now string.
        /// </summary>
        public string LogTime { get; set; }

        public string LogText { get; set; }

        public MessageSourceType MessageSource { get; set; }

        public MessageType MessageType { get; set; }

        public SourcePlatformName PlatformName { get; set; }
    }
}

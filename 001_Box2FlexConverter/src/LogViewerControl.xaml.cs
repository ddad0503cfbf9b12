using System.Windows.Controls;

namespace Box2FlexConverter
{
    /// <summary>
    /// The in-app log: shows every LogDataItem that Logger.Log adds to LogDataItems.
    /// </summary>
    public partial class LogViewerControl : UserControl
    {
        /// <summary>
        /// Static, so every LogViewerControl instance shows the same items.
        /// </summary>
        public static DataItems LogDataItems = new DataItems();

        public LogViewerControl()
        {
            InitializeComponent();
            lstLog.ItemsSource = LogDataItems;
        }
    }
}

// Stand-in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Toolkit),
// which no registry here serves: only what 001's ReportsPage.xaml uses. A Chart is a titled box;
// its ColumnSeries shows each item as a line "independent value: dependent value".
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : GroupBox
    {
        public object Title
        {
            get { return Header; }
            set { Header = value; }
        }
    }

    public class ColumnSeries : ItemsControl
    {
        public string IndependentValuePath { get; set; }
        public string DependentValuePath { get; set; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((ContentPresenter)element).Content = ValueOf(item, IndependentValuePath) + ": " + ValueOf(item, DependentValuePath);
        }

        private static object ValueOf(object item, string path)
        {
            var property = item.GetType().GetProperty(path);
            return property == null ? null : property.GetValue(item);
        }
    }
}

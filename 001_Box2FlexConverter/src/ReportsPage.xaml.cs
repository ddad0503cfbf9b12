/*
 * Shows seven count reports in a window. MyReports groups them, each MyReport is an ordered list
 * of name and count pairs, and the window binds each list as the data context of one named element
 * when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Box2FlexConverter
{
    public class MyReports
    {
        public MyReport AllSummary { get; set; }
        public MyReport KLSummary { get; set; }
        public MyReport JSSummary { get; set; }
        public MyReport RiskyRefs { get; set; }
        public MyReport AllWidgetsSummary { get; set; }
        public MyReport KLWidgetsSummary { get; set; }
        public MyReport JSWidgetsSummary { get; set; }

        public MyReports()
        {
        }
    }

    public class MyReport
    {
        /// <summary>
        /// Appends without checking for an existing key, so the same key added twice appears twice,
        /// in insertion order.
        /// </summary>
        public void Add(String key, int repValue)
        {
            MyValue.Add(new KeyValuePair<string, int>(key, repValue));
        }
        public List<KeyValuePair<String, int>> MyValue = new List<KeyValuePair<string, int>>();

        public MyReport()
        {
        }
    }


    /// <summary>
    /// Interaction logic for ReportsPage.xaml
    /// </summary>
    public partial class ReportsPage : Window
    {
        public MyReports AllReports { get; set; }

        /// <summary>
        /// All seven reports must be non-null before construction, since ShowReports reads each
        /// one's MyValue and a null report throws NullReferenceException.
        /// </summary>
        public ReportsPage(MyReports reports)
        {
            AllReports = reports;
            // InitializeComponent must run first so that the named report elements exist before
            // ShowReports assigns to them.
            InitializeComponent();

            ShowReports();
        }

        private void ShowReports()
        {
            repAllSummary.DataContext = AllReports.AllSummary.MyValue; 
            repKLSummary.DataContext = AllReports.KLSummary.MyValue; 
            repJSSummary.DataContext = AllReports.JSSummary.MyValue; 
            repRiskyRefs.DataContext = AllReports.RiskyRefs.MyValue;
            repAllWidgetsSummary.DataContext = AllReports.AllWidgetsSummary.MyValue; 
            repKLWidgetsSummary.DataContext = AllReports.KLWidgetsSummary.MyValue; 
            repJSWidgetsSummary.DataContext = AllReports.JSWidgetsSummary.MyValue; 
        }

        private void btnCloseReports_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

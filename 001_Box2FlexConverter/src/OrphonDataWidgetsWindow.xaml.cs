/*
 * Lets the user pick one or more unmatched widget data entries from the converter's
 * OrphoneDataWidgets collection and bind them to the single CodeWidget passed to the constructor.
 * The list shows only entries whose normalised type equals the code widget's, unless the show-all
 * box is checked. Each selection change merges the chosen entries and shows the result in a text
 * box. Pressing the match button takes the shown data and checks its type. It then checks that its
 * data parent is already matched to some code widget. If so, it links the two, hands the code
 * widget to the converter and drops the selected entries from the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for OrphonDataWidgetsWindow.xaml
    /// </summary>
    public partial class OrphonDataWidgetsWindow : Window
    {
        CodeWidget codewidget_ = null;
        string selectedType = null;
        /// <summary>
        /// Data currently displayed in the details pane; the match button acts on this, not on the
        /// live list selection.
        /// </summary>
        Framework.WidgetData shownWidgetData = null;
        /// <summary>
        /// Copied from shownWidgetData when the match button is pressed; MatchSelectedWidget reads
        /// only this field.
        /// </summary>
        Framework.WidgetData matchedWidget = null;        

        public OrphonDataWidgetsWindow(CodeWidget codewidget)
        {
            codewidget_ = codewidget;

            InitializeComponent();

            // Normalises the code widget's type to the lowercase form used by data types. Box and
            // segment XmlWidgets get fixed names, other XmlWidgets lose their first character, and
            // other widgets lose the kony.ui. prefix, so Kony.ui.Button gives button.
            if (codewidget_ is XmlWidget)
                selectedType = codewidget_.IsBox ? "box" : codewidget_.IsSegment ? "segmentedui2" : codewidget_.Type.ToLower().Remove(0, 1);
            else
                selectedType = codewidget_.Type.ToLower().Replace("kony.ui.", "");
            // IsChecked is a nullable bool and ShowFilteredList reads its Value, so it must be set
            // before the first call.
            chkbxShowAllWidgets.IsChecked = false;
            ShowFilteredList();
            lstOrphonDataWidgets.SelectedIndex = 0;
        }

        private void lstOrphonDataWidgets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowWidgetInfo();
        }

        private Framework.WidgetData GetMergedData()
        {
            Framework.WidgetData retVal = null;
            // An empty selection falls through and returns null; a single selected item is
            // returned as is, not copied.
            if (lstOrphonDataWidgets.SelectedItems.Count == 1)
            {
                retVal = (lstOrphonDataWidgets.SelectedItems[0] as Framework.WidgetData);
            }
            else if (lstOrphonDataWidgets.SelectedItems.Count > 1)
            {
                // The first item is cloned so that merging the others into it leaves the list
                // entries unchanged.
                retVal = ((Framework.WidgetData)lstOrphonDataWidgets.SelectedItems[0]).Clone() ;
                for (int i = 1; i < lstOrphonDataWidgets.SelectedItems.Count; i++)
                {
                    Framework.WidgetData wdata = (lstOrphonDataWidgets.SelectedItems[i] as Framework.WidgetData);
                    // Types are compared exactly here; one entry of another type makes the whole
                    // merge null, which hides the details pane.
                    if (wdata.Type == retVal.Type)
                        AppSharedData.widgetData.MatchWidgetData(retVal, wdata);
                    else
                    {
                        retVal = null;
                        break;
                    }
                }
                if (retVal != null)
                {
                    // Runs only for a merge of several entries, after the last one has been folded
                    // in; the second call takes the configured difference threshold.
                    retVal.AdjustVaryingData();
                    retVal.ReadjustVaryingData(AppSettings.Settings.differenceThresholdValue);
                }
            }

            return retVal;
        }

        void ShowWidgetInfo()
        {
            Framework.WidgetData wdata = GetMergedData();
            if (wdata != null)
            {
                detailsWidgetData.Visibility = Visibility.Visible;
                tbxWidgetData.Text = XMLViewerDemoApplication.GetWidgetData2Show(wdata);
                // Kept so that the match button uses exactly what the user sees.
                shownWidgetData = wdata;
            }
            else
            {
                detailsWidgetData.Visibility = Visibility.Hidden;
                tbxWidgetData.Text = string.Empty;
                shownWidgetData = null;
            }
        }
        private void btnMatch_Click(object sender, RoutedEventArgs e)
        {
            matchedWidget = shownWidgetData;

            // Setting DialogResult needs the window to have been opened with ShowDialog; otherwise
            // WPF throws InvalidOperationException.
            DialogResult = MatchSelectedWidget();

            this.Close();
        }

        private bool MatchSelectedWidget()
        {
            if (matchedWidget != null)
            {
                Framework.WidgetData widgetData = matchedWidget;

                // All three checks must pass: the normalised types are equal, a code widget is
                // present, and the data's parent is already matched. Otherwise false is returned
                // and nothing is changed.
                if (MatchCustomWidget(widgetData))
                {
                    if (codewidget_ != null)
                    {
                        if (SetParent2MatchedWidget(widgetData))
                        {
                            codewidget_.MatchedData = widgetData;
                            widgetData.IsMatched = true;
                            // Containers become flex; every matched widget, container or not, is
                            // marked as a flex child.
                            if (codewidget_.IsContainer)
                                codewidget_.IsFlex = true;
                            codewidget_.IsFlexChild = true;

                            AppSharedData.converter.ApplyMatchWidget(codewidget_);
                            // After a merge, widgetData is the clone, so IsMatched above is set on
                            // the clone while each selected source entry is removed from the
                            // collection here.
                            for (int i = 0; i < lstOrphonDataWidgets.SelectedItems.Count; i++)
                            {
                                Framework.WidgetData wd = lstOrphonDataWidgets.SelectedItems[i] as Framework.WidgetData;
                                AppSharedData.converter.OrphoneDataWidgets.Remove(wd);
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        bool MatchCustomWidget(Framework.WidgetData widgetData)
        {
            String mytype = null;
            if (codewidget_ is XmlWidget)
                mytype = codewidget_.IsBox ? "box" : codewidget_.IsSegment ? "segmentedui2" : codewidget_.Type.ToLower().Remove(0, 1);
            else
                mytype = codewidget_.Type.ToLower().Replace("kony.ui.", "");

            // Both sides are lowercased and stripped of kony.ui. before comparing, so a data type
            // of Kony.ui.Label matches a code type normalised to label.
            if (mytype != widgetData.Type.ToLower().Replace("kony.ui.", ""))
                return false;

            return true;
        }

        bool SetParent2MatchedWidget(Framework.WidgetData widgetData)
        {

            // A data entry without a parent, or whose parent is not yet matched, cannot be placed,
            // so parents must be matched before their children.
            if (widgetData.Parent != null && widgetData.Parent.IsMatched)
            {
                foreach (string fpath in AppSharedData.applicationWidgets.File2Widgets.Keys)
                {
                    WidgetsFile wfile = AppSharedData.applicationWidgets.File2Widgets[fpath];
                    if (wfile != null)
                    {
                        // Searches every file's widget constructors for the one already bound to
                        // the data's parent; the first hit in dictionary order becomes the new
                        // parent.
                        CodeWidget parentWidget = wfile.AllWidgetCtors.Find(x => x.MatchedData == widgetData.Parent);
                        if (parentWidget != null)
                        {
                            codewidget_.Parent = parentWidget;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void chkbxShowAllWidgets_Click(object sender, RoutedEventArgs e)
        {
            ShowFilteredList();
        }

        private void ShowFilteredList()
        {
            // Show-all lists every entry sorted by Path; otherwise only entries whose type equals
            // selectedType after lowercasing and removing kony.ui. are listed.
            if (chkbxShowAllWidgets.IsChecked.Value)
                lstOrphonDataWidgets.ItemsSource = AppSharedData.converter.OrphoneDataWidgets.OrderBy(x => x.Path);
            else
            {
                if (selectedType != null)
                    lstOrphonDataWidgets.ItemsSource = AppSharedData.converter.OrphoneDataWidgets.Where(x => x.Type.ToLower().Replace("kony.ui.", "") == selectedType).OrderBy(x => x.Path);
                else
                    lstOrphonDataWidgets.ItemsSource =AppSharedData.converter.OrphoneDataWidgets.OrderBy(x => x.Path);
            }

            // Selecting the first entry, or clearing the selection on an empty list, keeps the
            // details pane in step with the new list.
            if (lstOrphonDataWidgets.Items.Count > 0)
                lstOrphonDataWidgets.SelectedIndex = 0;
            else
                lstOrphonDataWidgets.SelectedItem = null;

            ShowWidgetInfo();
        }
    }
}

/*
 * Lets the user gather a list of widget data files and merge them into one target file. Browse
 * fills the path box, Add puts an existing path into AllFiles (bound to the list box), and the
 * target path comes from a save dialog or is typed in. Merge hands MergeWidgetDataFiles to
 * DelegateLauncher.RunAsync, which loads each listed file into a Framework.AppData, folds the
 * others into the first one with Merge, saves the result to targetFileName and reports back
 * through message boxes queued with RunAsyncOnUI.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for DataFileMerger.xaml
    /// </summary>
    public partial class DataFileMerger : Window
    {
        /// <summary>
        /// Backing list for lstDataFiles; an ObservableCollection, so the list box refreshes as
        /// paths are added.
        /// </summary>
        private ObservableCollection<String> AllFiles = new ObservableCollection<string>();
        /// <summary>
        /// Copied from the text box on the UI thread before the merge starts, so the merge can read
        /// it without touching the control.
        /// </summary>
        private string targetFileName = string.Empty; 
        private Framework.AppData  newWidgetData = null;
        public DataFileMerger()
        {
            InitializeComponent();
            // Binding in the constructor means every later Add shows up in the list box.
            lstDataFiles.ItemsSource = AllFiles;
        }

        private void btnAddWidgetDataFile_Click(object sender, RoutedEventArgs e)
        {
            // Paths that do not exist are ignored without a message.
            if (File.Exists(txtWidgetDataFilePath.Text))
            {
                // Duplicates are found by exact string comparison, so the same file written with
                // different case or a relative path is added again.
                if (!AllFiles.Contains(txtWidgetDataFilePath.Text))
                {
                    AllFiles.Add(txtWidgetDataFilePath.Text);
                    Logger.Log(MessageSourceType.Application, MessageType.Information, "Chosen Data file path is " + txtWidgetDataFilePath.Text);
                }
                else
                {

                }
            }
        }

        private void btnTargetBrowse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.CheckPathExists = true;
            dlg.DefaultExt = "*.xml";
            dlg.Filter = "Widget Data XML Files (*.xml)|*.xml|Widget Data JSON Files|*.json|All Files(*.*)|*.*";
            dlg.AddExtension = true;

            //Display save file dialog box.
            if (dlg.ShowDialog() == true)
            {
                tbxTargetFileName.Text = dlg.FileName;
            }
        }

        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            // Read here rather than in MergeWidgetDataFiles, because that method reads AllFiles
            // through Dispatcher.Invoke and takes this path from the field.
            targetFileName = tbxTargetFileName.Text;
            if (String.IsNullOrEmpty(targetFileName))
            {
                MessageBox.Show("Please provide valid target widget data file to continue " + targetFileName, "Widget data load error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                DelegateLauncher.RunAsync(new Action(() => MergeWidgetDataFiles()));


            }
        }

        /// <summary>
        /// Loads every listed file, merges them in list order, saves once, and reports the outcome
        /// on the UI thread.
        /// </summary>
        private void MergeWidgetDataFiles()
        {
            List<Framework.AppData> widgetDataList = new List<Framework.AppData>();
            bool saved = false;
            // Dispatcher.Invoke copies the bound collection on the UI thread, and the loop walks
            // that copy.
            foreach (var fileName in Dispatcher.Invoke(() => AllFiles.ToList()))
            {
                Framework.AppData fileData = new Framework.AppData();
                // A file is dropped only when Load returns false and it also holds no widgets; a
                // failed load that still produced widgets is merged.
                if(!fileData.Load(fileName) && !(fileData.AllWidgets.Count > 0))
                {
                    
                    fileData = null;
                    DelegateLauncher.RunAsyncOnUI(new Action( () =>{
                        MessageBox.Show("Widget data is not loaded. May be file is corrupt. Please provide valid widget data file to continue " + fileName, "Widget data load error", MessageBoxButton.OK, MessageBoxImage.Hand); }));
                    
                }
                else
                {
                    widgetDataList.Add(fileData);
                }
            }

            if (widgetDataList.Count > 0)
            {
                // The first loaded file's object becomes the result and is merged into in place.
                // With three files A, B and C, B then C are merged into A and A is saved.
                newWidgetData = widgetDataList[0];
                for (int x = 1; x<widgetDataList.Count; x++)
                {
                    newWidgetData.Merge(widgetDataList[x]);
                    Logger.Log(MessageSourceType.Application, MessageType.Information, "New widgets added after merge :" + newWidgetData.newCount);
                    Logger.Log(MessageSourceType.Application, MessageType.Information, "Updated widgets added after merge :" + newWidgetData.updatedCount);
                    Logger.Log(MessageSourceType.Application, MessageType.Information, "Original widgets added after merge :" + newWidgetData.originalSourceCount);
                }
                // If no file loaded, the save is never attempted and saved stays false, so the
                // error message below is shown.
                saved = newWidgetData.Save(targetFileName);
            }
            // Message boxes are queued to the UI thread because this method runs through RunAsync.
            DelegateLauncher.RunAsyncOnUI(new Action(() =>
            {
                if (saved)
                    MessageBox.Show("Widget Data File is loaded successfully.", "Widget Data File Load");
                else MessageBox.Show("Widget data is not merged or saved to " + targetFileName, "Widget data load error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }));
        }

    private void btnRemoveFile_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Only fills the path box; the file reaches AllFiles when Add is clicked.
    /// </summary>
    private void btnBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = "Widget Data XML Files (*.xml)|*.xml|Widget Data JSON Files|*.json|All Files(*.*)|*.*";
            openFileDialog.Multiselect = false;
            if(openFileDialog.ShowDialog() == true)
            {
                txtWidgetDataFilePath.Text = openFileDialog.FileName;
            }
        }
    }
}

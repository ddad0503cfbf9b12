/*
 * Drives one conversion from the window's inputs or from the command line. ReadInputs copies the
 * controls into the shared AppSettings, and Convert then resets the shared AppSharedData state,
 * loads the widget data and parses the sources. Convert picks a converter, runs it and mirrors
 * every parsed file and its widgets into a VMWidget tree bound to tvResults. Saving, reports and
 * manual matching all work from that tree and the shared data, so each of them needs a conversion
 * first and says so when the tree is empty. With arguments, the Loaded handler skips all control
 * setup, fills the settings from the arguments, converts, saves and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: takes the inputs, runs the conversion, shows its
    /// results and opens the other windows. With command line arguments it converts and saves
    /// unattended, then exits.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Position in this array is the project type combo's index: index 1 selects
        /// ProjectType.FLEX, and a saved type missing from the array gives IndexOf -1, which leaves
        /// the combo unselected.
        /// </summary>
        private static readonly int[] projectTypes = { ProjectType.Mobile, ProjectType.FLEX, ProjectType.HCG };

        // Root of the results tree: one child a parsed file
        private VMWidget conversionResults = new VMWidget();
        /// <summary>
        /// Source for the source path combo, most recent first; it stays empty unless the registry
        /// returns a list.
        /// </summary>
        private List<string> recentProjects = new List<string>();

        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Command line mode returns before any control is bound, so the window's inputs play
            // no part in it.
            if (AppSettings.CommandLineArgs != null && AppSettings.CommandLineArgs.Count() > 0)
            {
                RunCommandLine(AppSettings.CommandLineArgs);
                return;
            }

            // The tree binds to the root's Children collection itself; Convert clears and refills
            // that same collection, so the binding stays valid across conversions.
            tvResults.ItemsSource = conversionResults.Children;
            cmbPlatform.ItemsSource = PlatformSettings.AllPlatformSettings;
            cmbProjectType.SelectedIndex = Array.IndexOf(projectTypes, AppSettings.Settings.ProjectType);
            ShowLogViewer();

            List<string> projects = RegistryUtils.GetRecentProjects();
            if (projects != null)
                recentProjects = projects;
            cmbSourcePath.ItemsSource = recentProjects;

            // The platform last recorded in the registry is looked up by name; when nothing was
            // recorded, or the name no longer matches any known platform, the platform from the
            // settings is selected instead.
            RegPlatform lastUsed = RegistryUtils.GetAppPath();
            PlatformSettings platform = null;
            if (lastUsed != null)
                platform = PlatformSettings.AllPlatformSettings.FirstOrDefault(x => x.Name == lastUsed.PlatformName);
            cmbPlatform.SelectedItem = platform ?? AppSettings.Settings.PlatformSettings;
        }

        #region Command line

        // args[0] widget data file, args[1] source Eclipse project folder, args[2] target folder,
        // args[3] new project name; args[4..9] are read by AppSettings.LoadCommandLineArgs
        private void RunCommandLine(string[] args)
        {
            // Missing arguments, such as fewer than four, surface as an exception that is only
            // written to the debug output.
            try
            {
                AppSettings.Settings.WidgetDataFilePath = args[0];
                AppSettings.Settings.isInputEclipseProject = true;
                AppSettings.Settings.sourceEclipseProjectPath = args[1];
                AppSettings.Settings.jsTargetFolder = args[2];
                AppSettings.Settings.newEclipseProjectName = args[3];
                // The results are saved only when the conversion reports success.
                if (Convert())
                {
                    new ResultsSaveManager().SaveJsFilesWithChangesAsync(conversionResults, () =>
                    {
                        Debug.WriteLine("Converted project is saved in " + Path.Combine(AppSettings.Settings.jsTargetFolder, AppSettings.Settings.newEclipseProjectName));
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Box2FlexConverter is failing due to " + ex.Message);
            }
            // Reached whether the conversion succeeded, failed or threw, so command line mode ends
            // the application either way.
            Application.Current.Shutdown();
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Loads the widget data, parses the sources, converts them and builds the results tree and the reports.
        /// </summary>
        private bool Convert()
        {
            // Shared results from a previous run are cleared first; without this, risky references
            // and snippets would pile up across conversions in one session.
            conversionResults.Children.Clear();
            AppSharedData.AllRiskyReferences.Clear();
            AppSharedData.AllSnippetsInKlFiles.Clear();
            AppSharedData.ClonedTemplates = null;
            AppSharedData.ClonedTemplateFolderNames = null;
            AppSharedData.UnMatchedXMLData = null;
            // The channel follows the platform chosen for this run.
            AppSettings.Settings.ChannelType = AppSettings.Settings.PlatformSettings.Channel;

            AppSharedData.widgetData = new Framework.AppData();
            // A widget data file that fails to load stops the run before parsing; the tree is
            // already empty, so Save and Reports then ask for a conversion.
            if (!AppSharedData.widgetData.Load(AppSettings.Settings.WidgetDataFilePath))
            {
                Logger.Log(MessageSourceType.Application, MessageType.Error, "Unable to load the widget data file " + AppSettings.Settings.WidgetDataFilePath);
                return false;
            }

            AppSharedData.applicationWidgets = new FileParser();
            // A parse failure is only a warning: the conversion goes on with the files that did
            // parse.
            if (!AppSharedData.applicationWidgets.Parse())
            {
                Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Warning, "Some source files could not be parsed.");
            }

            // A single parsed file whose key ends in ".sm" selects FlexAppConverter for the whole
            // run; for example, keys "a.kl" and "b.sm" give FlexAppConverter, while "a.kl" alone
            // gives AppConverter.
            if (AppSharedData.applicationWidgets.File2Widgets.Keys.Any(x => x.EndsWith(".sm")))
                AppSharedData.converter = new FlexAppConverter();
            else
                AppSharedData.converter = new AppConverter();
            bool converted = AppSharedData.converter.Convert();

            // The tree is built even when the conversion returned false, so partial results can
            // still be inspected. Each node's Tag holds the model object, which the match handler
            // later reads back.
            foreach (WidgetsFile file in AppSharedData.applicationWidgets.File2Widgets.Values)
            {
                VMWidget fileNode = new VMWidget() { Tag = file, Text = file.fileFullPath };
                foreach (CodeWidget rootWidget in file.RootWidgetCtors.Values)
                {
                    fileNode.Children.Add(CreateWidgetNode(rootWidget));
                }
                conversionResults.Children.Add(fileNode);
            }
            return converted;
        }

        /// <summary>
        /// Builds the node and its subtree depth first, following widget.Children exactly.
        /// </summary>
        private VMWidget CreateWidgetNode(CodeWidget widget)
        {
            VMWidget node = new VMWidget() { Tag = widget, Text = GetWidgetText(widget) };
            foreach (CodeWidget child in widget.Children)
            {
                node.Children.Add(CreateWidgetNode(child));
            }
            return node;
        }

        private static string GetWidgetText(CodeWidget widget)
        {
            // A widget with ID "btnOk" and Type "Button" and no matched data reads "btnOk (Button)
            // no match".
            string match = widget.MatchedData != null ? "matched with " + widget.MatchedData.Path : "no match";
            return widget.ID + " (" + widget.Type + ") " + match;
        }

        private MyReports CreateReports()
        {
            // Every file that is not a JSFile counts as a KL file. Widgets come from
            // AllWidgetCtors, so nested widgets are counted too, not only the roots in the tree.
            List<WidgetsFile> files = AppSharedData.applicationWidgets.File2Widgets.Values.ToList();
            List<WidgetsFile> jsFiles = files.Where(x => x is JSFile).ToList();
            List<WidgetsFile> klFiles = files.Where(x => !(x is JSFile)).ToList();
            List<CodeWidget> klWidgets = klFiles.SelectMany(x => x.AllWidgetCtors).ToList();
            List<CodeWidget> jsWidgets = jsFiles.SelectMany(x => x.AllWidgetCtors).ToList();

            MyReports reports = new MyReports();
            reports.AllSummary = new MyReport();
            reports.AllSummary.Add("Files", files.Count);
            reports.AllSummary.Add("KL files", klFiles.Count);
            reports.AllSummary.Add("JS files", jsFiles.Count);
            reports.AllSummary.Add("Widgets", klWidgets.Count + jsWidgets.Count);
            reports.AllSummary.Add("Unmatched data widgets", AppSharedData.converter.OrphoneDataWidgets.Count);
            reports.AllSummary.Add("Risky references", AppSharedData.AllRiskyReferences.Count);
            reports.KLSummary = CreateSummary(klFiles, klWidgets);
            reports.JSSummary = CreateSummary(jsFiles, jsWidgets);
            reports.RiskyRefs = CountBy(AppSharedData.AllRiskyReferences.Select(x => x.Type));
            reports.AllWidgetsSummary = CountBy(klWidgets.Concat(jsWidgets).Select(x => x.Type));
            reports.KLWidgetsSummary = CountBy(klWidgets.Select(x => x.Type));
            reports.JSWidgetsSummary = CountBy(jsWidgets.Select(x => x.Type));
            return reports;
        }

        /// <summary>
        /// "Matched" counts widgets that have matched data, and "Converted to flex" counts those
        /// with IsFlex set.
        /// </summary>
        private static MyReport CreateSummary(List<WidgetsFile> files, List<CodeWidget> widgets)
        {
            MyReport report = new MyReport();
            report.Add("Files", files.Count);
            report.Add("Widgets", widgets.Count);
            report.Add("Matched", widgets.Count(x => x.MatchedData != null));
            report.Add("Converted to flex", widgets.Count(x => x.IsFlex));
            return report;
        }

        private static MyReport CountBy(IEnumerable<string> keys)
        {
            MyReport report = new MyReport();
            // Counts how often each key occurs, with null keys counted under the empty string:
            // ["Button", null, "Button"] gives Button 2 and "" 1.
            foreach (var group in keys.GroupBy(x => x ?? string.Empty))
            {
                report.Add(group.Key, group.Count());
            }
            return report;
        }

        // Stores the inputs where the converter reads them; tells the user what is missing
        private bool ReadInputs()
        {
            // The checks run in order and only the first unmet one is shown, so the user fixes one
            // input at a time.
            PlatformSettings platform = cmbPlatform.SelectedItem as PlatformSettings;
            string source = cmbSourcePath.Text.Trim();
            string missing = null;
            if (platform == null)
                missing = "Choose a platform.";
            else if (cmbProjectType.SelectedIndex < 0)
                missing = "Choose a project type.";
            else if (!Directory.Exists(source))
                missing = "Choose an existing source folder.";
            else if (!File.Exists(tbxWidgetDataFile.Text))
                missing = "Choose an existing widget data file.";
            else if (string.IsNullOrWhiteSpace(tbxTargetFolder.Text))
                missing = "Choose a target folder.";
            else if (string.IsNullOrWhiteSpace(tbxNewProjectName.Text))
                missing = "Enter the new project name.";
            if (missing != null)
            {
                MessageBox.Show(missing, Title);
                return false;
            }

            AppSettings.Settings.PlatformSettings = platform;
            AppSettings.Settings.ProjectType = projectTypes[cmbProjectType.SelectedIndex];
            AppSettings.Settings.ParseFileType = chkbxParseJS.IsChecked.Value ? ParseFileType.Both : ParseFileType.KL;
            AppSettings.Settings.isInputEclipseProject = rbtnEclipseProject.IsChecked.Value;
            // Only one of the two source paths is filled and the other is emptied, so a path left
            // over from the other input mode is not read.
            AppSettings.Settings.sourceEclipseProjectPath = AppSettings.Settings.isInputEclipseProject ? source : string.Empty;
            AppSettings.Settings.looseFilesInputFolder = AppSettings.Settings.isInputEclipseProject ? string.Empty : source;
            AppSettings.Settings.looseFilesInputFolderIncludeSubDirs = chkbxIncludeSubDirs.IsChecked.Value;
            AppSettings.Settings.WidgetDataFilePath = tbxWidgetDataFile.Text;
            AppSettings.Settings.jsTargetFolder = tbxTargetFolder.Text;
            AppSettings.Settings.newEclipseProjectName = tbxNewProjectName.Text.Trim();

            // The paths are stored under the platform's name; they are read back by name both when
            // the window loads and when that platform is chosen again.
            RegistryUtils.SetAppPath(platform.Name, tbxWidgetDataFile.Text, source, tbxTargetFolder.Text);
            // Removing before inserting moves a reused folder to the front without a duplicate:
            // ["A", "B", "C"] with "C" becomes ["C", "A", "B"].
            recentProjects.Remove(source);
            recentProjects.Insert(0, source);
            RegistryUtils.SaveMRU(recentProjects);
            // A plain List raises no change notifications, so the combo has to be refreshed by
            // hand; its text is set again afterwards so it still shows the chosen folder.
            cmbSourcePath.Items.Refresh();
            cmbSourcePath.Text = source;
            return true;
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            if (!ReadInputs())
                return;
            // Convert runs on the UI thread, so the wait cursor stays until it returns; setting
            // the cursor to null goes back to the default one.
            Cursor = System.Windows.Input.Cursors.Wait;
            bool converted = Convert();
            Cursor = null;
            // A conversion is saved once
            btnSave.IsEnabled = true;
            tvResults.ExpandAll();
            if (!converted)
                MessageBox.Show("The conversion failed; see the log.", Title);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Without a conversion there is nothing to save.
            if (conversionResults.Children.Count == 0)
            {
                MessageBox.Show("Convert first.", Title);
                return;
            }
            // The button stays disabled until the next conversion turns it on again.
            btnSave.IsEnabled = false;
            // The save runs off the UI thread. Its completion callback goes back through
            // RunAsyncOnUI because the message box must be shown on the UI thread.
            DelegateLauncher.RunAsync(() =>
            {
                new ResultsSaveManager().SaveJsFilesWithChangesAsync(conversionResults, () =>
                {
                    DelegateLauncher.RunAsyncOnUI(() =>
                    {
                        MessageBox.Show("The converted files are in " + Path.Combine(AppSettings.Settings.jsTargetFolder, "ConvertedFiles")
                            + " and the new project in " + Path.Combine(AppSettings.Settings.jsTargetFolder, AppSettings.Settings.newEclipseProjectName), Title);
                    });
                });
            });
        }

        #endregion

        #region Inputs

        private void cmbPlatform_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // When a platform is picked, its stored paths, if the registry has any, replace the
            // three path inputs; otherwise the inputs stay as they are.
            PlatformSettings platform = cmbPlatform.SelectedItem as PlatformSettings;
            if (platform == null)
                return;
            RegPlatform paths = RegistryUtils.GetAppPath(platform.Name);
            if (paths != null)
            {
                cmbSourcePath.Text = paths.SourceEclipseProjectPath;
                tbxWidgetDataFile.Text = paths.WidgetDataFilePath;
                tbxTargetFolder.Text = paths.JSTargetFolderName;
            }
        }

        private void btnSourceBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dlg = new OpenFolderDialog();
            if (dlg.ShowDialog() == true)
                cmbSourcePath.Text = dlg.FolderName;
        }

        private void btnWidgetDataBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Offers three choices: XML widget data, JSON widget data or any file.
            dlg.Filter = "Widget Data XML Files (*.xml)|*.xml|Widget Data JSON Files|*.json|All Files(*.*)|*.*";
            if (dlg.ShowDialog() == true)
                tbxWidgetDataFile.Text = dlg.FileName;
        }

        private void btnTargetBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dlg = new OpenFolderDialog();
            if (dlg.ShowDialog() == true)
                tbxTargetFolder.Text = dlg.FolderName;
        }

        #endregion

        #region Other windows

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            new SettingsPage() { Owner = this }.ShowDialog();
        }

        private void btnAppSettings_Click(object sender, RoutedEventArgs e)
        {
            // The log viewer is shown or hidden again only when the settings dialog returns true.
            if (new ApplicationSettingsPage() { Owner = this }.ShowDialog() == true)
                ShowLogViewer();
        }

        // In app or Both show the log here; External leaves it to the debug output
        private void ShowLogViewer()
        {
            bool inApp = ApplicationSettings.LogviewerType != LogviewerType.External;
            logViewer.Visibility = inApp ? Visibility.Visible : Visibility.Collapsed;
            logSplitter.Visibility = logViewer.Visibility;
        }

        private void btnMergeDataFiles_Click(object sender, RoutedEventArgs e)
        {
            new DataFileMerger() { Owner = this }.ShowDialog();
        }

        private void btnRiskyReferences_Click(object sender, RoutedEventArgs e)
        {
            new RiskyReferenceForm(AppSharedData.AllRiskyReferences) { Owner = this }.ShowDialog();
        }

        private void btnMatchWidget_Click(object sender, RoutedEventArgs e)
        {
            // File nodes carry a WidgetsFile in their Tag, so they fail the CodeWidget cast and
            // are rejected along with matched widgets. A null converter means no conversion has
            // run yet.
            VMWidget node = tvResults.SelectedItem as VMWidget;
            CodeWidget widget = node == null ? null : node.Tag as CodeWidget;
            if (widget == null || widget.MatchedData != null || AppSharedData.converter == null)
            {
                MessageBox.Show("Select a converted code widget that has no match.", Title);
                return;
            }
            // When the dialog returns true the node's text is rebuilt, so it now shows the new
            // match.
            if (new OrphonDataWidgetsWindow(widget) { Owner = this }.ShowDialog() == true)
                node.Text = GetWidgetText(widget);
        }

        private void btnReports_Click(object sender, RoutedEventArgs e)
        {
            if (conversionResults.Children.Count == 0)
            {
                MessageBox.Show("Convert first.", Title);
                return;
            }
            // Counted now, so that the matches made since the conversion show
            AppSharedData.AllReports = CreateReports();
            new ReportsPage(AppSharedData.AllReports) { Owner = this }.ShowDialog();
        }

        #endregion
    }
}

/*
 * Merges several widget-data XML files into one and writes the result to a chosen folder. Files
 * come from a file dialog, or from every *.xml in an input folder when at least two startup
 * arguments are given. In that case loading, merging and saving run as soon as the window loads,
 * and the app then exits. LoadXmlFiles fills listXMLData, which btnSave_Click needs. btnSave_Click
 * folds each later document into the first by matching widget IDs level by level, records
 * differing positions and sizes in the Varying lists, and saves through Utils.SaveFinalXml.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using XMLMerger;
using Box2FlexConverter;

namespace XMLMerger
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window
	{
		/// <summary>
		/// Paths picked in the dialog or found in the input folder; only LoadXmlFiles reads them.
		/// </summary>
		string[] xmlFiles;
		/// <summary>
		/// Documents that loaded successfully; null until LoadXmlFiles runs, and btnSave_Click
		/// refuses to merge while it is null or empty.
		/// </summary>
		List<AppData> listXMLData;
        /// <summary>
        /// Output file name, replaced by the third argument or by the input folder's name in
        /// command-line mode.
        /// </summary>
        string xmlfileName = "FinalXML.xml";
        /// <summary>
        /// Gets the command line arguments.
        /// </summary>
        /// <value>
        /// The command line arguments.
        /// </value>
        public static string[] CommandLineArgs { get; set; }
		public MainWindow()
		{
			InitializeComponent();
			Loaded += MainWindow_Loaded;
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Arguments are the input folder, the output folder and an optional output file name;
			// with fewer than two, the window stays interactive.
			if (CommandLineArgs != null && CommandLineArgs.Count() >= 2)
			{
				var inXMLPath = CommandLineArgs[0];
				var outputXMLPath = CommandLineArgs[1];
                
				
                
				// A third argument names the output, so "merged" becomes "merged.xml". Without it,
				// an input path such as C:\in\run1 yields run1.xml.
				if (CommandLineArgs.Count() >= 3)
				{
                    xmlfileName = CommandLineArgs[2];
                    
                    if (!xmlfileName.EndsWith(".xml"))
                        xmlfileName += ".xml";
				}
				else if(inXMLPath.Contains(Path.DirectorySeparatorChar))
					xmlfileName = inXMLPath.Substring(inXMLPath.LastIndexOf(Path.DirectorySeparatorChar)+1) + ".xml";

				var inDir = new DirectoryInfo(inXMLPath);
				var outDir = new DirectoryInfo(outputXMLPath);

				// Nothing is loaded unless both folders exist; the output folder also becomes the
				// save target shown in the text box.
				if (inDir.Exists && outDir.Exists)
				{
					tbxTargetFolderName.Text = outDir.FullName;
					var fls = inDir.GetFiles("*.xml");

					if (fls != null && fls.Count() > 0)
					{
						xmlFiles = fls.Select(f => f.FullName).ToArray();
					}
				}
				// btnSave_Click is called directly with null event args, and in this mode it shuts
				// the app down afterwards.
				if (xmlFiles != null && xmlFiles.Count() > 0)
				{
					LoadXmlFiles();
					btnSave_Click(this, null);
				}
			}
		}

		private void BrowseXmlFile(object sender, System.Windows.RoutedEventArgs e)
		{

			OpenFileDialog dialog = new OpenFileDialog();
			dialog.CheckFileExists = true;
			dialog.Filter = "Widget Data XML Files (*.xml)|*.xml";
			dialog.Multiselect = true;
			bool? result = dialog.ShowDialog();
			if (result != true)
				return;

			// Loading becomes possible only after at least one file is picked; a cancelled dialog
			// keeps the earlier selection.
			btnLoadWidgetDataFile.IsHitTestVisible = true;
			btnLoadWidgetDataFile.IsEnabled = true;
			xmlFiles = dialog.FileNames;
		}

		private void btnWidgetDataLoad_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Reloading replaces any documents loaded earlier.
			if (xmlFiles != null && xmlFiles.Count() > 0)
			{
				LoadXmlFiles();
				return;
			}

			MessageBox.Show("Please ensure the xml files exists to continue.", "XML files doesn't exist", MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		private void btnTargetBrowse_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderDialog.Description = "Select the folder name where final xml file to be stored";
			// Starts from the current target folder if it still exists; picking a folder enables
			// saving.
			if (!string.IsNullOrEmpty(tbxTargetFolderName.Text) && Directory.Exists(tbxTargetFolderName.Text))
			{
				folderDialog.SelectedPath = tbxTargetFolderName.Text;
			}
			folderDialog.ShowNewFolderButton = true;
			if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				tbxTargetFolderName.Text = folderDialog.SelectedPath;
				btnSave.IsHitTestVisible = true;
				btnSave.IsEnabled = true;
			}
		}

		private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Checks run in order, target folder first and then loaded documents, and each one
			// stops with a message.
			if (!Directory.Exists(tbxTargetFolderName.Text))
			{
				MessageBox.Show("Location to copy generated xml file is not found. Please ensure the folder exists to continue.", "Target Folder doesn't exist", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			//Save the data
			if (listXMLData == null || listXMLData.Count == 0)
			{
				MessageBox.Show("Please ensure the xml files exists to continue.", "XML files doesn't exist", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}


			ShowProgress();

			// The first loaded document is the merge base and is changed in place; the later
			// documents are merged into it in load order.
			AppData finalXML = listXMLData[0];
			for (int ctr = 1; ctr < listXMLData.Count(); ctr++)
			{
				CompareAndMerge(finalXML, listXMLData[ctr]);
			}

			string fileName;
			string errorMsg;
			// The folder and name are joined with the platform separator, so D:\out plus
			// FinalXML.xml gives D:\out\FinalXML.xml.
			fileName = tbxTargetFolderName.Text + Path.DirectorySeparatorChar + xmlfileName;
			errorMsg = Utils.SaveFinalXml(fileName, finalXML);


			HideProgress();
			// In command-line mode only failures show a message, and the app exits either way.
			if (CommandLineArgs != null && CommandLineArgs.Count() >= 2)
			{
				//need to exit the app
				if (!string.IsNullOrWhiteSpace(errorMsg))
					MessageBox.Show("Error while processing the request, the reason behild the failure is " + errorMsg);
				System.Windows.Application.Current.Shutdown();
			}
			else
			{
				if (string.IsNullOrWhiteSpace(errorMsg))
					MessageBox.Show("Result xml is saved successfully.");
				else MessageBox.Show("Error while processing the request, the reason behild the failure is " + errorMsg);
			}
		}
		/// <summary>
		/// ShowProgress and HideProgress bracket long work by blocking input on ContentPanel and
		/// toggling progressGrid, both through DelegateLauncher.RunAsyncOnUI.
		/// </summary>
		void ShowProgress()
		{
			DelegateLauncher.RunAsyncOnUI(new Action(() =>
			{
				ContentPanel.IsHitTestVisible = false;
				progressGrid.Visibility = Visibility.Visible;
			}));
		}
		void HideProgress()
		{
			DelegateLauncher.RunAsyncOnUI(new Action(() =>
			{
				ContentPanel.IsHitTestVisible = true;
				progressGrid.Visibility = Visibility.Collapsed;
			}));
		}
		/// <summary>
		/// Top-level widgets are matched by ID. An unknown one is appended by reference. A known
		/// one only has its children merged, so its own position and size are never compared.
		/// </summary>
		void CompareAndMerge(AppData finalXML, AppData currentXML)
		{
			foreach (var form in currentXML.AllWidgets)
			{
				var existingDataOfForm = finalXML.AllWidgets.Where(f => f.ID.Equals(form.ID)).FirstOrDefault();
				if (existingDataOfForm != null)
				{
					if (form.Children != null && form.Children.Count > 0)
					{
						AddorUpdateChildren(existingDataOfForm, form.Children);
					}
				}
				else
				{
					finalXML.AllWidgets.Add(form);
				}
			}
		}

		/// <summary>
		/// Recursively merges children matched by ID at the same level; an unmatched child is
		/// appended by reference together with its whole subtree.
		/// </summary>
		private void AddorUpdateChildren(WidgetData existingContainer, List<WidgetData> children)
		{
			foreach (var child in children)
			{
				//Check if child exists
				var existingChild = existingContainer.Children.Where(c => c.ID.Equals(child.ID)).FirstOrDefault();

				if (existingChild != null)
				{
					// Top, Left, Width and Height each follow one rule: a different, non-zero
					// incoming value fills a zero existing value, or otherwise goes into the
					// matching Varying list. For example, existing Top 0 and incoming 40 gives Top
					// 40, while existing Top 10 and incoming 40 adds 40 to VaryingTops.
					if (existingChild.Top != child.Top)
					{
						if (child.Top != 0)
						{
							if (existingChild.Top == 0)
								existingChild.Top = child.Top;
							else
								existingChild.VaryingTops.Add(child.Top);
						}
					}
					if (existingChild.Left != child.Left)
					{
						if (child.Left != 0)
						{
							if (existingChild.Left == 0)
								existingChild.Left = child.Left;
							else existingChild.VaryingLefts.Add(child.Left);
						}
					}
					if (existingChild.Width != child.Width)
					{
						if (child.Width != 0)
						{
							if (existingChild.Width == 0)
								existingChild.Width = child.Width;
							else existingChild.VaryingWidths.Add(child.Width);
						}
					}

					if (existingChild.Height != child.Height)
					{
						if (child.Height != 0)
						{
							if (existingChild.Height == 0)
								existingChild.Height = child.Height;
							else
								existingChild.VaryingHeights.Add(child.Height);
						}
					}
					// Matched children recurse, so deeper levels follow the same rules.
					if (child.Children != null && child.Children.Count > 0)
					{
						AddorUpdateChildren(existingChild, child.Children);
					}
				}
				else
				{
					existingContainer.Children.Add(child);
				}
			}
		}

		void LoadXmlFiles()
		{
			// A file that fails to load is reported and skipped, so listXMLData may hold fewer
			// documents than xmlFiles.
			ShowProgress();
			listXMLData = new List<AppData>();
			foreach (var fileName in xmlFiles)
			{
				var xmlData = new AppData();
				if (xmlData.Load(fileName))
					listXMLData.Add(xmlData);
				else MessageBox.Show("Unable to load the xml file " + fileName + ", it is left out of the merge.", "XML file not loaded", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			HideProgress();
		}

	}
}

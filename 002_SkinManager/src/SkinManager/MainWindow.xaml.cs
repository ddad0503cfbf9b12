/*
 * Converts layout widget types in theme JSON files found under the themes subfolder of the folder
 * given as the first command-line argument. UpdateThemes reads each JSON file found recursively.
 * It rewrites HBox or VBox wType values to FlexContainer and ScrollBox to FlexScrollContainer, and
 * it saves only the files whose top-level wType changed. A run without errors shuts the
 * application down, and an exception shows a message box instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SkinManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        /// <summary>
        /// Only the first element is read, and it is used as the base folder path.
        /// </summary>
        public static String[] CommandLineArgs
        {
            get;
            internal set;
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            bool shouldClose = false;
            try
            {
                // With no arguments, shouldClose stays false and the window simply remains open.
                if (CommandLineArgs != null && CommandLineArgs.Count() > 0)
                {
                    shouldClose = true;
                    UpdateThemes(CommandLineArgs[0] + "\\themes");
                }
            }
            catch(Exception ex)
            {
                // Any exception stops the remaining files from being processed, and files already
                // rewritten stay changed on disk.
                shouldClose = false;
                MessageBox.Show("SkinManager is failing due to " + ex.Message);
            }
            if(shouldClose)
            {
                Application.Current.Shutdown();
            }
        }

        private void UpdateThemes(string fileDir)
        {
            
            DirectoryInfo di = new DirectoryInfo(fileDir);
            // A missing themes folder is not an error: nothing is written and the application
            // still shuts down.
            if (!di.Exists)
                return;

            FileInfo[] jsonFiles = di.GetFiles("*.json", SearchOption.AllDirectories);

            foreach( FileInfo jsonFile in jsonFiles)
            {
                string content = getJSFileContent(jsonFile.FullName);
                JObject data = JObject.Parse(content);

                // Nested skin objects are examined only when the top-level wType was converted, so
                // otherwise the file is left untouched.
                bool modified = updateWType(data);

                if( modified )
                {
                    // Each listed key that holds a JSON object gets its own wType converted, and
                    // keys that are absent or not objects are skipped.
                    string[] skins = { "android", "iphone", "ipad", "kiosk", "desktopweb", "spa", "spaipad", "spaandroidtablet", "spaan", "spabb", "spaip", "winphone8", "spawinphone8", "spawindowstablet", "tabrcandroid", "windows8" };
                    foreach( var skin in skins )
                    {
                        var skinData = data[skin];
                        if (skinData is JObject)
                        {
                            updateWType(skinData as JObject);
                        }
                    }
                    //overwrite json file following
                    File.WriteAllText(jsonFile.FullName, data.ToString());
                }
            }
        }


        /// <summary>
        /// Looks for "wType" element of a json object and 
        /// if it has value equal to "HBox" or "VBox", then changes it to "FlexContainer",
        /// or if it has value equal to "ScrollBox", then changes it to "FlexScrollContainer"
        /// </summary>
        /// <param name="data"> Json data to update </param>
        /// <returns></returns>
        private bool updateWType(JObject data)
        {
            bool modified = false;
            var wType = data["wType"];

            if (wType != null && wType is JValue )
            {
                var wTypeVal = (wType as JValue).Value;
                // For example "VBox" becomes "FlexContainer" and the method returns true, while
                // "Label" stays as it is and returns false, because the comparison is
                // case-sensitive.
                if (wTypeVal.ToString() == "HBox" || wTypeVal.ToString() == "VBox")
                {
                    data["wType"] = "FlexContainer";
                    modified = true;
                }
                else if (wTypeVal.ToString() == "ScrollBox")
                {
                    data["wType"] = "FlexScrollContainer";
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// The reader is disposed by the using block even if reading fails.
        /// </summary>
        public static string getJSFileContent(string jsonReferanceFile)
        {
            String content = "";
            using (TextReader reader = new StreamReader(jsonReferanceFile))
            {
                content = reader.ReadToEnd();
            }
            return content;
        }
    }
}

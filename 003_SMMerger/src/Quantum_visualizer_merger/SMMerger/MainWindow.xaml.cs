/*
 * Merges a reference project tree into a source project tree, rewriting source files in place.
 * StartMerger stores both roots in the static sourceDir and referenceDir fields, which
 * checkAndMergeSMFiles reads later, so they must be set before any merge step. For five mobile
 * folders it pairs the .sm subfolders found in both trees and merges each paired .json file.
 * Layout, position, size, skin and padding come from the reference; margins and min/max sizes are
 * dropped. Then it pairs module files by name and swaps each source widget constructor statement
 * for the reference one with the same ID.
 */
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System;
using System.Xml;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace SMMerger
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
           
            InitializeComponent();
            // Defers any command-line merge until the window has loaded.
            this.Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// Starts a merge only when App stored arguments; StartMerger itself still needs at least
        /// two of them.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (CommandLineArgs != null && CommandLineArgs.Count() > 0)
                StartMerger(CommandLineArgs);
           
        }

        /// <summary>
        /// Set by App.OnStartup before the window loads; the first entry is the source root and the
        /// second is the reference root.
        /// </summary>
        public static string[] CommandLineArgs { get; internal set; }

        /// <summary>
        /// Defaults used by Button_Click. StartMerger overwrites both fields from its arguments,
        /// and checkAndMergeSMFiles reads them when it builds paths.
        /// </summary>
        private static string sourceDir = @"D:\Quantum-Visualizer-9.0-WorkSpace\Image2Consist";
        private static string referenceDir = @"D:\Quantum-Visualizer-9.0-WorkSpace\Image2Consist";

        /// <summary>
        /// Suffixes appended to each root to locate the .sm subfolders. MODULES_FOLDER has no
        /// trailing separator because readModuleFiles' callee adds "//" itself.
        /// </summary>
        private static string FORM_MOBILE_FOLDER = "//forms//mobile//";
        private static string TEMPLATE_SEGMENT_FOLDER = "//templates//mobile//segments//";
        private static string TEMPLATE_HEADERS_FOLDER = "//templates//mobile//headers//";
        private static string TEMPLATE_FOOTERS_FOLDER = "//templates//mobile//footers//";
        private static string TEMPLATE_GRID_CALENDARS_FOLDER = "//templates//mobile//gridcalendars//";
        private static string MODULES_FOLDER = "//modules";
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs the merge on the default source and reference roots held in the fields above.
            StartMerger(new string[] { sourceDir, referenceDir });

        }
        /// <summary>
        /// Keys that mergeJSONStrings makes equal to the reference value, or removes when the
        /// reference lacks them, through ResetValues.
        /// </summary>
        static string[] posAndDimensions = new string[] { "_height_", "_width_", "_top_", "_left_", "_right_", "_bottom_","centerx","centery"};
        private void StartMerger(string[] args)
        {
            bool shouldClose = true;

            try
            {
                // Returning here, whether for too few arguments or equal roots, exits before the
                // shutdown below. The window then stays open with nothing merged.
                if (args.Length < 2)
                    return;
                sourceDir = args[0];
                referenceDir = args[1];

                if (sourceDir == referenceDir)
                    return;

                // Each folder follows the same steps: list the .sm folder names in the source,
                // then in the reference, then merge the names present in both. A folder missing
                // from either tree yields an empty list, so that step does nothing.
                List<string> smForms = new List<string>();
                getListOf_FilesIn_Directory(sourceDir + FORM_MOBILE_FOLDER, ".sm", smForms);

                List<string> refsmForms = new List<string>();
                getListOf_FilesIn_Directory(referenceDir + FORM_MOBILE_FOLDER, ".sm", refsmForms);

                checkAndMergeSMFiles(smForms, refsmForms, FORM_MOBILE_FOLDER);

                List<string> smTempSegments = new List<string>();
                getListOf_FilesIn_Directory(sourceDir + TEMPLATE_SEGMENT_FOLDER, ".sm", smTempSegments);

                List<string> refsmTempSegments = new List<string>();
                getListOf_FilesIn_Directory(referenceDir + TEMPLATE_SEGMENT_FOLDER, ".sm", refsmTempSegments);

                checkAndMergeSMFiles(smTempSegments, refsmTempSegments, TEMPLATE_SEGMENT_FOLDER);

                List<string> smTempHeaders = new List<string>();
                getListOf_FilesIn_Directory(sourceDir + TEMPLATE_HEADERS_FOLDER, ".sm", smTempHeaders);

                List<string> refsmTempHeaders = new List<string>();
                getListOf_FilesIn_Directory(referenceDir + TEMPLATE_HEADERS_FOLDER, ".sm", refsmTempHeaders);

                checkAndMergeSMFiles(smTempHeaders, refsmTempHeaders, TEMPLATE_HEADERS_FOLDER);

                List<string> smTempFooters = new List<string>();
                getListOf_FilesIn_Directory(sourceDir + TEMPLATE_FOOTERS_FOLDER, ".sm", smTempFooters);

                List<string> refsmTempFooters = new List<string>();
                getListOf_FilesIn_Directory(referenceDir + TEMPLATE_FOOTERS_FOLDER, ".sm", refsmTempFooters);

                checkAndMergeSMFiles(smTempFooters, refsmTempFooters, TEMPLATE_FOOTERS_FOLDER);

                List<string> smTempGridCalendars = new List<string>();
                getListOf_FilesIn_Directory(sourceDir + TEMPLATE_GRID_CALENDARS_FOLDER, ".sm", smTempGridCalendars);

                List<string> refsmTempGridCalendars = new List<string>();
                getListOf_FilesIn_Directory(referenceDir + TEMPLATE_GRID_CALENDARS_FOLDER, ".sm", refsmTempGridCalendars);

                checkAndMergeSMFiles(smTempGridCalendars, refsmTempGridCalendars, TEMPLATE_GRID_CALENDARS_FOLDER);

                // Modules are merged last and are paired as files rather than as .sm folders.
                readModuleFiles(sourceDir + MODULES_FOLDER , referenceDir + MODULES_FOLDER);

            }
            catch (Exception e)
            {
                // An exception from any step above stops the remaining merges. Files already
                // written keep their changes, and the window stays open behind the message.
                shouldClose = false;
                MessageBox.Show("SMMerger is failing due to " + e.Message);
                System.Diagnostics.Debug.WriteLine(" Exception == **********************" + e.Message);
            }

            // Shuts the application down only after a run that finished without an exception.
            if (shouldClose)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Lists directories, not files: the names of directories directly under folderDir that
        /// match "*" plus extension are appended to filesList. A missing folder appends nothing.
        /// The returned list holds the same folders as DirectoryInfo objects.
        /// </summary>
        public static List<DirectoryInfo> getListOf_FilesIn_Directory(string folderDir, string extension, List<string> filesList)
        {
            DirectoryInfo dirinfo = new System.IO.DirectoryInfo(folderDir);
            List<DirectoryInfo> files = new List<DirectoryInfo>();
            if (dirinfo.Exists)
            {
                files.AddRange(dirinfo.GetDirectories("*" + extension));
            }

            foreach (DirectoryInfo smDirectory in files)
            {
                filesList.Add(smDirectory.Name);
            }

            return files;
        }

        /// <summary>
        /// For each reference name also in the source list, merges the JSON files of that .sm
        /// folder pair; names found in only one tree are skipped. Paths come from the static roots,
        /// so StartMerger must set them first. Example: "Home.sm" under FORM_MOBILE_FOLDER gives
        /// sourceDir + "//forms//mobile//Home.sm".
        /// </summary>
        public static void checkAndMergeSMFiles(List<string> smSourceDirList, List<string> smReferanceDirList, string iInternalPath)
        {
            foreach (string smDirFiles in smReferanceDirList)
            {
                if (smSourceDirList.Contains(smDirFiles))
                {
                    int index = smSourceDirList.IndexOf(smDirFiles);
                    readJSONFiles(sourceDir + iInternalPath + smSourceDirList[index], referenceDir + iInternalPath + smDirFiles);
                }
            }
        }

        /// <summary>
        /// Collects every .json file under each folder, recursively, as a path relative to that
        /// folder, so that files at the same relative place pair up. Both folders exist here
        /// because their names were found by listing.
        /// </summary>
        public static void readJSONFiles(string smSourceFolder, string smReferenceFolder)
        {
            System.IO.DirectoryInfo sourceDirectory = new System.IO.DirectoryInfo(smSourceFolder);
            System.IO.FileInfo[] sourceFiles = sourceDirectory.GetFiles("*.json", System.IO.SearchOption.AllDirectories);

            System.IO.DirectoryInfo refDirectory = new System.IO.DirectoryInfo(smReferenceFolder);
            System.IO.FileInfo[] refFiles = refDirectory.GetFiles("*.json", System.IO.SearchOption.AllDirectories);

            List<string> smSourceJsonList = new List<string>();
            foreach (System.IO.FileInfo file in sourceFiles)
            {
                string path = file.FullName.Replace(sourceDirectory.FullName + "\\", "");
                smSourceJsonList.Add(path);
            }
             
            List<string> smReferanceJsonList = new List<string>();
            foreach (System.IO.FileInfo file in refFiles)
            {
                    string path = file.FullName.Replace(refDirectory .FullName + "\\", "");
                    smReferanceJsonList.Add(path);
            }

            mergeJSONFiles(smSourceJsonList, smReferanceJsonList, smSourceFolder, smReferenceFolder);
        }

        /// <summary>
        /// Walks the reference list, so only files present in both trees are merged and written
        /// back to the source path. Source-only files are left alone, and reference-only files are
        /// only logged.
        /// </summary>
        public static void mergeJSONFiles(List<string> smSourceJsonList, List<string> smReferanceJsonList , string smSourceFolder , string  smReferenceFolder)
        {
            foreach (string smJsonFile in smReferanceJsonList)
            {
                if (smSourceJsonList.Contains(smJsonFile))
                {
                    int index = smSourceJsonList.IndexOf(smJsonFile);
                    string updatedJson = mergeJSONStrings(smSourceFolder + "//" + smSourceJsonList[index], smReferenceFolder + "//" + smJsonFile);
                    // A null result means mergeJSONStrings declined a Form, so the source file
                    // keeps its content.
                    if (string.IsNullOrEmpty(updatedJson) == false)
                    {
                        System.IO.File.WriteAllText(smSourceFolder + "//" + smSourceJsonList[index], updatedJson);
                        Debug.WriteLine ("updated file content " + smJsonFile.ToString());
                    }
                    else
                    {
                        Debug.WriteLine("flex form found " + smJsonFile.ToString());
                        
                    }
                }
                else
                {
                    Debug.WriteLine("deprecated widget found " + smJsonFile.ToString());
                }
            }
        }
        /// <summary>
        /// Returns the source JSON with selected keys taken from the reference. It returns null for
        /// a Form whose reference layouttype is missing, is not a plain value, or is none of "2",
        /// "4" or a string containing "flex". Neither file is changed here; the caller writes the
        /// result.
        /// </summary>
        public static string mergeJSONStrings (string jsonSourceFile, string jsonReferanceFile)
        {
            JObject srcjsonObject = LoadJson(jsonSourceFile);
            JObject dstjsonObject = LoadJson(jsonReferanceFile);

            // Read from the reference; both the Form check and the copy into the source use it.
            JToken iCurrentLayout = dstjsonObject["layouttype"];

            // Read from the source. Only the value "Form" triggers the layout check; any other or
            // missing wType goes straight to the merge.
            JToken wType = srcjsonObject["wType"];

            if (wType != null && wType is JValue)
            {
                string arg = (wType as JValue).Value.ToString();
                if (arg == "Form")
                {
                    if (iCurrentLayout == null || !(iCurrentLayout is JValue))
                    {
                        return null;
                    }
                    string argCurrentLayout = (iCurrentLayout as JValue).Value.ToString();
                    // Example: "flexLayout" passes through Contains("flex"), while "1" makes the
                    // method return null.
                    if (argCurrentLayout != "2" && argCurrentLayout != "4" && !(argCurrentLayout.Contains("flex")))
                    {
                        return null;
                    }
                }
                
            }
           
            // A missing reference layouttype leaves the source's own value in place.
            if (iCurrentLayout != null)
                srcjsonObject["layouttype"] = iCurrentLayout;

            //apply tab pane id...

            JToken tabpaneId = srcjsonObject["tabpaneId"];
            JToken tabpaneIdnew = dstjsonObject["tabpaneId"];

            // The reference tab pane ID fills in only when the source has none; an existing source
            // value is kept.
            if (tabpaneIdnew  is JValue && tabpaneId == null)
                srcjsonObject["tabpaneId"] =  tabpaneIdnew;

            // Each position and size key, and then the skin, ends up equal to the reference value
            // or absent.
            foreach (String param in posAndDimensions)
                ResetValues(srcjsonObject, dstjsonObject, param);

            ResetValues(srcjsonObject, dstjsonObject, "_skin_");

            // Min and max sizes are dropped whatever the reference holds.
            srcjsonObject.Remove("_minheight_");
            srcjsonObject.Remove("_maxheight_");
            srcjsonObject.Remove("_minwidth_");
            srcjsonObject.Remove("_maxwidth_");

            // Padding and margin are handled at the top level first and then inside each listed
            // platform object.
            RemovePaddingAndMargin(srcjsonObject, dstjsonObject);
            String[] platforms = { "android","iphone", "spa", "spaan", "spabb", "spaip", "winphone8", "spawinphone8" };
            foreach (String platform in platforms)
                RemovePaddingAndMarginForPlatformType(srcjsonObject, dstjsonObject, platform);
            return srcjsonObject.ToString();

        }

        /// <summary>
        /// Acts only when both the source and the reference hold an object under this platform key.
        /// Otherwise the platform section is left untouched, margins included.
        /// </summary>
        private static void RemovePaddingAndMarginForPlatformType (JObject srcjsonObject, JObject dstjsonObject, String platform)
        {
            JToken iOldPlatformType = srcjsonObject[platform];
            if (iOldPlatformType is JObject)
            {
                var srcPlatformJsonObject = iOldPlatformType as JObject;
                JToken iNewPlatformType = dstjsonObject[platform];
                if (iNewPlatformType  is JObject)
                RemovePaddingAndMargin(srcPlatformJsonObject, iNewPlatformType as JObject);
            }
        }

        /// <summary>
        /// Removes margin keys in all four spellings regardless of the reference. Padding keys are
        /// set to the reference value, or removed when the reference lacks them.
        /// </summary>
        private static void RemovePaddingAndMargin (JObject srcjsonObject, JObject dstjsonObject)
        {
            srcjsonObject.Remove("_margin_");
            srcjsonObject.Remove("margin");
            srcjsonObject.Remove("marginInPixel");
            srcjsonObject.Remove("margininpixel");
            ResetPadding(srcjsonObject, dstjsonObject, "_padding_");
            ResetPadding(srcjsonObject, dstjsonObject, "padding");
        }

        private static void ResetValues(JObject srcjsonObject, JObject dstjsonObject , String param)
        {
            // The JObject indexer returns null for a missing key, which falls to the removal
            // branch.
            Object paramValue = dstjsonObject[param];

            // A reference object or plain value replaces the source's, and a JSON null counts as a
            // plain value. A missing key or an array removes the key from the source.
            if (paramValue is JObject)
            {
                srcjsonObject[param] = paramValue as JObject;
            }
            else if (paramValue is JValue)
            {
                srcjsonObject[param] = paramValue as JValue;
            }
            else
            {
                srcjsonObject.Remove(param);
            }
        }

        /// <summary>
        /// Unlike ResetValues, copies any token, arrays included; only a missing key removes it.
        /// </summary>
        private static void ResetPadding(JObject srcjsonObject, JObject dstjsonObject, String param)
               {
            Object paramValue = dstjsonObject[param];

            if (paramValue is JToken)
            {
                srcjsonObject[param] = paramValue as JToken;
            }
            else
            {
                srcjsonObject.Remove(param);
            }
        }

        private static void UpdateParam(XmlNode srcjsonObject, XmlNode dstjsonObject, string param)
        {
            var nParam = dstjsonObject.SelectSingleNode(param);
            if (nParam != null)
            {
                XmlNode cParam = srcjsonObject.SelectSingleNode(param);
                if (cParam != null)
                    srcjsonObject.ReplaceChild(nParam, cParam);
                else
                    srcjsonObject.AppendChild(nParam);
            }
        }

        private static JObject LoadJson(String path)
        {
            // Reads and parses the whole file. Invalid JSON or a non-object root throws, which
            // reaches StartMerger's handler and ends the run.
            return JObject.Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// Pairs the top-level files of both module folders by file name, of any extension, without
        /// recursion. If either folder is missing, nothing is merged.
        /// </summary>
        public static void readModuleFiles(string smSourceFolder, string smReferenceFolder)
        {
            System.IO.DirectoryInfo sourceDirectory = new System.IO.DirectoryInfo(smSourceFolder);
            if (!sourceDirectory.Exists)
            {
                return;
            }

            System.IO.FileInfo[] sourceFiles = sourceDirectory.GetFiles();

            System.IO.DirectoryInfo refDirectory = new System.IO.DirectoryInfo(smReferenceFolder);
            if (!refDirectory.Exists)
            {
                return;
            }
            System.IO.FileInfo[] refFiles = refDirectory.GetFiles();

            List<string> smSourceJsonList = new List<string>();
            foreach (System.IO.FileInfo file in sourceFiles)
            {
                smSourceJsonList.Add(file.Name);
            }

            List<string> smReferanceJsonList = new List<string>();
            foreach (System.IO.FileInfo file in refFiles  )
            {
                smReferanceJsonList.Add(file.Name);
            }

            mergeModuleFiles(smSourceJsonList, smReferanceJsonList, smSourceFolder, smReferenceFolder);
        }

        /// <summary>
        /// For each file name in both lists, rewrites the source file so that every constructor
        /// statement whose widget ID also appears in the reference file becomes the reference
        /// statement. Each file has its own try/catch, so one failure shows a message and the loop
        /// moves on to the next file.
        /// </summary>
        public static void mergeModuleFiles(List<string> smSourceJsonList, List<string> smReferanceJsonList, string smSourceFolder, string smReferenceFolder)
        {
            foreach (string smJsonFile in smReferanceJsonList)
            {
                if (smSourceJsonList.Contains(smJsonFile))
                {
                    try
                    {
                        string sourceFileContent = getJSFileContent(smSourceFolder + "//" + smJsonFile);
                        string referenceFileContent = getJSFileContent(smReferenceFolder + "//" + smJsonFile);

                        // Replacements build on this copy, while widget positions are read from
                        // the untouched sourceFileContent. Earlier replacements therefore don't
                        // shift the stored indexes.
                        string mergedFileContent = sourceFileContent;

                        var kNewJSWidgetsList = GetAllFilteredAPIsList(sourceFileContent);
                        if (kNewJSWidgetsList.Count > 0)
                        {
                            var kOldJSWigetsList = GetAllFilteredAPIsList(referenceFileContent);

                            if (kOldJSWigetsList.Count > 0)
                            {
                                // IDs are listed in the same order as their widgets, so IndexOf on
                                // an ID gives the matching widget's index. With duplicate IDs, the
                                // first one wins.
                                var oldWidgetIDs = kOldJSWigetsList.Select(d => d.ID).ToList();
                                var newWidgetIDs = kNewJSWidgetsList.Select(d => d.ID).ToList();
                                foreach (string currID in oldWidgetIDs)
                                {
                                    
                                    if (newWidgetIDs.Contains(currID))
                                    {
                                        int index = oldWidgetIDs.IndexOf(currID);
                                        JSWidget oldWidget = kOldJSWigetsList[index];
                                        // Despite its name, this holds the reference statement;
                                        // the next statement read holds the source text that it
                                        // replaces.
                                        String newWidgetJSCode = getWidgetData(referenceFileContent, oldWidget);
                                        index = newWidgetIDs.IndexOf(currID);
                                        JSWidget newWidget = kNewJSWidgetsList[index];
                                        String oldWidgetJSCode = getWidgetData(sourceFileContent, newWidget); 
                                        // Replace swaps every occurrence of the source text in the
                                        // merged content, not only the one at the widget's index.
                                        if (oldWidgetJSCode != newWidgetJSCode)
                                            mergedFileContent = mergedFileContent.Replace(oldWidgetJSCode, newWidgetJSCode);
                                      }
                                }
                            }
                        }

                        // The file is written only when at least one statement changed.
                        if (sourceFileContent != mergedFileContent)
                        {
                            int index = smSourceJsonList.IndexOf(smJsonFile);
                            System.IO.File.WriteAllText(smSourceFolder + "//" + smSourceJsonList[index], mergedFileContent);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("SMMerger is failing to merge " + smJsonFile + " due to " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text from the widget's "new" up to and including the first ';' after it.
        /// Example: "new a.B({..},{..},{..}); x();" gives "new a.B({..},{..},{..});". With no ';'
        /// after it, IndexOf returns -1 and the result is empty.
        /// </summary>
        private static string getWidgetData(string fileContent, JSWidget widget)
        {
            var dataString = fileContent.Substring(widget.IndexInFile);
            return dataString.Substring(0, dataString.IndexOf(";") + 1);
        }


        /// <summary>
        /// Finds every "new" followed by a dotted type under the namespace in the pattern and an
        /// opening parenthesis. It builds one widget per match with its type, the index of "new",
        /// the constructor text and the ID that Initialize extracts. The list keeps file order.
        /// </summary>
        private static List<JSWidget> GetAllFilteredAPIsList(string fileContent)
        {
            List<JSWidget> validJavascriptAPIs = new List<JSWidget>();
            string funcPattern = @"new[ ]+(kony.ui.[a-zA-Z0-9_]+)[ ]*\(";
            var funcRegex = new Regex(funcPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection funcMatches = funcRegex.Matches(fileContent);
            foreach (Match m in funcMatches)
            {
                if (m.Success)
                {
                    if (m.Groups.Count == 2)
                    {
                        JSWidget widgetObj = new JSWidget();
                        widgetObj.Type = m.Groups[1].Captures[0].Value;
                        // This is the index of the whole match, where "new" begins, and
                        // getWidgetData starts there.
                        widgetObj.IndexInFile = m.Groups[0].Captures[0].Index;
                        // Must be set before Initialize, which reads the ID from this text.
                        widgetObj.CtorDeclaration = GetConstructorString(m.Groups[1].Captures[0], fileContent);
                        widgetObj.Initialize();
                        if (!validJavascriptAPIs.Contains(widgetObj))
                        {
                            validJavascriptAPIs.Add(widgetObj);
                        }
                    }
                }
            }
            return validJavascriptAPIs;
        }

        /// <summary>
        /// Extends the captured type name to the ')' that closes the constructor call by counting
        /// parentheses. The pattern puts only spaces before the first '(', so the count reaches 1
        /// before any ')' can end the loop. Example: "a.B ({x:(1)},{},{})" counts 1, 2, 1 and stops
        /// at the last ')' with 0. Without a closing ')', the text runs to the end of the file.
        /// </summary>
        private static string GetConstructorString(System.Text.RegularExpressions.Capture c, String fileContent)
        {
            StringBuilder fullCtorString = new StringBuilder();
            fullCtorString.Append(c.Value);
            int pCounter = 0;
            for (int index = c.Index + c.Length; index < fileContent.Length; index++)
            {
                fullCtorString.Append(fileContent[index]);
                if (fileContent[index] == '(')
                {
                    pCounter++;
                }
                else if (fileContent[index] == ')')
                {
                    pCounter--;
                }
                if (pCounter == 0 && fileContent[index] == ')')
                {
                    break;
                }
            }
            // After a break the text ends with ')', so a ';' is appended in that case.
            if (!fullCtorString.ToString().EndsWith(";"))
            {
                fullCtorString.Append(";");
            }
            return fullCtorString.ToString();
        }

        /// <summary>
        /// Reads the whole file as text with StreamReader's default encoding detection; the reader
        /// is disposed even if reading throws.
        /// </summary>
        public static string getJSFileContent(string jsonReferanceFile)
        {
            string content = "";
            using (TextReader reader = new StreamReader(jsonReferanceFile))
            {
                //Read file content 
                content = reader.ReadToEnd();
            }
            return content;
        }

            }
}

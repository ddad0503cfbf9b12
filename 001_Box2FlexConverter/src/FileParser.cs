/*
 * Finds input sources under a root folder chosen by AppSettings, parses each one into a
 * WidgetsFile stored by full path, and then links the shared risky references to the widgets they
 * name. Parse drives everything: it gathers .js files, then either .kl files for Mobile projects
 * or .sm folders for other project types. It works from an Eclipse project layout with channel
 * folders or from a single loose folder. The collectors GetAllFiles, GetAllFolders and
 * findFilesorDirs append to the allFiles and allDirs lists and read the searchPattern field, so
 * Parse must set that field before it calls them. After each parsing pass, MatchRiskyRefWidgets
 * scans File2Widgets to resolve references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Box2FlexConverter
{
    public class FileParser
    {
        /// <summary>
        /// Parsed results keyed by each parser's fileFullPath. Entries are added with
        /// Dictionary.Add, so two sources that report the same path would throw.
        /// </summary>
        public Dictionary<String, WidgetsFile> File2Widgets
        {
            get { return file2Widgets; }
        }

        /// <summary>
        /// Read once in the constructor. It controls whether every collector recurses into
        /// subfolders.
        /// </summary>
        protected Boolean _isIncludeSubDirs = false;
        protected List<FileInfo> allFiles = new List<FileInfo>();
        protected Dictionary<String, WidgetsFile> file2Widgets = new Dictionary<string, WidgetsFile>();
        /// <summary>
        /// Shared with the collectors. Parse overwrites it with "*.js" and then with "*.kl" or
        /// "*.sm" before each collection step.
        /// </summary>
        protected String searchPattern = "*.kl";
        /// <summary>
        /// Folders matching the .sm pattern, collected for non-Mobile projects and each loaded
        /// later through SMDirParser.
        /// </summary>
        protected List<DirectoryInfo> allDirs = new List<DirectoryInfo>();
        protected List<FileInfo> allJsonFiles = new List<FileInfo>();

        public FileParser()
        {
            _isIncludeSubDirs = AppSettings.Settings.looseFilesInputFolderIncludeSubDirs;
        }
        public virtual bool Parse()
        {
            // Only a failed KL load clears this. SM folder failures and a missing root folder
            // still return true.
            Boolean _returnValue = true;
            DirectoryInfo dirInfo = null;
            if (AppSettings.Settings.isInputEclipseProject)
            {
                dirInfo = new DirectoryInfo(AppSettings.Settings.sourceEclipseProjectPath);
            }
            else
            {
                dirInfo = new DirectoryInfo(AppSettings.Settings.looseFilesInputFolder);
            }

            if (dirInfo.Exists)
            {
                // Only the file list is cleared here; allDirs and file2Widgets keep whatever
                // earlier calls added.
                allFiles.Clear();
                if (AppSettings.Settings.ParseFileType == ParseFileType.Both)
                {
                    if (AppSettings.Settings.isInputEclipseProject)
                    {
                        // For Mobile projects the .js files are searched in modules/js. Other
                        // project types search modules itself, because the empty string only
                        // leaves a trailing separator.
                        DirectoryInfo modulesDirInfo = new DirectoryInfo(dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + "modules" + System.IO.Path.DirectorySeparatorChar + (AppSettings.Settings.ProjectType != ProjectType.Mobile ? "" : "js"));

                        //This is call to get the .js files in the eclipse projects
                        searchPattern = "*.js";
                        GetAllFiles(modulesDirInfo, searchPattern);
                    }
                    else
                    {
                        this.searchPattern = "*.js";
                        GetAllFiles(dirInfo, this.searchPattern);
                    }
                }

                // Mobile projects use .kl files. Other types use folders named *.sm, which
                // findFilesorDirs collects as directories rather than files.
                if (AppSettings.Settings.ParseFileType == ParseFileType.KL || AppSettings.Settings.ParseFileType == ParseFileType.Both)
                {
                    if (AppSettings.Settings.ProjectType == ProjectType.Mobile)
                    {
                        searchPattern = "*.kl";
                    }
                    else
                    {
                        searchPattern = "*.sm";
                    }
                    if (AppSettings.Settings.isInputEclipseProject)
                    {

                        string channelDirPattern = "mobile*";

                        // Any channel other than Mobile, Desktop or Tablet ends Parse with false
                        // before anything is parsed.
                        if (AppSettings.Settings.ChannelType == ChannelType.Mobile)
                        {
                            channelDirPattern = "mobile*";
                        }
                        else if (AppSettings.Settings.ChannelType == ChannelType.Desktop)
                        {
                            channelDirPattern = "desktop*";
                        }
                        else if (AppSettings.Settings.ChannelType == ChannelType.Tablet)
                        {
                            channelDirPattern = "tablet*";
                        }
                        else { return false; }

                        // Every folder whose name starts with the channel pattern is visited, at
                        // any depth below the project root.
                        var channelDirectories = Directory.GetDirectories(dirInfo.FullName, channelDirPattern, SearchOption.AllDirectories);
                        foreach (string channelDirectory in channelDirectories)
                        {

                            string channelDirName = channelDirectory;
                            // A channel folder directly under "templates" is not searched itself.
                            // Each of the four listed subfolders is searched instead; their names
                            // already start with a separator.
                            if (channelDirName.EndsWith("templates" + System.IO.Path.DirectorySeparatorChar + AppSettings.Settings.ChannelType.ToString().ToLower()))
                            {
                                String[] templateSubFolders = { @"\segments", @"\headers", @"\footers", @"\gridcalendars" };
                                foreach (String subFolder in templateSubFolders)
                                {
                                    // Reset on each pass so the suffixes don't pile up, giving
                                    // "...\mobile\headers" rather than
                                    // "...\mobile\segments\headers".
                                    channelDirName = channelDirectory;
                                    channelDirName = channelDirName + subFolder;
                                    findFilesorDirs(channelDirName);
                                }
                            }
                            else
                                findFilesorDirs(channelDirName);
                        }

                        #region Remove Base Form files that neccessary not needed

                        // When a platform-specific copy exists, such as
                        // "forms\mobile\<platform>\a.kl", the file with the same name in
                        // "forms\mobile" is dropped so that only the platform copy is parsed.
                        // Contains matches the platform name anywhere in the path, and Replace
                        // strips every "\<platform>". If there is no common copy, Find returns
                        // null and Remove does nothing.
                        var supportedForms = allFiles.FindAll(x => x.DirectoryName.Contains(AppSettings.Settings.PlatformSettings.Name));
                        foreach (var forkedForm in supportedForms)
                        {
                            string commonFormDirName = forkedForm.DirectoryName.Replace(Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name, "");
                            var commonBaseFormFile = allFiles.Find(x => x.DirectoryName == commonFormDirName && x.Name == forkedForm.Name);
                            allFiles.Remove(commonBaseFormFile);
                        }

                        // The same override rule applied to .sm folders, comparing the folders'
                        // parents instead of the files' directories.
                        var supportedSMForms = allDirs.FindAll(x => x.Parent.FullName.Contains(AppSettings.Settings.PlatformSettings.Name));
                        foreach (var smforkedForm in supportedSMForms)
                        {
                            string commonFormDirName = smforkedForm.Parent.FullName.Replace(Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name, "");
                            var commonBaseFormFile = allDirs.Find(x => x.Parent.FullName == commonFormDirName && x.Name == smforkedForm.Name);
                            allDirs.Remove(commonBaseFormFile);
                        }

                        #endregion
                    }
                    else
                    {
                        GetAllFiles(dirInfo, searchPattern);
                    }
                }

                if (allFiles.Count > 0)
                {
                    foreach (FileInfo fInfo in allFiles)
                    {
                        // The extension check is case-insensitive. Every other collected file goes
                        // to the JSFile branch.
                        if (fInfo.Extension.ToLower() == ".kl")
                        {
                            KLFile klFile = new KLFile(fInfo);
                            // A failed KL load still adds the file to the results but makes Parse
                            // return false.
                            if (!klFile.LoadKLFile())
                            {
                                _returnValue = false;
                            }
                            file2Widgets.Add(klFile.fileFullPath, klFile);
                        }
                        else
                        {
                            JSFile jsFile = new JSFile(fInfo);
                            jsFile.Parse();
                            file2Widgets.Add(jsFile.fileFullPath, jsFile);
                        }
                    }

                    // Resolves references from KL and JS parsing now. It runs again after the SM
                    // folders are loaded, so matches from those files can be filled in too.
                    MatchRiskyRefWidgets();
                }

                if (allDirs.Count > 0)
                {
                    foreach (DirectoryInfo dInfo in allDirs)
                    {
                        // Shared by both blocks below. If the folder's own load fails, its
                        // platform subfolder is not added either, even when that subfolder loads.
                        Boolean returnValue = true;
                        if (dInfo.Exists)
                        {
                            SMDirParser smDir = new SMDirParser(dInfo, dInfo.Name.Replace(".sm", ".json"));
                            if (!smDir.LoadSMDir())
                            {
                                returnValue = false;
                            }
                            if (returnValue)
                                file2Widgets.Add(smDir.fileFullPath, smDir);
                            else
                            { }
                        }
                        // A platform-named subfolder inside an .sm folder is loaded as a separate
                        // entry with the same .json name.
                        DirectoryInfo platformDirInfo = new DirectoryInfo(dInfo.FullName + System.IO.Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                        if (platformDirInfo.Exists)
                        {
                            SMDirParser smDir = new SMDirParser(platformDirInfo, dInfo.Name.Replace(".sm", ".json"));
                            if (!smDir.LoadSMDir())
                            {
                                returnValue = false;
                            }
                            if (returnValue)
                                file2Widgets.Add(smDir.fileFullPath, smDir);
                        }
                    }

                    //All sm and their dependent class file parsing done, now check all risky widgets
                    //And if any match found then link them to the matching widgets
                    MatchRiskyRefWidgets();
                }
            }
            return _returnValue;
        }

        private void findFilesorDirs(string dirName)
        {
            // Non-Mobile projects collect .sm directories and Mobile projects collect .kl files.
            // Both use the current value of the searchPattern field.
            if (AppSettings.Settings.ProjectType != ProjectType.Mobile)
            {
                System.Diagnostics.Debug.WriteLine(" ***********    " + dirName + "  ************  ");
                DirectoryInfo subdirInfo = new DirectoryInfo(dirName);
                this.GetAllFolders(subdirInfo);
                var platformDir = new DirectoryInfo(subdirInfo.FullName + Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                // With recursion on, the collector already reaches the platform subfolder.
                // Searching it again here would list its entries twice.
                if (platformDir.Exists && !_isIncludeSubDirs)
                    this.GetAllFolders(platformDir);
            }
            else
            {
                DirectoryInfo subdirInfo = new DirectoryInfo(dirName);
                this.GetAllFiles(subdirInfo, searchPattern);
                var platformDir = new DirectoryInfo(subdirInfo.FullName + Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                if (platformDir.Exists && !_isIncludeSubDirs)
                    this.GetAllFiles(platformDir, searchPattern);
            }
        }

        /// <summary>
        /// Appends the directories that match searchPattern. With recursion on, it descends into
        /// every subfolder, including matched ones. Folders that don't exist are skipped silently.
        /// </summary>
        private void GetAllFolders(DirectoryInfo dirChannelTypeInfo)
        {
            if (dirChannelTypeInfo.Exists)
            {
                allDirs.AddRange(dirChannelTypeInfo.GetDirectories(searchPattern));
                if (_isIncludeSubDirs)
                {
                    foreach (DirectoryInfo subDirInfo in dirChannelTypeInfo.GetDirectories())
                    {
                        GetAllFolders(subDirInfo);
                    }
                }
            }
        }

        /// <summary>
        /// For each shared risky reference, the first file in dictionary order that holds both its
        /// root widget among RootWidgetCtors and its widget among AllWidgetCtors supplies
        /// risky.widget. Both IDs must be found in the same file. References with no match keep
        /// their current widget, and a later call can overwrite an earlier match.
        /// </summary>
        public void MatchRiskyRefWidgets()
        {
            //Link risky references to their widgets.
            if (AppSharedData.AllRiskyReferences.Count > 0)
            {
                foreach (RiskyReference risky in AppSharedData.AllRiskyReferences)
                {
                    foreach (WidgetsFile file in File2Widgets.Values)
                    {
                        CodeWidget rootWidget = new List<CodeWidget>(file.RootWidgetCtors.Values).Find(x => x.ID == risky.RootWidgetID);
                        CodeWidget widget = file.AllWidgetCtors.Find(x => x.ID == risky.WidgetID);

                        if (widget != null && rootWidget != null)
                        {
                            risky.widget = widget;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridable file collector. The parameter shadows the field of the same name, so callers
        /// must pass the pattern they want; if they omit it, "*.kl" is used.
        /// </summary>
        public virtual void GetAllFiles(DirectoryInfo dirInfo, String searchPattern = "*.kl")
        {
            if (dirInfo.Exists)
            {
                allFiles.AddRange(dirInfo.GetFiles(searchPattern));
                if (_isIncludeSubDirs)
                {
                    foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
                    {
                        GetAllFiles(subDirInfo, searchPattern);
                    }
                }
            }
        }
        
    }
}

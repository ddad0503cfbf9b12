using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Box2FlexConverter
{
    public class FileParser
    {
        public Dictionary<String, WidgetsFile> File2Widgets
        {
            get { return file2Widgets; }
        }

        protected Boolean _isIncludeSubDirs = false;
        protected List<FileInfo> allFiles = new List<FileInfo>();
        protected Dictionary<String, WidgetsFile> file2Widgets = new Dictionary<string, WidgetsFile>();
        protected String searchPattern = "*.kl";
        protected List<DirectoryInfo> allDirs = new List<DirectoryInfo>();
        protected List<FileInfo> allJsonFiles = new List<FileInfo>();

        public FileParser()
        {
            _isIncludeSubDirs = AppSettings.Settings.looseFilesInputFolderIncludeSubDirs;
        }
        public virtual bool Parse()
        {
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
                allFiles.Clear();
                if (AppSettings.Settings.ParseFileType == ParseFileType.Both)
                {
                    if (AppSettings.Settings.isInputEclipseProject)
                    {
                        DirectoryInfo mdule_kl_dirInfo = new DirectoryInfo(dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + "modules" + System.IO.Path.DirectorySeparatorChar + (AppSettings.Settings.ProjectType != ProjectType.Mobile ? "" : "js"));

                        //This is call to get the .js files in the eclipse projects
                        searchPattern = "*.js";
                        GetAllFiles(mdule_kl_dirInfo, searchPattern);
                    }
                    else
                    {
                        this.searchPattern = "*.js";
                        GetAllFiles(dirInfo, this.searchPattern);
                    }
                }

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

                        string projectName = "mobile*";

                        if (AppSettings.Settings.ChannelType == ChannelType.Mobile)
                        {
                            projectName = "mobile*";
                        }
                        else if (AppSettings.Settings.ChannelType == ChannelType.Desktop)
                        {
                            projectName = "desktop*";
                        }
                        else if (AppSettings.Settings.ChannelType == ChannelType.Tablet)
                        {
                            projectName = "tablet*";
                        }
                        else { return false; }

                        var mateintenanceDirectories = Directory.GetDirectories(dirInfo.FullName, projectName, SearchOption.AllDirectories);
                        foreach (string mateintenanceDirectory in mateintenanceDirectories)
                        {

                            string mTempDirName = mateintenanceDirectory;
                            if (mTempDirName.EndsWith("templates" + System.IO.Path.DirectorySeparatorChar + AppSettings.Settings.ChannelType.ToString().ToLower()))
                            {
                                String[] mateintenanceDirectorySubType = { @"\segments", @"\headers", @"\footers", @"\gridcalendars" };
                                foreach (String mSubTyeM in mateintenanceDirectorySubType)
                                {
                                    mTempDirName = mateintenanceDirectory;
                                    mTempDirName = mTempDirName + mSubTyeM;
                                    findFilesorDirs(mTempDirName);
                                }
                            }
                            else
                                findFilesorDirs(mTempDirName);
                        }

                        #region Remove Base Form files that neccessary not needed

                        var supportedForms = allFiles.FindAll(x => x.DirectoryName.Contains(AppSettings.Settings.PlatformSettings.Name));
                        foreach (var forkedForm in supportedForms)
                        {
                            string commonFormDirName = forkedForm.DirectoryName.Replace(Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name, "");
                            var commonBaseFormFile = allFiles.Find(x => x.DirectoryName == commonFormDirName && x.Name == forkedForm.Name);
                            allFiles.Remove(commonBaseFormFile);
                        }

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
                        if (fInfo.Extension.ToLower() == ".kl")
                        {
                            KLFile klFile = new KLFile(fInfo);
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

                    MatchRiskyRefWidgets();
                }

                if (allDirs.Count > 0)
                {
                    foreach (DirectoryInfo dInfo in allDirs)
                    {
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
                        DirectoryInfo dInfoPlateformAppended = new DirectoryInfo(dInfo.FullName + System.IO.Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                        if (dInfoPlateformAppended.Exists)
                        {
                            SMDirParser smDir = new SMDirParser(dInfoPlateformAppended, dInfo.Name.Replace(".sm", ".json"));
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
            if (AppSettings.Settings.ProjectType != ProjectType.Mobile)
            {
                System.Diagnostics.Debug.WriteLine(" ***********    " + dirName + "  ************  ");
                DirectoryInfo subdirInfo = new DirectoryInfo(dirName);
                this.GetAllFolders(subdirInfo);
                var plateFormTempDir = new DirectoryInfo(subdirInfo.FullName + Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                if (plateFormTempDir.Exists && !_isIncludeSubDirs)
                    this.GetAllFolders(plateFormTempDir);
            }
            else
            {
                DirectoryInfo subdirInfo = new DirectoryInfo(dirName);
                this.GetAllFiles(subdirInfo, searchPattern);
                var plateFormTempDir = new DirectoryInfo(subdirInfo.FullName + Path.DirectorySeparatorChar + AppSettings.Settings.PlatformSettings.Name);
                if (plateFormTempDir.Exists && !_isIncludeSubDirs)
                    this.GetAllFiles(plateFormTempDir, searchPattern);
            }
        }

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

        public void MatchRiskyRefWidgets()
        {
            //Link risky references to their widgets.
            if (AppSharedData.AllRiskyReferences.Count > 0)
            {
                foreach (RiskyReference risky in AppSharedData.AllRiskyReferences)
                {
                    foreach (WidgetsFile file in File2Widgets.Values)
                    {
                        CodeWidget rWidget = new List<CodeWidget>(file.RootWidgetCtors.Values).Find(x => x.ID == risky.RootWidgetID);
                        CodeWidget widget = file.AllWidgetCtors.Find(x => x.ID == risky.WidgetID);

                        if (widget != null && rWidget != null)
                        {
                            risky.widget = widget;
                            break;
                        }
                    }
                }
            }
        }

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

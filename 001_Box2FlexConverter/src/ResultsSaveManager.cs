/*
 * Saves the results of a box-to-flex conversion to disk. First it applies each selected file's
 * pending widget changes. It then rebuilds the ConvertedFiles folder under jsTargetFolder from
 * copies of the original JS, KL and SM sources, and adds a renamed folder for each cloned template
 * with new ids and KUIDs. When the project settings are complete, it copies the source Eclipse
 * project, merges the generated files into that copy, renames it and retypes the box widgets in
 * its theme JSON. The fileContent field carries one JS file's text between the read,
 * SaveJSFileWidgets and the write. listNewFolders is filled while templates are cloned and read
 * later by CreateEclipseProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace Box2FlexConverter
{
    public class ResultsSaveManager
    {
        private string dynCodegenFile = "dynamicCodegen1.js";
        /// <summary>
        /// Collects one "&lt;name&gt;Globals();" line for each generated JS file that replaced a
        /// .kl under a forms or dialogs folder; for frmHome.js the line is "frmHomeGlobals();".
        /// </summary>
        private string newAppInit = string.Empty;
        /// <summary>
        /// Collects one "initialize&lt;name&gt;();" line for each generated JS file that did not
        /// replace a .kl under a forms or dialogs folder.
        /// </summary>
        private string newTemplateAppInit = string.Empty;
        /// <summary>
        /// Holds the text of the JS file being saved. It must be loaded before SaveJSFileWidgets
        /// runs, because that method calls Replace on it.
        /// </summary>
        private string fileContent = null;
        /// <summary>
        /// Paths of cloned template folders, re-rooted from ConvertedFiles into the new project
        /// folder. CreateEclipseProject creates them after it copies the source project.
        /// </summary>
        List<string> listNewFolders = new List<string>();
        /// <summary>
        /// Inserted between an old id and a form id in getNewParent and in cloned file and folder
        /// names, so every derived name uses the same joiner.
        /// </summary>
        private string separator = "";

        /// <summary>
        /// Walks the tree depth first: the widget prepares itself, then each child does the same
        /// recursively. Only after the whole subtree is prepared does the flow-layout reorder check
        /// run. A null widget does nothing.
        /// </summary>
        private void Prepare2Save(CodeWidget codeWidget)
        {
            if (codeWidget != null)
            {
                codeWidget.Prepare2Save();
                foreach (CodeWidget widget in codeWidget.Children)
                    Prepare2Save(widget);

                // Only XML containers (box or tab, form, scroll box) whose new layout is
                // horizontal or vertical flow take part. Their XML children are rearranged only
                // when at least one child's OldIndex differs from its NewIndex, and the scan stops
                // at the first such child.
                if ((codeWidget is XmlWidget || codeWidget is SMXmlWidget) && (codeWidget.IsBoxOrTab || codeWidget.IsForm || codeWidget.IsScrollBox) &&
                    (codeWidget.NewLayoutType == "kony.flex.FLOW_HORIZONTAL" || codeWidget.NewLayoutType == "kony.flex.FLOW_VERTICAL"))
                {
                    bool changed = false;
                    foreach (CodeWidget child in codeWidget.Children)
                        if (child.OldIndex != child.NewIndex)
                        {
                            changed = true;
                            break;
                        }

                    if (changed)
                        (codeWidget as XmlWidget).RearrangeChildren();
                }
            }
        }

        /// <summary>
        /// Runs every step in sequence on the calling thread. The callback fires after files,
        /// templates, project and themes are handled, and only when ConversionResults has children.
        /// The unmatched-data file is written after the callback, in either case.
        /// </summary>
        public void SaveJsFilesWithChangesAsync(VMWidget ConversionResults, Action callback)
        {
            VMWidget widget;

            // Phase one: for each parsed file, the result node whose Tag is that WidgetsFile is
            // looked up and its constructor trees are prepared for saving.
            if (AppSharedData.applicationWidgets != null && AppSharedData.applicationWidgets.File2Widgets.Count > 0)
            {
                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started.");

                foreach (string fileName in AppSharedData.applicationWidgets.File2Widgets.Keys)
                {
                    WidgetsFile newFileWidget = AppSharedData.applicationWidgets.File2Widgets[fileName];
                    widget = ConversionResults.Children.First(x => x.Tag == newFileWidget);

                    // A null IsChecked counts as selected, as true does. JS files are processed
                    // whatever their checkbox says.
                    if (widget != null && (widget.Tag is JSFile || !widget.IsChecked.HasValue || widget.IsChecked.Value))
                    {
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started for file " + fileName);

                        foreach (CodeWidget rootWidget in newFileWidget.RootWidgetCtors.Values)
                        {
                            Prepare2Save(rootWidget);
                        }

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed for file " + fileName);
                    }
                }

                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed.");
                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Convertion process is completed succefully.");
            }

            // Phase two: the output folder is rebuilt and each result writes its own copy.
            if (ConversionResults.Children.Count > 0)
            {
                // Deleting ConvertedFiles first keeps output from an earlier run out of the later
                // copy into the project. If the delete fails, a warning is logged and new files
                // are written over whatever remains.
                string targetFolderDeletePath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles";
                if (Directory.Exists(targetFolderDeletePath))
                {
                    try
                    {
                        Directory.Delete(targetFolderDeletePath, true);
                        Logger.Log(MessageSourceType.Save, MessageType.Information, targetFolderDeletePath + " is emptied.");
                    }
                    catch (Exception ex1) {
                        Logger.Log(MessageSourceType.Save, MessageType.Warning, "Unable to empty the directory " + targetFolderDeletePath + ".  Error occured is " + ex1.Message);
                    }
                }
                // Each result has its own try block, so an error in one file is logged and the
                // next file is still saved.
                foreach (VMWidget vmWidget in ConversionResults.Children)
                {
                    try
                    {
                        if (vmWidget.Tag != null)
                        {
                            if (vmWidget.Tag is JSFile)
                            {
                                JSFile jsFile = vmWidget.Tag as JSFile;
                                // A JS file is written only when it has matched widget children;
                                // unlike KL and SM results, its checkbox is not consulted here.
                                if (vmWidget.Children.Count > 0)
                                {
                                    // The original is first copied to its mirrored place under
                                    // ConvertedFiles. An empty path means the copy failed and a
                                    // warning was already logged, so the file is skipped.
                                    string path = CopyOriginalJSorKLFile(jsFile);
                                    if (string.IsNullOrEmpty(path))
                                        continue;

                                    fileContent = null;
                                    // The text is read from the original source path, not from the
                                    // copy, and then replaces the copy's content.
                                    using (TextReader reader = new StreamReader(jsFile.fileFullPath))
                                    {
                                        fileContent = reader.ReadToEnd();
                                    }
                                    if (fileContent == null)
                                        continue;

                                    // This must follow the read, since it edits fileContent in
                                    // place before the write below.
                                    SaveJSFileWidgets(vmWidget);
                                    File.WriteAllText(path, fileContent);
                                }
                            }
                            else if (vmWidget.Tag is KLFile)
                            {
                                // KL files are saved only when selected and holding children. The
                                // copied path is handed to the KLFile, which writes its own
                                // content there.
                                if ((!vmWidget.IsChecked.HasValue || vmWidget.IsChecked.Value) && vmWidget.Children.Count > 0)
                                {
                                    KLFile klFile = vmWidget.Tag as KLFile;
                                    string path = CopyOriginalJSorKLFile(klFile);
                                    if (string.IsNullOrEmpty(path))
                                        continue;
                                    klFile.SaveFile(path);
                                }
                            }
                            else if (vmWidget.Tag is SMDirParser)
                            {
                                // For SM entries the whole source directory tree is copied first,
                                // and the parser then saves its changes into that copy.
                                if ((!vmWidget.IsChecked.HasValue || vmWidget.IsChecked.Value) && vmWidget.Children.Count > 0)
                                {
                                    SMDirParser smDirParser = vmWidget.Tag as SMDirParser;
                                    string path = CopyOriginalSMFiles(smDirParser);
                                    if (string.IsNullOrEmpty(path))
                                        continue;
                                    smDirParser.SaveFile(path);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(MessageSourceType.Save, MessageType.Error, "Unexpected error happened while saving the results. " + ex.Message);
                    }
                }
                // ClonedTemplates and ClonedTemplateFolderNames are read as parallel lists by
                // index. Each folder name is expected to contain "templates", since the substring
                // below starts there.
                if (AppSharedData.ClonedTemplates != null && AppSharedData.ClonedTemplates.Count > 0)
                {
                    for (int i = 0; i < AppSharedData.ClonedTemplates.Count; i++)
                    {
                        CodeWidget clonedTemplate = AppSharedData.ClonedTemplates[i];
                        string directoryName = AppSharedData.ClonedTemplateFolderNames[i];
                        // Keeps the path from "templates" onward so it can be re-rooted, e.g.
                        // "x\templates\seg\tmpRow.sm" becomes "templates\seg\tmpRow.sm".
                        directoryName = directoryName.Substring(directoryName.IndexOf("templates"));
                        string newID = clonedTemplate.formID;
                        string basePath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles";
                        string actualPath = basePath + Path.DirectorySeparatorChar + directoryName;
                        // The clone folder gets separator plus formID before ".sm": "tmpRow.sm"
                        // with formID "frmA" becomes "tmpRow" + separator + "frmA.sm". Replace
                        // affects every ".sm" in the path.
                        string newPath = actualPath.Replace(".sm", separator + newID + ".sm");
                        DirectoryInfo source = new DirectoryInfo(actualPath);
                        // Skips templates whose source folder was not produced under
                        // ConvertedFiles.
                        if (!source.Exists)
                            continue;
                        if (!Directory.Exists(newPath))
                        {
                            Directory.CreateDirectory(newPath);
                        }

                        // Records the same clone folder as it will sit inside the new project, so
                        // it exists there after the project copy.
                        listNewFolders.Add(newPath.Replace("ConvertedFiles", AppSettings.Settings.newEclipseProjectName));
                        //Copy json files with the newid
                        string prevParent = directoryName.Substring(directoryName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        // prevParent is the template folder's own name without ".sm", e.g.
                        // "tmpRow".
                        prevParent = prevParent.Replace(".sm", "");
                        string TemplateKUID = "";
                        // The top JSON named after the folder is rewritten by updateTemplateID,
                        // which returns the KUID used later for studio actions. A JSON named after
                        // the template ID only gets renamed, and other files are copied as they
                        // are. CopyTo runs without overwrite, so an existing destination file
                        // raises an exception.
                        FileInfo[] fiSMFiles = source.GetFiles();
                        foreach (FileInfo file in fiSMFiles)
                        {
                            string Destpath = Path.Combine(newPath, file.Name);
                            if (file.Name == prevParent + ".json")
                            {
                                Destpath = Destpath.Replace(".json", separator + newID + ".json");
                                TemplateKUID = updateTemplateID(file.FullName, Destpath, prevParent, newID, clonedTemplate);
                            }
                            else
                            {
                                if (file.Name == clonedTemplate.ID + ".json")
                                {
                                    Destpath = Destpath.Replace(".json", separator + newID + ".json");
                                }

                                file.CopyTo(Destpath, false);
                            }
                        }
                        try
                        {
                            // A failure while preparing is logged, and the template is still
                            // written by SaveFile below.
                            Prepare2Save(clonedTemplate);
                        }
                        catch (Exception ex) { Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to prepare the template " + clonedTemplate.ID + " for saving. " + ex.Message); }
                        // Writes every widget of the cloned template tree as its own JSON file
                        // into the new folder.
                        SaveFile(newPath, clonedTemplate, prevParent, TemplateKUID, clonedTemplate.ID);
                    }
                }

                // A project is built only when the source project path, target folder and new
                // project name are all set. Otherwise the output stays in ConvertedFiles only.
                if (!string.IsNullOrEmpty(AppSettings.Settings.sourceEclipseProjectPath) && !string.IsNullOrEmpty(AppSettings.Settings.jsTargetFolder) && !string.IsNullOrEmpty(AppSettings.Settings.newEclipseProjectName))
                {
                    CreateProjectWithResults();
                }
                else
                {
                    Logger.Log(MessageSourceType.Save, MessageType.Warning, "Updated JS files are generated but eclipse project is not created with new changes.");
                }
                string newProjectPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + AppSettings.Settings.newEclipseProjectName;

                // Runs even when no project was created; UpdateThemes returns early if the themes
                // folder does not exist.
                UpdateThemes(newProjectPath + "\\themes");
                callback.Invoke();
            }

            // Unmatched XML data goes into unmatcheddata.txt in the new project folder.
            // CreateDirectory makes the folder first in case no project was built.
            if (!string.IsNullOrEmpty(AppSharedData.UnMatchedXMLData))
            {
                string path = AppSettings.Settings.sourceEclipseProjectPath;
                string projectName = AppSettings.Settings.newEclipseProjectName;
                string newFilePath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + projectName + Path.DirectorySeparatorChar + "unmatcheddata.txt";
                Directory.CreateDirectory(Path.GetDirectoryName(newFilePath));
                File.WriteAllText(newFilePath, AppSharedData.UnMatchedXMLData);
            }
        }

        /// <summary>
        /// Scans every JSON file under the folder, recursively. A file is rewritten only when its
        /// top-level wType changed, and in that case the listed platform sub-objects are retyped
        /// too. Any exception, such as invalid JSON, ends the scan for the remaining files and is
        /// written to the console only.
        /// </summary>
        private void UpdateThemes(string fileDir)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(fileDir);
                if (!dir.Exists)
                    return;
                FileInfo[] listFiles = dir.GetFiles("*.json", SearchOption.AllDirectories);
                foreach (var file in listFiles)
                {
                    string fileContent = getJSFileContent(file.FullName);
                    JObject allData = JObject.Parse(fileContent);
                    bool bChanged = updateWType(allData);

                    if (bChanged)
                    {
                        // A platform key that is missing or does not hold an object is skipped.
                        string[] platforms = new string[] { "android", "iphone", "ipad", "kiosk", "desktopweb", "spa", "spaipad", "spaandroidtablet", "spaan", "spabb", "spaip", "winphone8", "spawinphone8", "spawindowstablet", "tabrcandroid", "windows8" };
                        foreach (var platform in platforms)
                        {
                            JToken platformData = allData[platform];
                            if (platformData is JObject)
                            {
                                updateWType(platformData as JObject);
                            }
                        }
                        File.WriteAllText(file.FullName, allData.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SkinManager is failing due to " + e.Message);
            }
        }
        /// <summary>
        /// Maps HBox and VBox to FlexContainer, and ScrollBox to FlexScrollContainer. It returns
        /// true only when wType was rewritten, and a missing or non-value wType is left alone.
        /// </summary>
        private bool updateWType(JObject data)
        {
            bool change = false;
            JToken wTypeToken = data["wType"];

            if (wTypeToken != null && wTypeToken is JValue)
            {
                var value = (wTypeToken as JValue).Value;
                if (value.ToString() == "HBox" || value.ToString() == "VBox")
                {
                    data["wType"] = "FlexContainer";
                    change = true;
                }
                else if (value.ToString() == "ScrollBox")
                {
                    data["wType"] = "FlexScrollContainer";
                    change = true;
                }
            }
            return change;
        }

        /// <summary>
        /// Reads the whole file as text and is used for JSON files as well. A missing file throws
        /// to the caller.
        /// </summary>
        public static string getJSFileContent(string jsonReferanceFile)
        {
            string jsonContent = "";
            using (TextReader reader = new StreamReader(jsonReferanceFile))
            {
                jsonContent = reader.ReadToEnd();
            }
            return jsonContent;
        }

        /// <summary>
        /// Rewrites a cloned template's top JSON. The id is renamed only if it equals prevParent.
        /// The KUID is the section template's KUID when its old form matches the file's kuid, else
        /// the row template's on the same test, else a new one. The returned KUID is the one
        /// stored, or empty if an exception struck before it was chosen. Parsing sits outside the
        /// try, so invalid JSON throws to the caller. Inside the try, a failure still writes
        /// DestPath, holding the unchanged source text.
        /// </summary>
        private string updateTemplateID(string sourcePath, string DestPath, string prevParent, string newParent, CodeWidget template)
        {
            string TemplateKUID = "";
            string jsonFileContent = getJSFileContent(sourcePath);
            JObject allData = JObject.Parse(jsonFileContent);
            string JSONOutput = jsonFileContent;
            try
            {
                JToken jparent = allData["id"];
                if (jparent != null && jparent is JValue)
                {
                    var value = (jparent as JValue).Value;
                    if (value.ToString() == prevParent)
                    {
                        allData["id"] = getNewParent(prevParent, newParent);
                    }
                }
                JToken jkuid = allData["kuid"];
                if (!string.IsNullOrEmpty(template.sectionTemplateKUID))
                {
                    string expKUID = KUIDHelper.getOldKUID(template.sectionTemplateKUID);
                    // A missing kuid compares as an empty string.
                    if (expKUID == (jkuid?.ToString() ?? ""))
                    {
                        TemplateKUID = template.sectionTemplateKUID;
                    }
                }
                if (string.IsNullOrEmpty(TemplateKUID) && !string.IsNullOrEmpty(template.rowTemplateKUID))
                {
                    string expKUID = KUIDHelper.getOldKUID(template.rowTemplateKUID);
                    if (expKUID == (jkuid?.ToString() ?? ""))
                    {
                        TemplateKUID = template.rowTemplateKUID;
                    }
                }
                if (string.IsNullOrEmpty(TemplateKUID))
                    TemplateKUID = KUIDHelper.generateKUID();

                allData["kuid"] = TemplateKUID;
                JSONOutput = allData.ToString();
                // This is a plain text replace over the whole JSON, so every occurrence of
                // template.ID, in keys or values alike, gets formID appended.
                JSONOutput = JSONOutput.Replace(template.ID, getNewParent(template.ID, template.formID));
            }
            catch (Exception e)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to update the template " + DestPath + " Error is " + e.Message);
            }
            File.WriteAllText(DestPath, JSONOutput);
            return TemplateKUID;
        }

        /// <summary>
        /// Returns false and logs an error if the target folder does not exist. Otherwise it writes
        /// the template tree recursively.
        /// </summary>
        public bool SaveFile(string filePath, CodeWidget template, string prevParent, string TemplateKUID, string actualTemplateID)
        {
            bool result = false;

            if (!Directory.Exists(filePath))
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "File doesn't exist. Please load a valid Kony form file.");
                return result;
            }

            return SaveFiles(filePath, template, prevParent, TemplateKUID, actualTemplateID);
        }

        /// <summary>
        /// Writes the item's JSON into filePath, then recurses into its children. It returns true
        /// only if every file in the subtree was written. The template root's file name gets
        /// separator plus formID before ".json"; others keep ID.json.
        /// </summary>
        private bool SaveFiles(string filePath, CodeWidget item, string prevParent, string TemplateKUID, string actualTemplateID)
        {
            bool result = false;
            try
            {
                string fileName = item.ID + ".json";

                if (fileName == actualTemplateID + ".json")
                {
                    fileName = fileName.Replace(".json", separator + item.formID + ".json");
                }
                
                // A form without a <children> element gets an empty one appended before
                // conversion.
                if (item.IsForm)
                {
                    var nodeChild = ((XmlWidget)item).XmlNode.SelectSingleNode("children");
                    if (nodeChild == null)
                    {
                        var strNode = "<children>[]</children>";
                        using (XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(strNode)))
                        {
                            XmlNode newNode = ((XmlWidget)item).XmlNode.OwnerDocument.ReadNode(reader);
                            ((XmlWidget)item).XmlNode.AppendChild(newNode);
                        }
                    }
                }
                // The item is cast to XmlWidget; another widget type throws here, which the outer
                // catch logs before returning false.
                var innerXML = ((XmlWidget)item).XmlNode.InnerXml;
                if (innerXML == null) return false; //FAILED

                bool isForm = false;
                bool isTemplateTop = false;
                try
                {
                    // Applies only under ConvertedFiles\templates. A wType containing "Form" marks
                    // the item as form and template top; otherwise it is the template top when its
                    // file name equals the folder name without ".sm". Any failure leaves both
                    // flags false.
                    if (filePath.Contains(AppSettings.Settings.jsTargetFolder + "\\ConvertedFiles\\templates"))
                    {
                        //ouput folder mentioned. we  can try converting this as template only
                        string wtype = ((XmlWidget)item).XmlNode.SelectSingleNode("wType").InnerText;
                        if (wtype.Contains("Form"))
                        {
                            isForm = true;
                            isTemplateTop = true;
                        }
                        else
                        {
                            try
                            {
                                // The last path segment still begins with the separator, which is
                                // turned into a space and trimmed away. For "...\tmpX.sm" this
                                // gives "tmpX", matching a file "tmpX.json".
                                string formId = filePath.Substring(filePath.LastIndexOf(Path.DirectorySeparatorChar));
                                formId = formId.Replace(Path.DirectorySeparatorChar, ' ').Trim();
                                formId = formId.Replace(".sm", "");
                                if ((formId + ".json") == fileName)
                                {
                                    isTemplateTop = true;
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }
                var jsonContent = JSONUtil.ConvertNodeToJSONString(((XmlWidget)item).XmlNode, isForm, isTemplateTop);

                try
                {
                    // Post-processing: pf always becomes prevParent joined with formID.
                    JObject allData = JObject.Parse(jsonContent);
                    allData["pf"] = getNewParent(prevParent, item.formID);
                    JToken jparent = allData["parent"];
                    // A direct child of the old top gets both its parent and its id renamed, while
                    // a child of the actual template ID only gets its parent renamed.
                    if (jparent?.ToString() == prevParent)
                    {
                        allData["parent"] = getNewParent(prevParent, item.formID);
                        var id = allData["id"].ToString();
                        allData["id"] = getNewParent(id, item.formID);
                    }
                    else if (jparent?.ToString() == actualTemplateID)
                    {
                        allData["parent"] = getNewParent(actualTemplateID, item.formID);
                    }
                    // The kuid becomes the item's own or a newly generated one, and the old-to-new
                    // pair is recorded in KUIDHelper.
                    JToken jkuid = allData["kuid"];
                    if (!string.IsNullOrEmpty(item.kuid))
                        allData["kuid"] = item.kuid;
                    else
                        allData["kuid"] = KUIDHelper.generateKUID();
                    KUIDHelper.addKUIDToDictionary(jkuid?.ToString(), allData["kuid"].ToString());

                    //getting studio action paths
                    string studioActionsFolderPath = AppSettings.Settings.sourceEclipseProjectPath + Path.DirectorySeparatorChar + "studioactions" + Path.DirectorySeparatorChar + AppSettings.Settings.ChannelType.ToString().ToLower();
                    DirectoryInfo dir = new DirectoryInfo(studioActionsFolderPath);
                    if (dir.Exists)
                    {
                        List<string> events = KUIDHelper.getEventList(item.Type);
                        if (events != null)
                        {
                            foreach (string evnt in events)
                            {
                                JToken actionKUID = allData["ide_" + evnt];
                                if (actionKUID != null)
                                {
                                    FileInfo[] fileinfos = dir.GetFiles(actionKUID.ToString() + ".json", SearchOption.TopDirectoryOnly);
                                    string destFolderPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles" + Path.DirectorySeparatorChar + "studioactions" + Path.DirectorySeparatorChar + AppSettings.Settings.ChannelType.ToString().ToLower();

                                    if (fileinfos.Count() > 0)
                                    {
                                        if (!Directory.Exists(destFolderPath))
                                            Directory.CreateDirectory(destFolderPath);

                                        foreach (FileInfo info in fileinfos)
                                        {
                                            string prevKUID = info.Name.Replace(".json", "");
                                            string newKUID = prevKUID + "_" + KUIDHelper.generateKUID();
                                            string destFilePath = Path.Combine(destFolderPath, newKUID);
                                            // Updating allData here makes the JSON written below
                                            // refer to the new action file.
                                            allData["ide_" + evnt] = newKUID;

                                            string jsonFileContent = getJSFileContent(info.FullName);
                                            JObject actionData = JObject.Parse(jsonFileContent);
                                            string newText = actionData.ToString();
                                            newText = newText.Replace(KUIDHelper.getOldKUID(TemplateKUID), TemplateKUID);
                                            newText = newText.Replace(prevKUID, newKUID);
                                            File.WriteAllText(destFilePath + ".json", newText);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If any step in this block throws, the error is logged and the unmodified
                    // converted JSON is written instead.
                    jsonContent = allData.ToString();
                }
                catch (Exception e) { Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to convert " + fileName + " Error is " + e.Message); }
                File.WriteAllText(Path.Combine(filePath, fileName), jsonContent);
                Logger.Log(MessageSourceType.Save, MessageType.Information, "Form is successfully saved as " + filePath + ".");
                result = true;
                foreach (CodeWidget widget in item.Children)
                {
                    // The non-short-circuit &= still saves every child after a failure, while
                    // keeping the overall result false.
                    result &= SaveFiles(filePath, widget, prevParent, TemplateKUID, actualTemplateID);
                }
            }
            catch (Exception e)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to save form. " + filePath + " Error is " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// Joins an old id and a form id with separator; used for ids, parents and pf values.
        /// </summary>
        private string getNewParent(string prevParent, string formID)
        {
            return prevParent + separator + formID;
        }

        /// <summary>
        /// Walks the result tree recursively. Each JSWidget's original constructor text in
        /// fileContent is swapped for its new text, and Replace swaps every identical occurrence.
        /// </summary>
        private void SaveJSFileWidgets(VMWidget fileXMLWidget)
        {
            foreach (VMWidget widgetXML in fileXMLWidget.Children)
            {
                JSWidget widgetJS = widgetXML.Tag as JSWidget;
                if (widgetJS != null)
                {
                    fileContent = fileContent.Replace(widgetJS.CtorDeclaration, widgetJS.NewCtorDeclaration);
                }

                if (widgetXML.Children.Count > 0)
                {
                    SaveJSFileWidgets(widgetXML);
                }
            }
        }

        /// <summary>
        /// Copies the source project into jsTargetFolder\newEclipseProjectName and then creates the
        /// recorded clone folders in it. If that folder already exists, it returns true without
        /// copying or creating those folders. It returns false if the source or target folder is
        /// missing or an exception occurs.
        /// </summary>
        private bool CreateEclipseProject()
        {
            bool result = false;
            string eclipsePath = AppSettings.Settings.sourceEclipseProjectPath;
            string projectName = "GeneratedProject";
            projectName = AppSettings.Settings.newEclipseProjectName;
            try
            {

                string currentProjectName = eclipsePath.Remove(0, eclipsePath.LastIndexOf('\\') + 1);
                string currentDir = AppSettings.Settings.jsTargetFolder;

                string rootDirectory = currentDir + Path.DirectorySeparatorChar + projectName;

                if (Directory.Exists(eclipsePath) && Directory.Exists(AppSettings.Settings.jsTargetFolder))
                {
                    if (!Directory.Exists(rootDirectory))
                    {
                        Directory.CreateDirectory(rootDirectory);
                    }
                    else
                    {
                        result = true;
                    }

                    if (!Directory.Exists(rootDirectory))
                    {
                        Logger.Log(MessageSourceType.Save, MessageType.Error, "creating root folder is failed " + rootDirectory);
                        return result;
                    }
                    if (!result)
                    {
                        result = Utils.CopyDirectory(eclipsePath, rootDirectory);
                        if (listNewFolders.Count > 0)
                        {
                            foreach (string folderName in listNewFolders)
                            {
                                if (!Directory.Exists(folderName))
                                {
                                    Directory.CreateDirectory(folderName);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unknown problem occured while copying the eclipse project. " + e.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Once the project folder is available, the generated files are merged into it and the
        /// project is renamed from the source folder's name to the new name.
        /// </summary>
        private void CreateProjectWithResults()
        {
            string eclipsePath = AppSettings.Settings.sourceEclipseProjectPath;
            string projectName = AppSettings.Settings.newEclipseProjectName;
            bool result = CreateEclipseProject();
            string convertedFilesProjectPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + projectName;
            if (result)
            {
                // Takes the source path's last folder name, ignoring trailing backslashes:
                // "...\Proj\" gives "Proj".
                string currentProjectName = eclipsePath.Remove(0, eclipsePath.TrimEnd('\\').LastIndexOf('\\') + 1).TrimEnd('\\');
                string generatedFolderPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles";
                if (result)
                {
                    CopyAllGeneratedFiles(generatedFolderPath, convertedFilesProjectPath);
                    EclipseProjectRenamer.Rename(convertedFilesProjectPath, projectName, currentProjectName);
                }
            }
        }

        /// <summary>
        /// Walks ConvertedFiles recursively while always passing the project root as target. Each
        /// file goes to a copier chosen by extension and ProjectType: .js for FLEX, .kl always, and
        /// .json or .js for HCG. Files matching none are skipped.
        /// </summary>
        private void CopyAllGeneratedFiles(string generatedFolderPath, string targetDirPath)
        {
            DirectoryInfo generatedFolder = new DirectoryInfo(generatedFolderPath);
            DirectoryInfo targetDir = new DirectoryInfo(targetDirPath);
            CopyAllGeneratedFiles(generatedFolder, targetDir);
        }

        private void CopyAllGeneratedFiles(DirectoryInfo generatedFolder, DirectoryInfo targetDir)
        {
            FileInfo[] files = generatedFolder.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension.ToLower() == ".js" && AppSettings.Settings.ProjectType == ProjectType.FLEX)
                {
                    CopyGeneratedJSFile2Project(file, targetDir);
                }
                else if (file.Extension.ToLower() == ".kl")
                {
                    CopyGeneratedKLFile2Project(file, targetDir); 
                }
                else if ((file.Extension.ToLower() == ".json" || file.Extension.ToLower() == ".js") && AppSettings.Settings.ProjectType == ProjectType.HCG)
                {
                    CopyGeneratedJSONFile2Project(file, targetDir); 
                }
            }

            DirectoryInfo[] directories = generatedFolder.GetDirectories();

            foreach (DirectoryInfo directory in directories)
            {
                CopyAllGeneratedFiles(directory, targetDir);
            }
        }

        /// <summary>
        /// Overwrites every .kl of the same name anywhere in the project; with no match nothing is
        /// copied. A failed copy is logged and the rest continue.
        /// </summary>
        private void CopyGeneratedKLFile2Project(FileInfo file, DirectoryInfo targetDir)
        {
            string prevName = file.Name.Replace(file.Extension, "");
            FileInfo[] oldFiles = targetDir.GetFiles(prevName + ".kl", SearchOption.AllDirectories);
            foreach (FileInfo oldFile in oldFiles)
            {
                try
                {
                    file.CopyTo(oldFile.FullName, true);
                }
                catch (Exception)
                {
                    Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to copy " + file.FullName + " to " + oldFile.FullName);
                }
            }
        }
        /// <summary>
        /// The +15 skips "ConvertedFiles" (14 characters) and the separator after it, so
        /// "...\ConvertedFiles\forms\f.json" lands at "&lt;project&gt;\forms\f.json". A copy
        /// failure, such as a missing destination folder, is only logged.
        /// </summary>
        private void CopyGeneratedJSONFile2Project(FileInfo file, DirectoryInfo targetDir)
        {
            try
            {
                string relativePath = file.FullName.Substring(file.FullName.IndexOf("ConvertedFiles") + 15);
                string destPath = Path.Combine(targetDir.FullName, relativePath);
                file.CopyTo(destPath, true);
            }
            catch (Exception)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to copy " + file.FullName + " into the project");
            }
        }

        /// <summary>
        /// Deletes each same-named .kl in the project, copies the JS into modules\js, and records
        /// one init call in newAppInit or newTemplateAppInit.
        /// </summary>
        private void CopyGeneratedJSFile2Project(FileInfo file, DirectoryInfo targetDir)
        {
            string prevName = file.Name.Replace(file.Extension, "");
            FileInfo[] oldFiles = targetDir.GetFiles(prevName + ".kl", SearchOption.AllDirectories);

            bool isFormJS = false;
            foreach (FileInfo oldFile in oldFiles)
            {
                // The match is case-insensitive and expects backslash separators. Any deleted .kl
                // under forms or dialogs marks this file as a form script.
                if (oldFile.FullName.ToLower().Contains("\\forms\\") || oldFile.FullName.ToLower().Contains("\\dialogs\\"))
                {
                    isFormJS = true;
                }
                try
                {
                    oldFile.Delete();
                }
                catch (Exception)
                {
                    Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to delete " + oldFile.FullName);
                }
            }

            string oldPath = targetDir.FullName + Path.DirectorySeparatorChar + "modules" + Path.DirectorySeparatorChar + "js" + Path.DirectorySeparatorChar + file.Name;

            try
            {
                file.CopyTo(oldPath, true);
            }
            catch (Exception)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to copy " + file.FullName + " to " + oldPath);
            }
            
            // For frmHome.js this appends "frmHomeGlobals();\n" for a form; otherwise it appends
            // "initializefrmHome();\n".
            if (isFormJS)
            {
                //Globals
                newAppInit += file.Name.Replace(file.Extension, "") + "Globals();\n";
            }
            else
            {
                //Init
                newTemplateAppInit += "initialize" + file.Name.Replace(file.Extension, "") + "();\n";
            }
        }

        /// <summary>
        /// Maps the source file's folder from the input root (the Eclipse project or the
        /// loose-files folder) onto ConvertedFiles and creates it. It copies the file there with
        /// overwrite and returns the copied path, or "" after logging a failure.
        /// </summary>
        private string CopyOriginalJSorKLFile(WidgetsFile widgetsInFile)
        {
            string copiedFilePath = "";
            try
            {
                string strFilename = Path.GetFileName(widgetsInFile.fileFullPath);
                string oldPath = Path.GetDirectoryName(widgetsInFile.fileFullPath);
                string convertedFilesPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles";
                if (AppSettings.Settings.isInputEclipseProject)
                {
                    oldPath = oldPath.Replace(AppSettings.Settings.sourceEclipseProjectPath, convertedFilesPath);
                }
                else
                {
                    oldPath = oldPath.Replace(AppSettings.Settings.looseFilesInputFolder, convertedFilesPath);
                }
                
                Directory.CreateDirectory(oldPath);
                copiedFilePath = oldPath + Path.DirectorySeparatorChar + strFilename;
                File.Copy(widgetsInFile.fileFullPath, copiedFilePath, true);
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Warning, "File copy failed with error " + ex.Message);
                copiedFilePath = "";
            }
            return copiedFilePath;
        }

        /// <summary>
        /// Here fileFullPath names a directory. Its whole tree is mirrored under ConvertedFiles the
        /// same way: subfolders first, then every file with overwrite. The mirrored directory path
        /// is returned, or "" after a failure.
        /// </summary>
        private string CopyOriginalSMFiles(WidgetsFile widgetsInFile)
        {
            string copiedFilePath = "";
            try
            {
                string strFilename = Path.GetFileName(widgetsInFile.fileFullPath);
                string oldPath = Path.GetDirectoryName(widgetsInFile.fileFullPath);
                string convertedFilesPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles";
                if (AppSettings.Settings.isInputEclipseProject)
                {
                    oldPath = oldPath.Replace(AppSettings.Settings.sourceEclipseProjectPath, convertedFilesPath);
                }
                else
                {
                    oldPath = oldPath.Replace(AppSettings.Settings.looseFilesInputFolder, convertedFilesPath);
                }

                copiedFilePath = oldPath + Path.DirectorySeparatorChar + strFilename;
                Directory.CreateDirectory(copiedFilePath);
                //create all subfolders
                foreach (string dirPath in Directory.GetDirectories(widgetsInFile.fileFullPath, "*",
                    SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(widgetsInFile.fileFullPath, copiedFilePath));

                //copy all files
                foreach (string newPath in Directory.GetFiles(widgetsInFile.fileFullPath, "*.*",
                    SearchOption.AllDirectories))
                {
                    string destPath = newPath.Replace(widgetsInFile.fileFullPath, copiedFilePath);
                    File.Copy(newPath, destPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Warning, "File copy failed with error " + ex.Message);
                copiedFilePath = "";
            }
            return copiedFilePath;
        }
    }
}

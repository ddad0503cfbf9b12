/*
 * Matches parsed layout data widgets to the code widget constructors found in source files. It
 * works in passes: forms first, then segment row and header/footer templates, then non-.sm module
 * files, then a general per-file pass and a risky-reference analysis. Before matching, segment
 * rows are scanned for row template IDs used by more than one segment, and such a template is
 * cloned per using segment so that each segment gets its own copy. Fields carry shared state:
 * formName holds the form being matched, which ties clones to their segment, and ListTemplates
 * shrinks as template files are consumed. Matches, clones and a text dump of data widgets left
 * unmatched are written to AppSharedData.
 */
using Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Box2FlexConverter
{
    /// <summary>
    /// Convert is the public entry point; the private helpers rely on fields that Convert sets, so
    /// they are meaningful only when called from within a Convert run.
    /// </summary>
    public class FlexAppConverter : AppConverter
    {
        /// <summary>
        /// When false, the duplicate scan is skipped, ListDuplicateTemplates stays null and no
        /// template is cloned.
        /// </summary>
        bool convertDuplicateTemplates = true;
        /// <summary>
        /// Paths of .sm files outside a forms folder; entries are removed as templates are matched,
        /// so a template file found once is not looked up again.
        /// </summary>
        List<string> ListTemplates;
        /// <summary>
        /// Row template IDs that appear under more than one segment, each paired with its
        /// segment-ID-plus-form-ID entries; null until the scan finds any segment row.
        /// </summary>
        List<KeyValuePair<string, List<string>>> ListDuplicateTemplates;
        /// <summary>
        /// Index-aligned with ClonedTemplateFolderNames: both are appended together, so entry i of
        /// the names list is the template file the clone at i came from.
        /// </summary>
        List<CodeWidget> ClonedTemplates = new List<CodeWidget>();
        List<string> ClonedTemplateFolderNames = new List<string>();
        /// <summary>
        /// ID of the form whose file is being matched; clone keys are built as segment ID +
        /// formName, so it must be set before a form's widgets are matched.
        /// </summary>
        string formName;

        /// <summary>
        /// Returns false only when an exception escapes a pass; the exception is logged, and
        /// matches and clones made before it are kept.
        /// </summary>
        public override bool Convert()
        {
            var isSucceeded = true;

            try
            {
                var allDataWidgets = AppSharedData.widgetData.AllWidgets.ToList();
                // Forms and templates are told apart only by whether the path contains "forms"
                // followed by a separator; any other .sm path is treated as a template.
                var ListSmFiles = AppSharedData.applicationWidgets.File2Widgets.Keys.Where(d => d.EndsWith(".sm")).ToList();
                var listFormFiles = ListSmFiles.Where(d => d.Contains("forms" + Path.DirectorySeparatorChar)).ToList();
                ListTemplates = ListSmFiles.Where(d => !d.Contains("forms" + Path.DirectorySeparatorChar)).ToList();

                // Every key not ending in .sm is treated as a module file and searched in the
                // module-level pass.
                var listModulesFiles = AppSharedData.applicationWidgets.File2Widgets.Keys.Where(d => !d.EndsWith(".sm")).ToList();

                var unMatchedWidgets = new List<WidgetData>();

                // Maps a row ID to entries of segment ID concatenated with top-level form ID; a
                // key with two or more entries is a row template shared by several segments.
                var listRowTemplatedIDs = new Dictionary<string, List<string>>();
                if (convertDuplicateTemplates && ListTemplates != null && ListTemplates.Count > 0)
                {
                    //find segments with the same TemplatedID and same segment
                    foreach (var dataWidget in allDataWidgets)
                    {
                        FindSegmentTemplates(listRowTemplatedIDs, dataWidget, dataWidget.ID);
                    }

                    if (listRowTemplatedIDs.Count > 0)
                    {
                        // Example: row "rowA" under segment "seg1" of form "frmX" and under "seg2"
                        // of form "frmY" gives entries "seg1frmX" and "seg2frmY", so rowA is a
                        // duplicate; a row used once is dropped.
                        ListDuplicateTemplates = listRowTemplatedIDs.Where(d => d.Value.Count > 1).ToList();
                    }
                }

                //apply matches in form level
                foreach (var dataWidget in allDataWidgets)
                {
                    if (dataWidget.Children != null && dataWidget.Children.Count > 0)
                    {
                        // A data widget is a form when a forms path ends with separator + its ID +
                        // ".sm"; including the separator keeps a file named "xfrmA.sm" from
                        // matching ID "frmA".
                        var nameFilteredFile = listFormFiles.Where(d => d.EndsWith(Path.DirectorySeparatorChar + dataWidget.ID + ".sm")).FirstOrDefault();
                        if (!string.IsNullOrEmpty(nameFilteredFile))
                        {
                            // Set before matching so that segment templates met while matching
                            // this form build their clone keys from this form's ID.
                            formName = dataWidget.ID;
                            var widgetsFile = AppSharedData.applicationWidgets.File2Widgets[nameFilteredFile];
                            foreach (var codeWidget in widgetsFile.RootWidgetCtors.Values)
                            {
                                // Matching runs before SetIsConversionRequired; ApplyMatchedWidget
                                // returns early for a code widget whose IsConversionRequired is
                                // false.
                                ApplyMatchedWidget(codeWidget, dataWidget);
                                codeWidget.SetIsConversionRequired();
                                if (listModulesFiles != null && listModulesFiles.Count > 0)
                                {
                                    // A child is deferred to the module pass when it is unmatched
                                    // itself or has any unmatched child; this is added once per
                                    // root constructor in the file, and only when module files
                                    // exist.
                                    unMatchedWidgets.AddRange((from d in dataWidget.Children
                                                               where !d.IsMatched || d.Children.Any(child => !child.IsMatched)
                                                               select d).ToList());
                                }
                            }
                        }
                        else if (dataWidget.isHeaderFooterTemplate)
                        {
                            // A header/footer template data widget is passed as the only list item
                            // with no segment, so it is matched by template file name or template
                            // child, never through a clone.
                            ApplyTemplateWidgets(new List<WidgetData>() { dataWidget }, null);
                            unMatchedWidgets.AddRange((from d in dataWidget.Children
                                                       where !d.IsMatched || d.Children.Any(child => !child.IsMatched)
                                                       select d).ToList());
                        }
                        else
                        {
                            // Data widgets with no form file defer their unmatched children to the
                            // module pass.
                            unMatchedWidgets.AddRange((from d in dataWidget.Children
                                                       where !d.IsMatched || d.Children.Any(child => !child.IsMatched)
                                                       select d).ToList());
                        }
                    }
                }

                //apply matches in modules level
                if (unMatchedWidgets.Count > 0) FindWidgetsInModulesList(listModulesFiles, unMatchedWidgets);


                //apply matches at all level (forms, modules, etc.)
                if (AppSharedData.applicationWidgets != null && AppSharedData.applicationWidgets.File2Widgets.Count > 0)
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started.");

                    // General pass over every file, forms and templates included, run after the
                    // targeted passes above have set MatchedData.
                    foreach (var key in AppSharedData.applicationWidgets.File2Widgets.Keys)
                    {
                        var widgetsFile = AppSharedData.applicationWidgets.File2Widgets[key];

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started for file " + key);
                        foreach (var codeWidget in widgetsFile.RootWidgetCtors.Values)
                        {
                            ApplyMatchWidget(codeWidget);
                        }
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed for file " + key);
                    }

                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed.");

                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Analysing the risky references is started.");
                    AnalyzeRiskyReferences();
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Analysing the risky references is completed.");

                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Convertion process is completed succefully.");
                }
                else
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Code widgets are empty. Hence no conversion happened.");
                }

                //apply matches for the cloned templates
                if (ClonedTemplates != null && ClonedTemplates.Count > 0)
                {
                    // Clones are not keys of File2Widgets, so the per-file pass above does not
                    // reach them and they get their own ApplyMatchWidget call here.
                    foreach (var codeWidget in ClonedTemplates)
                    {
                        ApplyMatchWidget(codeWidget);
                    }
                    AppSharedData.ClonedTemplates = ClonedTemplates;
                    AppSharedData.ClonedTemplateFolderNames = ClonedTemplateFolderNames;
                }

                if (orphoneDataWidgets != null && orphoneDataWidgets.Count > 0)
                {
                    UnMatchedXMLWidgets unMatchedXmlWidgets = new UnMatchedXMLWidgets();
                    StringBuilder sb = new StringBuilder();
                    // Holds the file prefix of the previous item, so a header line is written only
                    // when the prefix changes; items of one file share a header only when they
                    // come consecutively.
                    string currentXMLFile = "";
                    foreach (var dataWidget in orphoneDataWidgets)
                    {
                        // The prefix is the text before the first '-' of Path; e.g. "main.xml-12"
                        // then "main.xml-40" give one header "\\main.xml" followed by both parsed
                        // entries. A path without '-' never starts a new header.
                        if (!string.IsNullOrEmpty(dataWidget.Path) && dataWidget.Path.Contains("-") &&  currentXMLFile != dataWidget.Path.Split('-')[0])
                        {
                            currentXMLFile = dataWidget.Path.Split('-')[0];
                            sb.Append(@"\\" + currentXMLFile);
                            sb.AppendLine();
                        }

                        sb.Append(unMatchedXmlWidgets.Parse(dataWidget));
                        sb.AppendLine();
                    }
                    AppSharedData.UnMatchedXMLData = sb.ToString();
                }
            }
            catch (Exception e)
            {
                isSucceeded = false;
                Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Convertion process is failed with exceptions " + e.Message);
            }
            return isSucceeded;
        }

        /// <summary>
        /// Walks the data tree depth first; for a SegmentUI2 child it records each direct child row
        /// under the row's ID and does not descend further into that segment, otherwise it
        /// recurses. formID stays the top-level ID passed from Convert for the whole walk.
        /// </summary>
        private void FindSegmentTemplates(Dictionary<string, List<string>> listRowTemplatedIDs, WidgetData widget, string formID)
        {
            if (widget.Children != null && widget.Children.Count > 0)
            {
                foreach (WidgetData childWidget in widget.Children)
                {
                    if (childWidget.Type == "SegmentUI2" && childWidget.Children != null)
                    {
                        foreach (WidgetData seg in childWidget.Children)
                        {
                            List<string> listFormId;
                            if (!listRowTemplatedIDs.TryGetValue(seg.ID, out listFormId))
                            {
                                listFormId = new List<string>();
                                listRowTemplatedIDs.Add(seg.ID, listFormId);
                            }

                            // The entry is segment ID followed directly by form ID with no
                            // separator, matching the segWidget.ID + formName keys built during
                            // template matching.
                            listFormId.Add(childWidget.ID + formID);
                        }
                    }
                    else if (childWidget.Children != null && childWidget.Children.Count > 0)
                    {
                        FindSegmentTemplates(listRowTemplatedIDs, childWidget, formID);
                    }
                }
            }
        }

        /// <summary>
        /// For each module file that has constructors, looks up deferred data widgets by ID among
        /// all its constructors. A matched widget contributes only its unmatched direct children;
        /// an unmatched one is looked up itself. Every looked-up data widget is first recorded in
        /// orphoneDataWidgets, and those matched by any file are removed at the end, leaving only
        /// those no module file matched.
        /// </summary>
        private void FindWidgetsInModulesList(List<string> modulesList, List<WidgetData> unMatchedWidgets)
        {
            foreach (var item in modulesList)
            {
                var widgetsFile = AppSharedData.applicationWidgets.File2Widgets[item];
                if (widgetsFile.AllWidgetCtors.Count > 0)
                {
                    foreach (WidgetData widget in unMatchedWidgets)
                    {
                        // IsMatched can change inside this loop: a widget matched from one module
                        // file is handled by the children branch for the next file.
                        if (widget.IsMatched)
                        {
                            var unMatchedChildren = widget.Children.Where(d => !d.IsMatched).ToList();
                            if (unMatchedChildren.Count > 0)
                            {
                                foreach (WidgetData childWidget in unMatchedChildren)
                                {
                                    if(!orphoneDataWidgets.Contains(childWidget)) orphoneDataWidgets.Add(childWidget);
                                    // List.Find returns the first constructor with the ID, so a
                                    // later constructor with the same ID in this file is not
                                    // matched here.
                                    CodeWidget foundCodeWidget = widgetsFile.AllWidgetCtors.Find(tempWidget => tempWidget.ID == childWidget.ID);
                                    if (foundCodeWidget != null)
                                    {
                                        ApplyMatchedWidget(foundCodeWidget, childWidget);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!orphoneDataWidgets.Contains(widget)) orphoneDataWidgets.Add(widget);
                            CodeWidget foundCodeWidget = widgetsFile.AllWidgetCtors.Find(tempWidget => tempWidget.ID == widget.ID);
                            if (foundCodeWidget != null)
                            {
                                ApplyMatchedWidget(foundCodeWidget, widget);
                            }
                        }
                    }
                }
            }
            orphoneDataWidgets.RemoveAll(d => d.IsMatched);
        }

        /// <summary>
        /// Returns true when codeWidget ends up with MatchedData set, which on an ID mismatch can
        /// still be true from an earlier match. On equal IDs it links the pair and then descends
        /// into children by ID, so a code child whose ID has no data counterpart keeps MatchedData
        /// null.
        /// </summary>
        private bool ApplyMatchedWidget(CodeWidget codeWidget, WidgetData dataWidget)
        {
            if (codeWidget == null || dataWidget == null) return false;

            if (codeWidget.ID == dataWidget.ID)
            {
                // Widgets not flagged for conversion, and forms whose OldLayoutType is already
                // FlexContainer, stay unmatched and report false.
                if (!codeWidget.IsConversionRequired) return false;

                if (!string.IsNullOrEmpty(codeWidget.OldLayoutType) && codeWidget.IsForm && codeWidget.OldLayoutType == "FlexContainer"){
                    return false;
                }

                // MatchedData and IsMatched are set before the recursion, so the data widget
                // counts as matched even if none of its children are.
                codeWidget.MatchedData = dataWidget;
                dataWidget.SortList(codeWidget.IsHorizontalContainer);
                dataWidget.IsMatched = true;
                for (int i = 0; i < codeWidget.Children.Count; i++)
                {
                    var childDataWidget = GetChildDataWidgetByID(codeWidget.Children[i].ID, dataWidget, false);
                    if (childDataWidget != null)
                    {
                        ApplyMatchedWidget(codeWidget.Children[i], childDataWidget);
                    }
                }
                // A segment's data children are its rows, so they are resolved against templates
                // with this code widget as the owning segment.
                if (codeWidget.IsSegment)
                {
                    ApplyTemplateWidgets(dataWidget.Children, codeWidget);
                }
            }
            return codeWidget.MatchedData != null;
        }

        /// <summary>
        /// Matches each data widget to a template: first a template file named after the widget,
        /// then any template file whose root has a direct child with that ID, cloning that child
        /// for every segment sharing it, and finally a clone reserved for this segment in the
        /// current form. Found template files are removed from ListTemplates, so a later form using
        /// a shared row falls through to its clone.
        /// </summary>
        private void ApplyTemplateWidgets(List<WidgetData> listWidgets, CodeWidget segWidget)
        {
            if (listWidgets.Count > 0 && ListTemplates != null && ListTemplates.Count > 0)
            {
                foreach (var widget in listWidgets)
                {
                    var nameFilteredFile = ListTemplates.Where(d => d.EndsWith(Path.DirectorySeparatorChar + widget.ID + ".sm")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(nameFilteredFile))
                    {
                        var widgetsFile = AppSharedData.applicationWidgets.File2Widgets[nameFilteredFile];
                        foreach (var codeWidget in widgetsFile.RootWidgetCtors.Values)
                        {
                            ApplyMatchedWidget(codeWidget, widget);
                            codeWidget.SetIsConversionRequired();
                        }
                        // Removed so that later lookups do not match this file again.
                        ListTemplates.Remove(nameFilteredFile);
                    }
                    else
                    {
                        var templateFile = "";
                        foreach (var file in ListTemplates)
                        {
                            var widgetsFile = AppSharedData.applicationWidgets.File2Widgets[file];
                            foreach (var codeWidget in widgetsFile.RootWidgetCtors.Values)
                            {
                                var foundWidget = codeWidget.Children.Where(d => d.ID.Equals(widget.ID)).FirstOrDefault();
                                if (foundWidget != null)
                                {
                                    // Holds the last file that contained the widget; only that
                                    // file is removed after the scan.
                                    templateFile = file;

                                    //create new clone widgets for duplicate templates
                                    if (ListDuplicateTemplates != null && ListDuplicateTemplates.Count > 0)
                                    {
                                        // FirstOrDefault on a list of KeyValuePair gives a pair
                                        // with a null Value when no key matches, which the next
                                        // check catches.
                                        var listRowDuplicateTemplateIDs = ListDuplicateTemplates.Where(d => d.Key.Equals(foundWidget.ID)).FirstOrDefault();
                                        if (listRowDuplicateTemplateIDs.Value != null && listRowDuplicateTemplateIDs.Value.Count > 0)
                                        {
                                            // One clone per using segment, the current one
                                            // included: with entries "seg1frmX" and "seg2frmY",
                                            // formName "frmX" and segment "seg1", two clones are
                                            // made and only the one tagged "seg1frmX" is matched
                                            // now; the other is left for FindInClonedTemplates
                                            // while frmY is matched.
                                            for (int i = 0; i < listRowDuplicateTemplateIDs.Value.Count; i++)
                                            {
                                                var newClonedTemplate = CloneTemplate(foundWidget, listRowDuplicateTemplateIDs.Value[i]);
                                                ClonedTemplates.Add(newClonedTemplate);
                                                ClonedTemplateFolderNames.Add(templateFile);
                                                if (segWidget != null && listRowDuplicateTemplateIDs.Value[i] == segWidget.ID + formName)
                                                {
                                                    ApplyMatchedWidget(newClonedTemplate, widget);
                                                    newClonedTemplate.SetIsConversionRequired();
                                                    // Section and row KUIDs are created once per segment
                                                    // and copied to the clone, so the segment and its
                                                    // clone share the same pair.
                                                    if (string.IsNullOrEmpty(segWidget.sectionTemplateKUID))
                                                    {
                                                        segWidget.sectionTemplateKUID = KUIDHelper.generateKUID();
                                                    }
                                                    if (string.IsNullOrEmpty(segWidget.rowTemplateKUID))
                                                    {
                                                        segWidget.rowTemplateKUID = KUIDHelper.generateKUID();
                                                    }
                                                    segWidget.formID = listRowDuplicateTemplateIDs.Value[i];
                                                    newClonedTemplate.sectionTemplateKUID = segWidget.sectionTemplateKUID;
                                                    newClonedTemplate.rowTemplateKUID = segWidget.rowTemplateKUID;
                                                }
                                            }
                                        }
                                    }
                                    // The template child itself is also matched to this data
                                    // widget, in addition to any clone.
                                    ApplyMatchedWidget(foundWidget, widget);
                                    foundWidget.SetIsConversionRequired();
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(templateFile)) ListTemplates.Remove(templateFile);
                        else
                        {
                            // The template file was already consumed by an earlier segment, so the
                            // widget can only match a clone reserved for this segment.
                            if (ClonedTemplates.Count > 0)
                            {
                                FindInClonedTemplates(widget, segWidget);
                            }
                        }
                    }
                }
            }
            else
            {
                // No template files are left, or the list is empty, so only reserved clones can
                // match.
                if (ClonedTemplates.Count > 0)
                {
                    foreach (WidgetData widget in listWidgets)
                    {
                        FindInClonedTemplates(widget, segWidget);
                    }
                }
            }
        }

        /// <summary>
        /// Deep-copies a template subtree: each node gets the given formID and a fresh kuid, and
        /// the copy's children are built from actualWidget's children, with the copy set as their
        /// Parent. Children are appended only when the copy's Children list is not null.
        /// </summary>
        private CodeWidget CloneTemplate(CodeWidget actualWidget, string formID)
        {
            CodeWidget codeWidget = actualWidget.Clone();
            codeWidget.formID = formID;
            codeWidget.kuid = KUIDHelper.generateKUID();
            Console.WriteLine("CloneTemplate " + codeWidget.formID + ", " + codeWidget.kuid);
            if (codeWidget.Children != null)
            {
                for (int i = 0; i < actualWidget.Children.Count; i++)
                {
                    var clonedChild = CloneTemplate(actualWidget.Children[i], formID);
                    clonedChild.Parent = codeWidget;
                    codeWidget.Children.Add(clonedChild);
                }
            }
            return codeWidget;
        }

        private void FindInClonedTemplates(WidgetData widget, CodeWidget segWidget)
        {
            // Nothing happens when no segment is given, as for header/footer templates passed from
            // Convert.
            if (ClonedTemplates.Count > 0 && segWidget != null)
            {
                // Picks the first clone with this widget's ID that is tagged for this segment in
                // the current form (segment ID + formName) and not yet matched, so each clone is
                // used at most once.
                var foundWidget = ClonedTemplates.Where(d => d.ID.Equals(widget.ID) && d.formID == segWidget.ID + formName && d.MatchedData == null).FirstOrDefault();
                if (foundWidget != null)
                {
                    ApplyMatchedWidget(foundWidget, widget);
                    foundWidget.SetIsConversionRequired();
                    if (string.IsNullOrEmpty(segWidget.sectionTemplateKUID))
                    {
                        segWidget.sectionTemplateKUID = KUIDHelper.generateKUID();
                    }
                    if (string.IsNullOrEmpty(segWidget.rowTemplateKUID))
                    {
                        segWidget.rowTemplateKUID = KUIDHelper.generateKUID();
                    }
                    // segWidget takes the clone's formID, which by the lookup above equals its own
                    // ID + formName.
                    segWidget.formID = foundWidget.formID;
                    foundWidget.sectionTemplateKUID = segWidget.sectionTemplateKUID;
                    foundWidget.rowTemplateKUID = segWidget.rowTemplateKUID;
                }
            }
        }
    }
}

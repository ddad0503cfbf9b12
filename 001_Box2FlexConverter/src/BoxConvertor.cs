/*
 * Converts box-based widget definitions from parsed source files into flex layouts. It pairs each
 * code widget with a measured data widget, then rewrites the widget's layout, position and type.
 * Convert drives the whole run: FindMatchingWidgets ties source files to root data widgets and
 * walks both trees with FindBestMatch, using leftover roots as a template pool. Each root is then
 * marked and passed to ApplyMatchWidget, which sets units, decides box types and removable boxes
 * top-down, and computes a frame for each widget. AppSharedData and AppSettings supply the inputs
 * and receive the unmatched-widget text and the risky-reference analyses.
 */
using Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Box2FlexConverter
{
    /// <summary>
    /// Holds the matching state for one conversion run: which source files found a root data
    /// widget, which did not, which roots were left over and which data widgets stayed unmatched.
    /// Convert and ApplyMatchWidget(FrameManager) are virtual, so a subclass can change how the run
    /// or a single matched widget is handled.
    /// </summary>
    public class AppConverter
    {
        /// <summary>
        /// Data widgets, in tree-walk order, that no code widget claimed. GetAllOrphonWidgets fills
        /// it and Convert turns it into the unmatched-widget text.
        /// </summary>
        protected List<WidgetData> orphoneDataWidgets = new List<WidgetData>();
        /// <summary>
        /// File2Widgets keys whose file name equals no root data widget ID plus ".js" or ".kl".
        /// Their constructors are later tried against templates, and the template files among them
        /// get a second chance when a data container has extra children.
        /// </summary>
        private List<string> unMatchedSourceFiles = new List<string>();
        /// <summary>
        /// Root data widgets that no source file was paired with. FindMatchInTemplates searches
        /// these and their direct children.
        /// </summary>
        private List<WidgetData> unMatchedRootWidgets = new List<WidgetData>();
        /// <summary>
        /// Maps a source file path to the root data widget whose ID forms its file name. Each file
        /// gets at most one root, because the first fitting root wins.
        /// </summary>
        private Dictionary<string, WidgetData> codeFile2RootMap = new Dictionary<string, WidgetData>();

        public AppConverter()
        {
        }

        /// <summary>
        /// Read after Convert to find the data widgets left without a code counterpart.
        /// </summary>
        public List<WidgetData> OrphoneDataWidgets
        {
            get { return orphoneDataWidgets; }
        }

        /// <summary>
        /// Runs the whole pipeline and returns false only when an exception escapes a stage; empty
        /// inputs are logged as errors but still return true. Matching runs only when both code and
        /// data widgets exist, while marking and applying need only code widgets. An app without
        /// data therefore still gets unit, box type and flex decisions from the settings alone.
        /// </summary>
        public virtual bool Convert()
        {
            bool isConvertSuccessful = true;
            try
            {
                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Started convertion process.");
                if (AppSharedData.applicationWidgets != null && AppSharedData.widgetData != null && AppSharedData.applicationWidgets.File2Widgets.Count > 0 && AppSharedData.widgetData.AllWidgets.Count > 0)
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Finding matches for code widgets.");
                    FindMatchingWidgets();
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Finding matches is done for all code widgets.");
                }
                else
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Either code widgets are empty or data widgets are empty. Hence no conversion happened.");
                }
                // Every root constructor in every file is marked before any root is applied, so
                // the flags are settled across all files before ApplyMatchWidget starts rewriting
                // trees.
                if (AppSharedData.applicationWidgets != null && AppSharedData.applicationWidgets.File2Widgets.Count > 0)
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started.");
                    foreach (string key in AppSharedData.applicationWidgets.File2Widgets.Keys)
                    {
                        WidgetsFile widgetsFile = AppSharedData.applicationWidgets.File2Widgets[key];
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started for file " + key);
                        foreach (CodeWidget rootWidgetCtor in widgetsFile.RootWidgetCtors.Values)
                        {
                            rootWidgetCtor.SetIsConversionRequired();
                        }
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed for file " + key);
                    }
                }

                if (AppSharedData.applicationWidgets != null && AppSharedData.applicationWidgets.File2Widgets.Count > 0)
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started.");
                    foreach (string key in AppSharedData.applicationWidgets.File2Widgets.Keys)
                    {
                        WidgetsFile widgetsFile = AppSharedData.applicationWidgets.File2Widgets[key];
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is started for file " + key);
                        foreach (CodeWidget rootWidgetCtor in widgetsFile.RootWidgetCtors.Values)
                        {
                            // Each root starts its own top-down pass; its children are reached
                            // through the recursion inside ApplyMatchWidget, not by this loop.
                            ApplyMatchWidget(rootWidgetCtor);
                        }
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed for file " + key);
                    }
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Applying matches for all code widgets is completed.");
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Analysing the risky references is started.");
                    // Runs only after every tree is applied, because the margin analysis reads the
                    // TargetBoxType and MatchedData those passes leave behind.
                    AnalyzeRiskyReferences();
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Analysing the risky references is completed.");
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Convertion process is completed succefully.");
                }
                else
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Code widgets are empty. Hence no conversion happened.");
                }
                if (orphoneDataWidgets != null && orphoneDataWidgets.Count > 0)
                {
                    UnMatchedXMLWidgets unMatchedXmlWidgets = new UnMatchedXMLWidgets();
                    StringBuilder sb = new StringBuilder();
                    // Tracks the screen prefix of the last written widget, so a "\\" header line
                    // is written only when the prefix changes. Example: paths "frmA-box1",
                    // "frmA-lbl2", "frmB-btn1" give one header for frmA and one for frmB. Orphans
                    // are listed in tree-walk order, so widgets of one screen arrive together.
                    string currentScreenID = "";
                    foreach(WidgetData dataWidget in orphoneDataWidgets)
                    {
                        // A path without '-' leaves the current header in place. Such a widget is
                        // listed under the last screen seen, or under no header if none came
                        // before.
                        if(!string.IsNullOrEmpty(dataWidget.Path) && dataWidget.Path.Contains("-"))
                        {
                            if (currentScreenID != dataWidget.Path.Split(new char[] { '-' })[0])
                            {
                                currentScreenID = dataWidget.Path.Split(new char[] { '-' })[0];
                                sb.Append(@"\\" + currentScreenID);
                                sb.AppendLine();
                            }
                        }
                        sb.Append(unMatchedXmlWidgets.Parse(dataWidget));
                        sb.AppendLine();
                    }
                    // Written only when orphans exist; with none, the shared text keeps whatever
                    // value it already had.
                    AppSharedData.UnMatchedXMLData = sb.ToString();
                }
                else
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Error, "All XML widgets are used. Hence no unmatcheddata.txt file is created");
                }
            }
            catch (Exception ex)
            {
                // Any exception from matching, applying or the orphan report lands here; changes
                // already made to the shared widgets stay in place.
                isConvertSuccessful = false;
                Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Convertion process is failed with exceptions " + ex.Message);
            }
            return isConvertSuccessful;
        }

        /// <summary>
        /// Fills the Analysis text of each shared risky reference by its Type: "margin",
        /// "containerHeight" or "containerHeightReference". Types are compared exactly and
        /// case-sensitively, and references of any other type are not touched. An exception stops
        /// the pass, so references not yet reached keep no analysis.
        /// </summary>
        public void AnalyzeRiskyReferences()
        {
            try
            {
                List<RiskyReference> allMarginRiskyReferences = AppSharedData.AllRiskyReferences.Where(x => x.Type == "margin").ToList();
                foreach (RiskyReference marginRiskyWidget in allMarginRiskyReferences)
                {
                    if (marginRiskyWidget.widget != null)
                    {
                        CodeWidget codeWidget = marginRiskyWidget.widget;
                        // In an HV flex parent the margin can be turned directly into left, top,
                        // right and bottom assignments.
                        if (codeWidget.TargetBoxType == BoxType.EachBoxAsHVFlex)
                        {
                            string[] resultValue = marginRiskyWidget.Value.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            if (resultValue.Length == 4)
                            {
                                // The unit suffix follows the widget's margin unit: "dp" for pixel
                                // margins, "%" otherwise.
                                if (codeWidget.marginInPixel)
                                {
                                    marginRiskyWidget.Analysis = "Setting below code might solve the issue.\n" + marginRiskyWidget.Reference + ".left=" + resultValue[0] + "dp;" + marginRiskyWidget.Reference + ".top=" + resultValue[1] + "dp;" + marginRiskyWidget.Reference + ".right=" + resultValue[2] + "dp;" + marginRiskyWidget.Reference + ".bottom=" + resultValue[3] + "dp;";
                                }
                                else
                                {
                                    marginRiskyWidget.Analysis = "Setting below code might solve the issue.\n" + marginRiskyWidget.Reference + ".left=" + resultValue[0] + "%;\n" + marginRiskyWidget.Reference + ".top=" + resultValue[1] + "%;\n" + marginRiskyWidget.Reference + ".right=" + resultValue[2] + "%;\n" + marginRiskyWidget.Reference + ".bottom=" + resultValue[3] + "%;";
                                }
                            }
                        }
                        else
                        {
                            // For other box types the suggestion lists the measured left positions
                            // that varied; VaryingLefts of 10 and 20 produce "10,20,". A matched
                            // widget with no varying lefts gets no Analysis.
                            if(marginRiskyWidget.widget.MatchedData!=null)
                            {
                                if(marginRiskyWidget.widget.MatchedData.VaryingLefts.Count>0)
                                {
                                    string analysis = "Try setting any of the below values as left to widget " + marginRiskyWidget.WidgetID +"\n";
                                    foreach(double vLeft in marginRiskyWidget.widget.MatchedData.VaryingLefts)
                                    {
                                        analysis = analysis + vLeft.ToString() + ",";
                                    }
                                    marginRiskyWidget.Analysis = analysis;
                                }
                            }
                            else
                            {
                                marginRiskyWidget.Analysis = "I am sorry as I am unable to suggest anything here for widget " + marginRiskyWidget.WidgetID;
                            }
                        }
                    }
                    else
                    {
                        // A null widget means the reference was not tied to a code widget, so only
                        // generic advice is given.
                        marginRiskyWidget.Analysis = "Unable to find widget with id " + marginRiskyWidget.WidgetID + ".\nFind the widget on your own and try to set left, right, top and bottom if that widget is placed inside a Horizontal flow flex.";
                    }
                }
                List<RiskyReference> allContainerHeightRiskyReferences = AppSharedData.AllRiskyReferences.Where(x => x.Type == "containerHeight").ToList();
                foreach (RiskyReference containerHeightRiskyWidget in allContainerHeightRiskyReferences)
                {
                    if (containerHeightRiskyWidget.widget != null)
                    {
                        // The stored Value is copied unchanged into a height assignment on the
                        // reference.
                        containerHeightRiskyWidget.Analysis = "Setting below code might solve the issue.\n" + containerHeightRiskyWidget.Reference + ".height=" + containerHeightRiskyWidget.Value + ";";
                    }
                    else
                    {
                        containerHeightRiskyWidget.Analysis = "Unable to find widget with id " + containerHeightRiskyWidget.WidgetID + ".\nFind the widget on your own and try to set left, right, top and bottom if that widget is placed inside a Horizontal flow flex.";
                    }
                }
                // These references get a fixed note, whether or not a widget was found.
                List<RiskyReference> allContainerHeightReferenceRiskyReferences = AppSharedData.AllRiskyReferences.Where(x => x.Type == "containerHeightReference").ToList();
                foreach (RiskyReference containerHeightReferenceRiskyWidget in allContainerHeightReferenceRiskyReferences)
                {
                    containerHeightReferenceRiskyWidget.Analysis = "I hope you can safely ignore this code since this will not impact anything on UI";
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Entry point for one root. Units come first, because InitializeForMatch makes each child
        /// inherit its parent's unit. The whole tree must then be initialized (box type, removal,
        /// flex flags, new parents) before ApplyMatch, which reads those flags on parents and
        /// children alike.
        /// </summary>
        public void ApplyMatchWidget(CodeWidget codeWidget)
        {
            SetUnit2CodeWidget(codeWidget);
            InitializeForMatch(codeWidget);
            ApplyMatch(codeWidget);
        }

        /// <summary>
        /// Pairs source files with root data widgets, matches the widget trees inside each pair,
        /// tries the unpaired files' constructors against leftover roots, and finally records every
        /// data widget still unmatched. The order matters. unMatchedRootWidgets must be complete
        /// before FindBestMatch or FindMatchInTemplates consult it, and orphans can only be
        /// gathered after all matching is done.
        /// </summary>
        private void FindMatchingWidgets()
        {

            foreach (string codeFilePath in AppSharedData.applicationWidgets.File2Widgets.Keys)
            {
                bool isMatched = false;
                foreach (WidgetData dataWidget in AppSharedData.widgetData.AllWidgets)
                {
                    // The comparison is case-insensitive, and the first root that fits wins.
                    // Example: "C:\app\forms\frmLogin.js" pairs with root ID "FRMLOGIN".
                    if (codeFilePath.ToLower().EndsWith(dataWidget.ID.ToLower() + ".js") || codeFilePath.ToLower().EndsWith(dataWidget.ID.ToLower() + ".kl"))
                    {
                        // When a backslash is present, the bare file name must equal the ID plus
                        // extension exactly. So "C:\app\myfrmLogin.js" does not pair with
                        // "frmLogin" even though it ends with it. Paths without a backslash rely
                        // on the suffix test alone.
                        if (codeFilePath.Contains("\\"))
                        {
                            string widgetFileName = codeFilePath.Substring(codeFilePath.LastIndexOf("\\") + 1);
                            if (!widgetFileName.ToLower().Equals(dataWidget.ID.ToLower() + ".js") && !widgetFileName.ToLower().Equals(dataWidget.ID.ToLower() + ".kl")) continue;
                        }
                        codeFile2RootMap.Add(codeFilePath, dataWidget);
                        isMatched = true;
                        break;
                    }
                }
                if (!isMatched)
                    unMatchedSourceFiles.Add(codeFilePath);
            }
            // Roots that are not a value in the map become the template pool for
            // FindMatchInTemplates.
            foreach (WidgetData dataWidget in AppSharedData.widgetData.AllWidgets)
            {
                if (!codeFile2RootMap.ContainsValue(dataWidget))
                {
                    unMatchedRootWidgets.Add(dataWidget);
                }
            }
            if (codeFile2RootMap.Count > 0)
            {
                foreach (string codeFilePath in codeFile2RootMap.Keys)
                {
                    WidgetData rootDataWidget = codeFile2RootMap[codeFilePath];
                    WidgetsFile widgetsFile = AppSharedData.applicationWidgets.File2Widgets[codeFilePath];
                    foreach (CodeWidget codeWidget in widgetsFile.RootWidgetCtors.Values)
                    {
                        // The file's root constructor is tried first against the root data widget
                        // itself. If the ID or parent check fails, the same ID is searched
                        // anywhere under the root and matched there, which covers screens nested
                        // inside the data root.
                        if (!FindBestMatch(codeWidget, rootDataWidget))
                        {
                            WidgetData screenDataWidget = GetChildDataWidgetByID(codeWidget.ID, rootDataWidget, true);
                            if (screenDataWidget != null)
                            {
                                FindBestMatch(codeWidget, screenDataWidget);
                            }
                        }
                    }
                }
            }
            // Constructors of unpaired files can still match a leftover root or one of its direct
            // children.
            foreach (string templateFilePath in unMatchedSourceFiles)
            {
                WidgetsFile widgetsFile = AppSharedData.applicationWidgets.File2Widgets[templateFilePath];
                foreach (CodeWidget codeWidget in widgetsFile.AllWidgetCtors)
                {
                    FindMatchInTemplates(codeWidget);
                }
            }

            // Walks every data tree, not just the unmatched roots, because children of matched
            // parents can stay unmatched.
            foreach (WidgetData dataWidget in AppSharedData.widgetData.AllWidgets)
            {
                GetAllOrphonWidgets(dataWidget);
            }
        }

        /// <summary>
        /// Recursively adds each unmatched data widget once; the Contains check stops duplicates
        /// when trees are walked again. A Box whose direct parent is a SegmentedUI is never
        /// reported, but its children are still visited.
        /// </summary>
        private void GetAllOrphonWidgets(WidgetData dataWidget)
        {
            if (!orphoneDataWidgets.Contains(dataWidget) && !dataWidget.IsMatched)
            {
                if (dataWidget.Parent != null && dataWidget.Parent.Type == "kony.ui.SegmentedUI" && dataWidget.Type == "kony.ui.Box")
                {

                }
                else
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Matching source code widget is not found for data widget " + dataWidget.ID);
                    orphoneDataWidgets.Add(dataWidget);
                }
            }
            // Recurses whether or not this widget was reported, so unmatched descendants of
            // matched widgets are found too.
            if (dataWidget.Children.Count > 0)
            {
                foreach (WidgetData childWidget in dataWidget.Children)
                {
                    GetAllOrphonWidgets(childWidget);
                }
            }
        }

        /// <summary>
        /// Matches a code widget to a data widget with the same ID, then recurses through both
        /// trees. Returns whether the code widget now has MatchedData; a differing ID changes
        /// nothing and only reports an earlier match. On success the data widget is marked matched
        /// and its children are ordered. Unmatched children on either side are then sent to the
        /// template searches.
        /// </summary>
        public bool FindBestMatch(CodeWidget codeWidget, WidgetData dataWidget)
        {

            // Null on either side matches nothing. The recursive calls depend on this, because
            // lookups return null when a child is missing.
            if (codeWidget == null || dataWidget == null)
                return false;

            if (codeWidget.ID == dataWidget.ID)
            {
                // Widgets not flagged for conversion are never matched. Forms whose old layout is
                // already FlexContainer are not matched either.
                if (!codeWidget.IsConversionRequired)
                    return false;

                if (!string.IsNullOrEmpty(codeWidget.OldLayoutType) && codeWidget.IsForm && codeWidget.OldLayoutType == "FlexContainer")
                {
                    return false;
                }
                //Data and widget midth should match. This is how we confirm the hierarchy is also same. Hence hierarchy is respected.
                if (codeWidget.Parent == null)
                {
                    if (!codeWidget.IsForm)
                        System.Diagnostics.Debug.WriteLine("**** Parent is null " + codeWidget.ID);
                }
                else
                {
                    // For non-template data the hierarchy must agree: the second-to-last '-'
                    // segment of the path, with '>' removed, must equal the code parent's ID.
                    // Template data and paths without '-' skip this check.
                    if (!dataWidget.IsTemplate())
                    {
                        if (!string.IsNullOrEmpty(dataWidget.Path) && dataWidget.Path.Contains("-"))
                        {
                            try
                            {
                                // Number of '-' segments. Example: "frmHome-hbox1-lbl1" has three,
                                // so parentID is "hbox1", and a code widget parented by "vbox2" is
                                // rejected.
                                int parts = dataWidget.Path.Split(new char[] { '-' }).Count();
                                string parentID = dataWidget.Path.Split(new char[] { '-' })[parts - 2].Replace(">", "");
                                if (parentID != codeWidget.Parent.ID)
                                {
                                    System.Diagnostics.Debug.WriteLine("**** Parent is not matched " + parentID + "," + codeWidget.Parent.ID);
                                    return false;
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                // The pair is recorded before the children are matched, so the recursive calls and
                // the later stages all see it.
                codeWidget.MatchedData = dataWidget;
                // The data widget's child order is set with the code widget's horizontal flag
                // before any child lookup.
                dataWidget.SortList(codeWidget.IsHorizontalContainer);
                dataWidget.IsMatched = true;
                int childCount = codeWidget.Children.Count;
                int dChildCount = dataWidget.Children.Count;
                for (int i = 0; i < childCount; i++)
                {
                    bool isChildMatched = false;
                    // Children are looked up by ID among direct data children only, so the order
                    // of code children and data children need not agree.
                    WidgetData dChild = GetChildDataWidgetByID(codeWidget.Children[i].ID, dataWidget);
                    if (dChild != null)
                    {
                        if (FindBestMatch(codeWidget.Children[i], dChild))
                        {
                            isChildMatched = true;
                        }
                    }
                    if (!isChildMatched)
                    {
                        // For segments the child ID is also searched recursively, because segment
                        // rows can sit deeper in the data tree.
                        if (codeWidget.IsSegment)
                        {
                            WidgetData nestedChild = GetChildDataWidgetByID(codeWidget.Children[i].ID, dataWidget, true);
                            if (nestedChild != null)
                            {
                                if (FindBestMatch(codeWidget.Children[i], nestedChild))
                                {
                                    isChildMatched = true;
                                }
                            }
                        }
                    }
                }

                // When the data side has more children, each still-unmatched data child is flagged
                // MayBeTemplate. It is then looked up by ID in every unpaired file marked as a
                // template file. Equal child counts trigger neither this search nor the one below.
                if (dChildCount > childCount)
                {
                    for (int i = 0; i < dChildCount; i++)
                    {
                        if (!dataWidget.Children[i].IsMatched)
                        {
                            dataWidget.Children[i].MayBeTemplate = true;
                            foreach (string templateFilePath in unMatchedSourceFiles)
                            {
                                WidgetsFile widgetsFile = AppSharedData.applicationWidgets.File2Widgets[templateFilePath];
                                if (widgetsFile.IsTemplateFile)
                                {
                                    FindBestMatch(dataWidget.Children[i], widgetsFile);
                                }
                            }
                        }
                    }
                }
                else if (childCount > dChildCount)
                {
                    // When the code side has more children, each unmatched code child is tried
                    // against the leftover roots and their direct children.
                    for (int i = 0; i < childCount; i++)
                    {
                        if (codeWidget.Children[i].MatchedData != null)
                        {
                            continue;
                        }
                        FindMatchInTemplates(codeWidget.Children[i]);
                    }
                }

            }
            // Also true when the IDs differed but the widget was already matched by an earlier
            // call.
            return codeWidget.MatchedData != null;
        }

        /// <summary>
        /// Tries a code widget against each leftover root and, if the root fails, against that
        /// root's direct children, stopping at the first success. Returns true at once for an
        /// already matched widget and false when the pool is empty.
        /// </summary>
        private bool FindMatchInTemplates(CodeWidget codeWidget)
        {
            if (codeWidget.MatchedData != null)
                return true;
            bool isMatched = false;
            foreach (WidgetData rootDataWidget in unMatchedRootWidgets)
            {
                if (FindBestMatch(codeWidget, rootDataWidget))
                {
                    isMatched = true;
                }
                else
                {
                    foreach (WidgetData screenDataWidget in rootDataWidget.Children)
                    {
                        if (FindBestMatch(codeWidget, screenDataWidget))
                        {
                            isMatched = true;
                            break;
                        }
                    }
                }
                if (isMatched)
                {
                    break;
                }
            }
            return isMatched;
        }

        /// <summary>
        /// Returns the first data child with the given ID. The recursive search is depth-first:
        /// each child is compared before its own subtree is searched, and a whole earlier subtree
        /// is searched before later siblings. Example: children [A, X] where A contains X; a
        /// recursive search for X returns the X inside A. A null parent, no children or no hit
        /// gives null.
        /// </summary>
        public WidgetData GetChildDataWidgetByID(string id, WidgetData parentDataWidget, bool recursive = false)
        {
            if (parentDataWidget != null && parentDataWidget.Children.Count > 0)
            {
                foreach (WidgetData dWidget in parentDataWidget.Children)
                {
                    if (dWidget.ID == id)
                        return dWidget;
                    if (recursive)
                    {
                        WidgetData nestedWidget = GetChildDataWidgetByID(id, dWidget, recursive);
                        if (nestedWidget != null)
                            return nestedWidget;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds out the conversion candidate/cadidates (matches with the same property widget ID).
        /// </summary>
        /// <param name="dataWidget"></param>
        /// <param name="recentFoundFileWidgets"></param>
        public void FindBestMatch(WidgetData dataWidget, WidgetsFile recentFoundFileWidgets)
        {
            Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Finding a match widget in source code for data widget " + dataWidget.ID);

            CodeWidget codeWidget = null;

            if (recentFoundFileWidgets != null)
            {
                // Only the first constructor with this ID in the file is considered. A file
                // without one leaves the data widget unmatched.
                codeWidget = recentFoundFileWidgets.AllWidgetCtors.Find(tempWidget => tempWidget.ID == dataWidget.ID);

                if (codeWidget != null)
                {
                    FindBestMatch(codeWidget, dataWidget);
                }
            }
        }

        /// <summary>
        /// Returns the first root data widget whose ID equals the file's fileName exactly
        /// (case-sensitive, no extension removed), or null.
        /// </summary>
        private WidgetData GetDataWidgetsInFile(JSFile widgetInJSFile)
        {
            string file = widgetInJSFile.fileName;
            if (AppSharedData.widgetData != null)
            {
                foreach (WidgetData widget in AppSharedData.widgetData.AllWidgets)
                {
                    if (widget.ID == file)
                    {
                        return widget;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the TargetBoxType that ApplyBoxLayout, SetBoxRemoved and ApplyMatchWidget read
        /// later. Unmatched widgets take the box setting, with Auto turned into HV flex. Matched
        /// forms and containers start at free-form and switch to HV flex when measured positions
        /// varied or a child box sits at a non-zero position. Other matched widgets copy their new
        /// or original parent's choice, already decided because InitializeForMatch runs top-down.
        /// </summary>
        private void SetTargetBoxType(CodeWidget codeWidget)
        {
            if (codeWidget == null)
                return;

            WidgetData matchData = codeWidget.MatchedData;
            if (matchData == null)
            {
                if (AppSettings.Settings.BoxConvertionType == BoxType.Auto)
                {
                    codeWidget.TargetBoxType = BoxType.EachBoxAsHVFlex;
                }
                else
                {
                    codeWidget.TargetBoxType = AppSettings.Settings.BoxConvertionType;
                }
            }
            else
            {
                // Free-form is the starting point for matched widgets. Each check below can only
                // move the choice to HV flex, never back.
                BoxType boxType = BoxType.EachBoxAsFreeFormFlex;
                if (codeWidget.IsForm)
                {
                    // Under Auto, a form becomes HV flex as soon as one direct data child has
                    // varying tops.
                    if (AppSettings.Settings.FormConvertionType == FormType.FLex_VerticalForm)
                        boxType = BoxType.EachBoxAsHVFlex;
                    else if (AppSettings.Settings.FormConvertionType == FormType.Auto && matchData!=null)
                    {
                        foreach (WidgetData child in matchData.Children)
                        {
                            if (child.VaryingTops.Count > 0)
                            {
                                boxType = BoxType.EachBoxAsHVFlex;
                                break;
                            }
                        }
                    }
                    if(boxType!= BoxType.EachBoxAsHVFlex)
                    {
                        foreach (CodeWidget childWidget in codeWidget.Children)
                        {
                            // Any box or tab child with a BoxPosition other than "0" forces HV
                            // flex; an empty BoxPosition is ignored.
                            if(childWidget.IsBoxOrTab && !string.IsNullOrEmpty(childWidget.BoxPosition))
                            {
                                if (childWidget.BoxPosition != "0")
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                            // Under Auto with convertApplicationEvenWhenFailed set, an unmatched
                            // Renderer child also forces HV flex.
                            if(childWidget.Renderer && childWidget.MatchedData==null)
                            {
                                if (AppSettings.Settings.FormConvertionType == FormType.Auto && AppSettings.Settings.convertApplicationEvenWhenFailed)
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                        }
                    }

                    codeWidget.TargetBoxType = boxType;
                }
                else if (codeWidget.IsChildContainer)
                {
                    // Any BoxConvertionType other than HV flex or Auto leaves the container at
                    // free-form, unless the child checks below change it.
                    if (AppSettings.Settings.BoxConvertionType == BoxType.EachBoxAsHVFlex)
                        boxType = BoxType.EachBoxAsHVFlex;
                    else if (AppSettings.Settings.BoxConvertionType == BoxType.Auto)
                    {
                        WidgetData data = matchData;
                        // For segments the varying data comes from the first data child whose ID
                        // starts with the segment's ID. If no child fits, or there are no
                        // children, the matched widget itself is used.
                        if(codeWidget.IsSegment && matchData.Children.Count>0)
                        {
                            data = matchData.Children.Find(x=>x.ID.StartsWith(codeWidget.ID));
                            if (data == null)
                                data = matchData;
                        }
                        // Horizontal containers look at the data children's varying lefts and
                        // vertical ones at varying tops. A container that is neither stays
                        // free-form at this step.
                        if (codeWidget.IsHorizontalContainer)
                        {
                            foreach (WidgetData child in data.Children)
                            {
                                if (child.VaryingLefts.Count > 0)
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                        }
                        else if (codeWidget.IsVerticalContainer)
                        {
                            foreach (WidgetData child in data.Children)
                            {
                                if (child.VaryingTops.Count > 0)
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                        }
                    }
                    if (boxType != BoxType.EachBoxAsHVFlex)
                    {
                        foreach (CodeWidget childWidget in codeWidget.Children)
                        {
                            if (childWidget.IsBoxOrTab && !string.IsNullOrEmpty(childWidget.BoxPosition))
                            {
                                if (childWidget.BoxPosition != "0")
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                            if (childWidget.Renderer && childWidget.MatchedData == null)
                            {
                                if (AppSettings.Settings.BoxConvertionType == BoxType.Auto && AppSettings.Settings.convertApplicationEvenWhenFailed)
                                {
                                    boxType = BoxType.EachBoxAsHVFlex;
                                    break;
                                }
                            }
                        }
                    }

                    codeWidget.TargetBoxType = boxType;
                }
                else
                {
                    // A matched leaf with neither kind of parent keeps whatever TargetBoxType it
                    // already had.
                    if (codeWidget.NewParent != null)
                    {
                        codeWidget.TargetBoxType = codeWidget.NewParent.TargetBoxType;
                    }
                    else if (codeWidget.Parent != null)
                    {
                        codeWidget.TargetBoxType = codeWidget.Parent.TargetBoxType;
                    }
                }

            }
        }

        /// <summary>
        /// Fills empty position and size properties of unmatched children from their box margins
        /// and alignment. These are Left, Right, Top, Bottom, Width, Height, CenterX and CenterY.
        /// Each changed property's unit is recorded in ChangedProps only once. Properties that
        /// already hold a value, and children with MatchedData, are left alone. Horizontal
        /// containers are handled only when adherePercentageStrictly and
        /// marginsIncludedInWidgetContainerWeight are both set; vertical containers always are.
        /// </summary>
        private void ApplyBoxLayout(CodeWidget codeWidget)
        {
            // Removed boxes leave their children's properties unchanged here.
            if (codeWidget.IsRemoved)
                return;
            if (codeWidget.IsHorizontalContainer)
            {
                if (AppSettings.Settings.adherePercentageStrictly && AppSettings.Settings.marginsIncludedInWidgetContainerWeight)
                {
                    if (codeWidget.IsPercentBox != null && codeWidget.IsPercentBox.Value)
                    {
                        // First pass over the children: adds up their container weights and checks
                        // whether every child expands horizontally.
                        bool hExpandOnAllChildren = true;
                        double totalWeight = 0.0;
                        foreach (CodeWidget child in codeWidget.Children)
                        {
                            if (child.containerWeight != null)
                            {
                                totalWeight = totalWeight + child.containerWeight.Value;
                            }
                            if (child.hExpand == null || !child.hExpand.Value)
                            {
                                hExpandOnAllChildren = false;
                            }
                            else
                            {
                                // An unmatched expanding child with percentage margins and a
                                // weight gets width = weight minus both margins. Weight 50 with
                                // left 5 and right 3 gives Width "42".
                                if (child.MatchedData == null && child.hExpand != null && child.hExpand.Value)
                                {
                                    if (!child.MarginInPixel)
                                    {
                                        if (child.containerWeight != null)
                                        {
                                            if (string.IsNullOrEmpty(child.Width))
                                            {
                                                double val = child.containerWeight.Value - child.Margin.Right - child.Margin.Left;
                                                child.Width = val.ToString();
                                                if (!child.ChangedProps.ContainsKey("Width"))
                                                {
                                                    child.ChangedProps.Add("Width", DefaultUnit.PERCENTAGE);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        //hack for weights
                        if (totalWeight < 100)
                        {
                            // Weights are treated as summing to at least 100, so a row with
                            // weights 30 and 40 still measures right offsets against 100.
                            totalWeight = 100;
                        }
                        // Free-form rows are positioned cumulatively, so they are walked in new
                        // order, then old order. Flow rows keep their current order.
                        List<CodeWidget> localChildren = new List<CodeWidget>(codeWidget.Children);
                        if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                        {
                            localChildren = codeWidget.Children.OrderBy(x => x.NewIndex).ThenBy(x => x.OldIndex).ToList();
                        }
                        double currentWeight = 0.0;
                        // Free-form example with percentage margins: weights 40 and 60, each with
                        // left margin 2 and right margin 3, total 100. The first child gets Left 2
                        // and Right 100-(0+40-3)=63, then currentWeight becomes 40. The second
                        // gets Left 42 and Right 100-(40+60-3)=3. In HV flex the raw margins are
                        // used and currentWeight never advances.
                        if (hExpandOnAllChildren)
                        {
                            foreach (CodeWidget child in localChildren)
                            {
                                DefaultUnit defaultUnit = DefaultUnit.DP;
                                if (child.MarginInPixel)
                                {
                                    defaultUnit = DefaultUnit.DP;
                                }
                                else
                                {
                                    defaultUnit = DefaultUnit.PERCENTAGE;
                                }
                                if (string.IsNullOrEmpty(child.Left))
                                {
                                    double val = child.Margin.Left;
                                    if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                                    {
                                        if (defaultUnit == DefaultUnit.PERCENTAGE)
                                        {
                                            val = val + currentWeight;
                                        }
                                    }
                                    // Free-form children with pixel margins get no Left or Right
                                    // here. HV flex children get them in either unit.
                                    if (codeWidget.TargetBoxType == BoxType.EachBoxAsHVFlex || defaultUnit == DefaultUnit.PERCENTAGE)
                                    {
                                        if (child.MatchedData == null)
                                        {
                                            child.Left = val.ToString();
                                            if (!child.ChangedProps.ContainsKey("Left"))
                                            {
                                                child.ChangedProps.Add("Left", defaultUnit);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //No hard coded left 
                                    }
                                }
                                if (string.IsNullOrEmpty(child.Right))
                                {
                                    double val = child.Margin.Right;
                                    if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                                    {
                                        if (defaultUnit == DefaultUnit.PERCENTAGE)
                                        {
                                            // currentWeight still excludes this child at this
                                            // point; it advances only after both sides are set.
                                            val = totalWeight - (currentWeight + child.containerWeight.Value - child.Margin.Right);
                                        }
                                    }
                                    if (codeWidget.TargetBoxType == BoxType.EachBoxAsHVFlex || defaultUnit == DefaultUnit.PERCENTAGE)
                                    {
                                        if (child.MatchedData == null)
                                        {
                                            child.Right = val.ToString();
                                            if (!child.ChangedProps.ContainsKey("Right"))
                                            {
                                                child.ChangedProps.Add("Right", defaultUnit);
                                            }
                                        }
                                    }
                                }
                                if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                                {
                                    if (child.containerWeight != null)
                                    {
                                        currentWeight = currentWeight + child.containerWeight.Value;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //There might be chance of buttons or some other widget with main width.. So lets consider that too
                            if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                            {
                                // Without full expansion, free-form percentage children are placed
                                // by alignment inside their weight slot. A centered child sits at
                                // slot start + left margin + half the rest: start 40, weight 60,
                                // margins 2 and 4 give CenterX 40+2+27=69. Right-aligned children
                                // use the right formula above, and left-aligned ones get slot
                                // start plus left margin.
                                foreach (CodeWidget child in localChildren)
                                {
                                    if (child.containerWeight != null)
                                    {
                                        if (!child.MarginInPixel)
                                        {
                                            if (child.IsHorizontallyCenterAligned)
                                            {
                                                double centerX = currentWeight + child.Margin.Left + (child.containerWeight.Value - (child.Margin.Left + child.Margin.Right)) / 2;
                                                if (string.IsNullOrEmpty(child.CenterX))
                                                {
                                                    if (child.MatchedData == null)
                                                    {
                                                        child.CenterX = centerX.ToString();
                                                        if (!child.ChangedProps.ContainsKey("Center X"))
                                                        {
                                                            child.ChangedProps.Add("Center X", DefaultUnit.PERCENTAGE);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (child.IsRightAligned)
                                            {
                                                if (string.IsNullOrEmpty(child.Right))
                                                {
                                                    double right = totalWeight - (currentWeight + child.containerWeight.Value - child.Margin.Right);
                                                    if (child.MatchedData == null)
                                                    {
                                                        child.Right = right.ToString();
                                                        if (!child.ChangedProps.ContainsKey("Right"))
                                                        {
                                                            child.ChangedProps.Add("Right", DefaultUnit.PERCENTAGE);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (child.IsLeftAligned)
                                            {
                                                if (string.IsNullOrEmpty(child.Left))
                                                {
                                                    if (child.MatchedData == null)
                                                    {
                                                        double left = currentWeight + child.Margin.Left;
                                                        child.Left = left.ToString();
                                                        if (!child.ChangedProps.ContainsKey("Left"))
                                                        {
                                                            child.ChangedProps.Add("Left", DefaultUnit.PERCENTAGE);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The slot start advances for every weighted child,
                                        // including pixel-margin children that were not
                                        // positioned.
                                        currentWeight = currentWeight + child.containerWeight.Value;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the strict settings are on but the box is not a percent
                        // box. Unmatched children get their margins directly. In HV flex that is
                        // both Left and Right; otherwise only the first child's Left and the last
                        // child's Right, so a single child gets just Left.
                        for (int i = 0; i < codeWidget.Children.Count; i++)
                        {
                            CodeWidget child = codeWidget.Children[i];
                            if (child.MatchedData != null)
                            {

                            }
                            else
                            {
                                DefaultUnit defaultUnit = DefaultUnit.DP;
                                if (child.MarginInPixel)
                                {
                                    defaultUnit = DefaultUnit.DP;
                                }
                                else
                                {
                                    defaultUnit = DefaultUnit.PERCENTAGE;
                                }
                                if (codeWidget.TargetBoxType == BoxType.EachBoxAsHVFlex)
                                {
                                    if (string.IsNullOrEmpty(child.Left))
                                    {
                                        child.Left = child.Margin.Left.ToString();
                                        if (!child.ChangedProps.ContainsKey("Left"))
                                        {
                                            child.ChangedProps.Add("Left", defaultUnit);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(child.Right))
                                    {
                                        child.Right = child.Margin.Right.ToString();
                                        if (!child.ChangedProps.ContainsKey("Right"))
                                        {
                                            child.ChangedProps.Add("Right", defaultUnit);
                                        }
                                    }
                                }
                                else
                                {
                                    if (i == 0)
                                    {
                                        if (string.IsNullOrEmpty(child.Left))
                                        {
                                            child.Left = child.Margin.Left.ToString();
                                            if (!child.ChangedProps.ContainsKey("Left"))
                                            {
                                                child.ChangedProps.Add("Left", defaultUnit);
                                            }
                                        }
                                    }
                                    else if (i == codeWidget.Children.Count - 1)
                                        if (string.IsNullOrEmpty(child.Right))
                                        {
                                            child.Right = child.Margin.Right.ToString();
                                            if (!child.ChangedProps.ContainsKey("Right"))
                                            {
                                                child.ChangedProps.Add("Right", defaultUnit);
                                            }
                                        }
                                }
                            }

                        }
                    }
                    // Vertical placement within the row runs for every horizontal container that
                    // passed the strict-settings test, whether it is a percent box or not.
                    for (int i = 0; i < codeWidget.Children.Count; i++)
                    {
                        CodeWidget child = codeWidget.Children[i];
                        if (child.MatchedData != null)
                        {

                        }
                        else
                        {
                            if (!child.MarginInPixel)
                            {
                                // With percentage margins, an expanding child gets Top, Bottom and
                                // Height = 100 minus both margins; margins 5 and 10 give Height
                                // 85.
                                if (child.vExpand != null && child.vExpand.Value)
                                {
                                    if (string.IsNullOrEmpty(child.Top))
                                    {
                                        child.Top = child.Margin.Top.ToString();
                                        if (!child.ChangedProps.ContainsKey("Top"))
                                        {
                                            child.ChangedProps.Add("Top", DefaultUnit.PERCENTAGE);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(child.Bottom))
                                    {
                                        child.Bottom = child.Margin.Bottom.ToString();
                                        if (!child.ChangedProps.ContainsKey("Bottom"))
                                        {
                                            child.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(child.Height))
                                    {
                                        child.Height = (100 - child.Margin.Top - child.Margin.Bottom).ToString();
                                        if (!child.ChangedProps.ContainsKey("Height"))
                                        {
                                            child.ChangedProps.Add("Height", DefaultUnit.PERCENTAGE);
                                        }
                                    }
                                }
                                else
                                {
                                    if (child.IsVerticallyCenterAligned)
                                    {
                                        // CenterY sits at the top margin plus half the remaining
                                        // space; margins 10 and 20 give 10+35=45.
                                        double val = child.Margin.Top + (100 - (child.Margin.Top + child.Margin.Bottom)) / 2;
                                        if (string.IsNullOrEmpty(child.CenterY))
                                        {
                                            child.CenterY = val.ToString();
                                            if (!child.ChangedProps.ContainsKey("Center Y"))
                                            {
                                                child.ChangedProps.Add("Center Y", DefaultUnit.PERCENTAGE);
                                            }
                                        }
                                    }
                                    else if (child.IsTopAligned)
                                    {
                                        if (string.IsNullOrEmpty(child.Top))
                                        {
                                            child.Top = child.Margin.Top.ToString();
                                            if (!child.ChangedProps.ContainsKey("Top"))
                                            {
                                                child.ChangedProps.Add("Top", DefaultUnit.PERCENTAGE);
                                            }
                                        }
                                    }
                                    else if (child.IsBottomAligned)
                                    {
                                        if (string.IsNullOrEmpty(child.Bottom))
                                        {
                                            child.Bottom = child.Margin.Bottom.ToString();
                                            if (!child.ChangedProps.ContainsKey("Bottom"))
                                            {
                                                child.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Pixel-margin children get Top and Bottom in DP but no computed
                                // Height, and are never centered.
                                if (child.vExpand != null && child.vExpand.Value)
                                {
                                    if (string.IsNullOrEmpty(child.Top))
                                    {
                                        child.Top = child.Margin.Top.ToString();
                                        if (!child.ChangedProps.ContainsKey("Top"))
                                        {
                                            child.ChangedProps.Add("Top", DefaultUnit.DP);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(child.Bottom))
                                    {
                                        child.Bottom = child.Margin.Bottom.ToString();
                                        if (!child.ChangedProps.ContainsKey("Bottom"))
                                        {
                                            child.ChangedProps.Add("Bottom", DefaultUnit.DP);
                                        }
                                    }
                                }
                                else
                                {
                                    if (child.IsTopAligned)
                                    {
                                        if (string.IsNullOrEmpty(child.Top))
                                        {
                                            child.Top = child.Margin.Top.ToString();
                                            if (!child.ChangedProps.ContainsKey("Top"))
                                            {
                                                child.ChangedProps.Add("Top", DefaultUnit.DP);
                                            }
                                        }
                                    }
                                    else if (child.IsBottomAligned)
                                        if (string.IsNullOrEmpty(child.Bottom))
                                        {
                                            child.Bottom = child.Margin.Bottom.ToString();
                                            if (!child.ChangedProps.ContainsKey("Bottom"))
                                            {
                                                child.ChangedProps.Add("Bottom", DefaultUnit.DP);
                                            }
                                        }
                                }
                            }
                        }
                    }
                }

            }
            // A separate test, not an else branch: vertical containers are handled here with no
            // settings flags required.
            if (codeWidget.IsVerticalContainer)
            {
                for (int i = 0; i < codeWidget.Children.Count; i++)
                {
                    CodeWidget child = codeWidget.Children[i];
                    if (child.MatchedData != null)
                    {

                    }
                    else
                    {
                        DefaultUnit defaultUnit = DefaultUnit.DP;
                        if (child.MarginInPixel)
                        {
                            defaultUnit = DefaultUnit.DP;
                        }
                        else
                        {
                            defaultUnit = DefaultUnit.PERCENTAGE;
                        }
                        // An expanding child gets Width = 100 minus both margins only when its
                        // margins are percentages (10 and 15 give 75). It also gets Left and Right
                        // from its margins in its own unit.
                        if (child.hExpand != null && child.hExpand.Value)
                        {
                            if (!child.MarginInPixel)
                            {
                                if (string.IsNullOrEmpty(child.Width))
                                {
                                    child.Width = (100 - child.Margin.Right - child.Margin.Left).ToString();
                                    if (!child.ChangedProps.ContainsKey("Width"))
                                    {
                                        child.ChangedProps.Add("Width", defaultUnit);
                                    }
                                }
                            }
                            if (string.IsNullOrEmpty(child.Left))
                            {
                                child.Left = child.Margin.Left.ToString();
                                if (!child.ChangedProps.ContainsKey("Left"))
                                {
                                    child.ChangedProps.Add("Left", defaultUnit);
                                }
                            }
                            if (string.IsNullOrEmpty(child.Right))
                            {
                                child.Right = child.Margin.Right.ToString();
                                if (!child.ChangedProps.ContainsKey("Right"))
                                {
                                    child.ChangedProps.Add("Right", defaultUnit);
                                }
                            }
                        }
                        else
                        {
                            // Centering is computed only for percentage margins: CenterX is the
                            // left margin plus half the remaining width, so 10 and 30 give
                            // 10+30=40.
                            if (child.IsHorizontallyCenterAligned)
                            {
                                if (!child.MarginInPixel)
                                {
                                    double val = child.Margin.Left + (100 - (child.Margin.Left + child.Margin.Right)) / 2;
                                    if (string.IsNullOrEmpty(child.CenterX))
                                    {
                                        child.CenterX = val.ToString();
                                        if (!child.ChangedProps.ContainsKey("Center X"))
                                        {
                                            child.ChangedProps.Add("Center X", defaultUnit);
                                        }
                                    }
                                }
                            }
                            else if (child.IsRightAligned)
                            {
                                if (string.IsNullOrEmpty(child.Right))
                                {
                                    child.Right = child.Margin.Right.ToString();
                                    if (!child.ChangedProps.ContainsKey("Right"))
                                    {
                                        child.ChangedProps.Add("Right", defaultUnit);
                                    }
                                }
                            }
                            else if (child.IsLeftAligned)
                            {
                                if (string.IsNullOrEmpty(child.Left))
                                {
                                    child.Left = child.Margin.Left.ToString();
                                    if (!child.ChangedProps.ContainsKey("Left"))
                                    {
                                        child.ChangedProps.Add("Left", defaultUnit);
                                    }
                                }
                            }
                        }
                        // In HV flex columns every unmatched child gets Top and Bottom. Otherwise
                        // only the first child's Top and the last child's Bottom are set.
                        if (codeWidget.TargetBoxType == BoxType.EachBoxAsHVFlex)
                        {
                            if (string.IsNullOrEmpty(child.Top))
                            {
                                child.Top = child.Margin.Top.ToString();
                                if (!child.ChangedProps.ContainsKey("Top"))
                                {
                                    child.ChangedProps.Add("Top", defaultUnit);
                                }
                            }
                            if (string.IsNullOrEmpty(child.Bottom))
                            {
                                child.Bottom = child.Margin.Bottom.ToString();
                                if (!child.ChangedProps.ContainsKey("Bottom"))
                                {
                                    child.ChangedProps.Add("Bottom", defaultUnit);
                                }

                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                if (string.IsNullOrEmpty(child.Top))
                                {
                                    child.Top = child.Margin.Top.ToString();
                                    if (!child.ChangedProps.ContainsKey("Top"))
                                    {
                                        child.ChangedProps.Add("Top", defaultUnit);
                                    }
                                }
                            }
                            else if (i == codeWidget.Children.Count - 1)
                                if (string.IsNullOrEmpty(child.Bottom))
                                {
                                    child.Bottom = child.Margin.Bottom.ToString();
                                    if (!child.ChangedProps.ContainsKey("Bottom"))
                                    {
                                        child.ChangedProps.Add("Bottom", defaultUnit);
                                    }
                                }
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Prepares a widget and then, recursively, its whole subtree before ApplyMatch runs. The
        /// order inside is fixed: SetBoxRemoved reads the box type, so the type comes first, and
        /// IsFlex is computed after removal is decided. Children run after their parent, so they
        /// read its finished flags.
        /// </summary>
        private void InitializeForMatch(CodeWidget codeWidget)
        {
            SetTargetBoxType(codeWidget);
            // Only XmlWidget instances can be removed, and only when removeUnnecessaryBoxes is on.
            if (AppSettings.Settings.removeUnnecessaryBoxes && codeWidget is XmlWidget)
            {
                SetBoxRemoved(codeWidget);
            }
            // Containers become flex unless IsTemplateAsFlex rejects them. Forms become flex
            // unless the form setting is plain Form.
            codeWidget.IsFlex = (codeWidget.IsChildContainer && IsTemplateAsFlex(codeWidget)) || (codeWidget.IsForm && AppSettings.Settings.FormConvertionType != FormType.Form);
            codeWidget.ResetValues();
            Utils.SetIndexOfCodeWidget(codeWidget);
            foreach (CodeWidget child in codeWidget.Children)
            {
                // The child's unit is inherited here, before this pass assigns the child's
                // NewParent below.
                SetUnit2CodeWidget(child);
                // Children of a removed box are lifted to the nearest kept ancestor: the removed
                // box's own NewParent if it was itself lifted, else its Parent. They become flex
                // children when that ancestor is flex, so a chain of removed boxes collapses onto
                // one container.
                if (codeWidget.IsRemoved)
                {
                    if (codeWidget.NewParent != null)
                    {
                        if (codeWidget.NewParent.IsFlex)
                            child.IsFlexChild = true;
                        child.NewParent = codeWidget.NewParent;
                    }
                    else
                    {
                        if (codeWidget.Parent.IsFlex)
                            child.IsFlexChild = true;
                        child.NewParent = codeWidget.Parent;
                    }
                }
                else
                {
                    if (codeWidget.IsFlex)
                        child.IsFlexChild = true;
                }
                InitializeForMatch(child);
            }
        }

        /// <summary>
        /// Computes frames top-down. A parent's ApplyBoxLayout fills its children's positions
        /// before those children reach CalculateFrame. Removed widgets get no frame of their own,
        /// but their children are still processed.
        /// </summary>
        private void ApplyMatch(CodeWidget codeWidget)
        {
            WidgetData matchData = codeWidget.MatchedData;
            if (!codeWidget.IsRemoved)
            {
                FrameManager framer = null;
                // The platform names "android" and "tabRCAndroid" select AndroidFrameManager;
                // every other platform uses the base FrameManager. A new manager is created and
                // disposed for each widget.
                if(AppSettings.Settings.PlatformSettings.Name=="android" || AppSettings.Settings.PlatformSettings.Name== "tabRCAndroid")
                {
                    framer = new AndroidFrameManager();
                }
                else
                   framer = new FrameManager();
                // Screen size comes from the shared data widget set, so that set must be loaded
                // even for widgets without a match.
                framer.ScreenHeight = AppSharedData.widgetData.ScreenHeight;
                framer.ScreenWidth = AppSharedData.widgetData.ScreenWidth;
                framer.codeWidget = codeWidget;
                framer.parentJSWidget = codeWidget.Parent;
                framer.newParentCodeWidget = codeWidget.NewParent;
                // Unmatched widgets are framed without any data widget on the manager.
                if (matchData != null)
                {
                    // A positive threshold lets the matched data adjust its varying values before
                    // framing; zero or less skips this step.
                    if (AppSettings.Settings.differenceThresholdValue > 0)
                    {
                        matchData.ReadjustVaryingData(AppSettings.Settings.differenceThresholdValue);
                    }
                    framer.dataWidget = matchData;
                    framer.parentDataWidget = matchData.Parent;
                }
                // Lays out this widget's children, not the widget itself, and only when
                // respectBoxLayout is on.
                if (AppSettings.Settings.respectBoxLayout)
                {
                    ApplyBoxLayout(codeWidget);
                }
                // The base ApplyMatchWidget always returns true, so this log is written only if an
                // override returns false.
                if (!ApplyMatchWidget(framer))
                {
                    Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Appplying the match is failed though it found a match or" + matchData.ID + ".");
                }
                framer.Dispose();
            }
            foreach (CodeWidget child in codeWidget.Children)
            {
                ApplyMatch(child);
            }
        }

        /// <summary>
        /// Returns true unless the matched data carries a header, footer, segment-template,
        /// tab-template or popup marker (or its child variant) whose matching "AsFlex" setting is
        /// off. The first such property decides. Unmatched widgets and widgets without properties
        /// always count as flex-capable.
        /// </summary>
        private bool IsTemplateAsFlex(CodeWidget codeWidget)
        {
            bool result = true;
            WidgetData matchData = codeWidget.MatchedData;
            if (matchData != null)
            {
                if (matchData.Properties != null && matchData.Properties.Count > 0)
                {
                    foreach (Property prop in matchData.Properties)
                    {
                        if (prop.Key == "IsHeader" || prop.Key == "IsHeaderChild")
                        {
                            if (!AppSettings.Settings.headerTemplateAsFlex)
                            {
                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is a header or header child");
                                result = false;
                                break;
                            }
                        }
                        else if (prop.Key == "IsFooter" || prop.Key == "IsFooterChild")
                        {
                            if (!AppSettings.Settings.footerTemplateAsFlex)
                            {
                                result = false;
                                break;
                            }
                        }
                        else if (prop.Key == "IsSegmentTemplate" || prop.Key == "IsSegmentTemplateChild")
                        {
                            if (!AppSettings.Settings.segUITemplateAsFlex)
                            {
                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is a footer or footer child");

                                result = false;
                                break;
                            }

                        }
                        else if (prop.Key == "IsTabTemplate" || prop.Key == "IsTabTemplateChild")
                        {
                            if (!AppSettings.Settings.tabTemplateAsFlex)
                            {
                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is a Tab or Tab child");

                                result = false;
                                break;
                            }

                        }
                        else if (prop.Key == "IsPopup" || prop.Key == "IsPopupChild")
                        {
                            if (!AppSettings.Settings.popupTemplateAsFlex)
                            {
                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is a Popup or popup child");
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Box and tab widgets take their unit from convert2Percentages. Others inherit it from the
        /// new parent if lifted, then from the original parent; a root without either falls back to
        /// the setting. A parent's unit must therefore be set before its children's.
        /// </summary>
        private void SetUnit2CodeWidget(CodeWidget codeWidget)
        {
            CodeWidget parent = codeWidget.Parent;
            CodeWidget newParent = codeWidget.NewParent;
            if (codeWidget.IsBoxOrTab)
            {
                codeWidget.Unit = AppSettings.Settings.convert2Percentages ? DefaultUnit.PERCENTAGE : DefaultUnit.DP;
            }
            else if (newParent != null)
            {
                codeWidget.Unit = newParent.Unit;
            }
            else if (parent != null)
            {
                codeWidget.Unit = parent.Unit;
            }
            else
            {
                codeWidget.Unit = AppSettings.Settings.convert2Percentages ? DefaultUnit.PERCENTAGE : DefaultUnit.DP;
            }
        }

        /// <summary>
        /// Computes the frame first, then gives flex widgets a new scroll direction, layout type,
        /// unit and widget type. Non-flex widgets only get their frame. This version always returns
        /// true.
        /// </summary>
        protected virtual bool ApplyMatchWidget(FrameManager framer)
        {
            CodeWidget codeWidget = framer.codeWidget;
            if (codeWidget.IsFlex)
            {
                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " will be converted to flex.");
            }
            else
            {
                Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " will NOT be converted to flex.");
            }
            framer.CalculateFrame();
            if (codeWidget.IsFlex)
            {
                // Only widgets that had a scroll direction and are not already FlexScrollContainer
                // get it mapped to the flex equivalent. If none of the four flags is set, it stays
                // unset.
                if (!string.IsNullOrEmpty(codeWidget.OldScrollDirection) && codeWidget.Type != "FlexScrollContainer")
                {
                    if (codeWidget.IsSCROLLBOX_SCROLL_HORIZONTAL)
                    {
                        codeWidget.NewScrollDirection = "kony.flex.SCROLL_HORIZONTAL";

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "scrollDirection is set to kony.flex.SCROLL_HORIZONTAL for " + codeWidget.ID);
                    }
                    else if (codeWidget.IsSCROLLBOX_SCROLL_VERTICAL)
                    {
                        codeWidget.NewScrollDirection = "kony.flex.SCROLL_VERTICAL";

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "scrollDirection is set to kony.flex.SCROLL_VERTICAL for " + codeWidget.ID);
                    }
                    else if (codeWidget.IsSCROLLBOX_SCROLL_BOTH)
                    {
                        codeWidget.NewScrollDirection = "kony.flex.SCROLL_BOTH";

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "scrollDirection is set to kony.flex.SCROLL_BOTH for " + codeWidget.ID);
                    }
                    else if (codeWidget.IsSCROLLBOX_SCROLL_NONE)
                    {
                        codeWidget.NewScrollDirection = "kony.flex.SCROLL_NONE";

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "scrollDirection is set to kony.flex.SCROLL_NONE for " + codeWidget.ID);
                    }
                }
                if (codeWidget.IsContainer)
                {
                    // Widgets already of a flex type keep their layout type. Others get free-form
                    // for free-form targets, horizontal flow for non-form horizontal containers,
                    // and vertical flow for everything else, including every form.
                    if (codeWidget.Type != "FlexContainer" && codeWidget.Type != "FlexScrollContainer")
                    {
                        if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                        {
                            codeWidget.NewLayoutType = "kony.flex.FREE_FORM";

                            Logger.Log(MessageSourceType.Conversion, MessageType.Information, "layoutType is set to kony.flex.FREE_FORM for " + codeWidget.ID);

                        }
                        else
                        {
                            if (codeWidget.IsHorizontalContainer && !codeWidget.IsForm)
                            {
                                codeWidget.NewLayoutType = "kony.flex.FLOW_HORIZONTAL";

                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "layoutType is set to kony.flex.FLOW_HORIZONTAL for " + codeWidget.ID);
                            }
                            else
                            {
                                codeWidget.NewLayoutType = "kony.flex.FLOW_VERTICAL";

                                Logger.Log(MessageSourceType.Conversion, MessageType.Information, "layoutType is set to kony.flex.FLOW_VERTICAL for " + codeWidget.ID);
                            }
                        }
                    }
                    // Flex containers take their unit from convert2Percentages here, overriding
                    // any unit inherited in SetUnit2CodeWidget.
                    if (AppSettings.Settings.convert2Percentages)
                    {
                        codeWidget.Unit = DefaultUnit.PERCENTAGE;

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is now % based flex instead of box");
                    }
                    else
                    {
                        codeWidget.Unit = DefaultUnit.DP;

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, codeWidget.ID + " is now DP based flex instead of box");
                    }
                }
                // The new type follows the old kind: box to FlexContainer, scroll box to
                // FlexScrollContainer, form to FlexForm. Other widgets keep their type.
                if (codeWidget.IsBox)
                {
                    codeWidget.NewType = "kony.ui.FlexContainer";
                }
                else if (codeWidget.IsScrollBox)
                {
                    codeWidget.NewType = "kony.ui.FlexScrollContainer";

                }
                else if (codeWidget.IsForm)
                {
                    codeWidget.NewType = "kony.ui.FlexForm";
                }
            }

            return true;
        }

        /// <summary>
        /// Marks a matched box as removed, so InitializeForMatch lifts its children to its parent.
        /// Every condition must hold. The parent is a flex box, tab or form targeted as free-form,
        /// and the box itself is free-form. It has no OnClick, Skin or FocusSkin, and its data is
        /// not a template. Finally, HasReferences must return true, which it does only when no
        /// "ID.member" reference to the box was found.
        /// </summary>
        protected void SetBoxRemoved(CodeWidget codeWidget)
        {
            if (codeWidget == null)
                return;
            WidgetData matchData = codeWidget.MatchedData;
            if (codeWidget.IsBox && matchData != null)
            {
                if (codeWidget.Parent != null)
                {
                    if (codeWidget.Parent.IsFlex &&
                        (codeWidget.Parent.IsBoxOrTab || codeWidget.Parent.IsForm) && (codeWidget.Parent.TargetBoxType == BoxType.EachBoxAsFreeFormFlex))
                    {
                        if (codeWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                        {
                            if (string.IsNullOrEmpty(codeWidget.OnClick))
                            {
                                if (string.IsNullOrEmpty(codeWidget.Skin) && string.IsNullOrEmpty(codeWidget.FocusSkin))
                                {
                                    if (!matchData.IsTemplate())
                                    {
                                        if (HasReferences(codeWidget))
                                        {
                                            codeWidget.IsRemoved = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// True on the first regex match in the text; null or empty text gives false.
        /// </summary>
        private bool SearchReferenceInContent(string ctorDeclaration, System.Text.RegularExpressions.Regex referenceRegex)
        {
            if (!string.IsNullOrEmpty(ctorDeclaration))
            {
                System.Text.RegularExpressions.MatchCollection matches = referenceRegex.Matches(ctorDeclaration);
                if (matches.Count > 0)
                {
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        if (match.Success)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as any cached kl snippet or JS source file contains the widget ID
        /// followed by a dot and an identifier, and true otherwise. Example: ID "hbox1" is found in
        /// "hbox1.isVisible". The kl snippets are searched from memory first; JS files are read
        /// from disk on every call.
        /// </summary>
        private bool HasReferences(CodeWidget codeWidget)
        {
            // The pattern has no anchors, so for ID "hbox1" it also matches inside a longer name
            // such as "myhbox1.text".
            string pattern = "" + codeWidget.ID + "\\." + "[0-9a-zA-Z_]+";
            System.Text.RegularExpressions.Regex referenceRegex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Multiline);
            //Optimzing this. Already we have read klfiles. Hence stotre them in memory and refer them instead of reading them again and again.
            if (AppSharedData.AllSnippetsInKlFiles.Count > 0)
            {
                foreach (string ctorDeclaration in AppSharedData.AllSnippetsInKlFiles)
                {
                    if (SearchReferenceInContent(ctorDeclaration, referenceRegex))
                        return false;
                }
            }
            if (AppSharedData.applicationWidgets!=null && AppSharedData.applicationWidgets.File2Widgets.Count > 0)
            {
                try
                {
                    // Only files loaded as JSFile are scanned, using their full path on disk.
                    IEnumerable<WidgetsFile> files = AppSharedData.applicationWidgets.File2Widgets.Values.Where(x => x is JSFile);
                    foreach (WidgetsFile fileWidgets in files)
                    {
                        string content = File.ReadAllText(fileWidgets.fileFullPath);
                        if (SearchReferenceInContent(content, referenceRegex))
                            return false;
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
            // Reached only when no source searched here mentions the ID as an object with a
            // member.
            return true;
        }
    }
}

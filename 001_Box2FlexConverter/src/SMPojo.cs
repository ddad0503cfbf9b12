/*
 * Loads a form stored as a directory of JSON files, one per widget, and writes it back converted.
 * LoadSMDir reads the root form file, turning its JSON into XML with the framework's JSON reader.
 * GetNodeInfo then follows each id listed under children to its own file, recursively building an
 * XmlWidget tree and filling the inherited AllWidgetCtors list and the allImpDataOfWidget records.
 * LoadSMDir also decides from layouttype and the template lists in AppSharedData whether the form
 * is converted at all, returning false to skip it. SaveFile relies on that loaded state: it
 * serializes every collected widget with JSONUtil, rewrites segment template ids and adds tab pane
 * ids before writing.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System;
using System.Xml;
using System.Windows;
using Box2FlexConverter;
using Newtonsoft.Json.Linq;
using AppSettings = Box2FlexConverter.AppSettings;

namespace Box2FlexConverter
{
    /// <summary>
    /// One record per child widget file found while loading. SaveFile looks records up by file name
    /// to decide where a tab or nested widget is written.
    /// </summary>
    public class WidgetIndData
    {
        public string widgetPath = string.Empty;
        public string Id = string.Empty;
        public string Type = string.Empty;
        public string widgetFileName = string.Empty;
        public string parentWidgetId = string.Empty;
        public string parentWidgetType = string.Empty;
        public string parentWidgetFileName = string.Empty;
        public string parentWidgetFilePath = string.Empty;
        /// <summary>
        /// True when the widget was loaded from a subdirectory or its parent is a Tab or TabPane.
        /// </summary>
        public bool parentIsTaborTabPane = false;

        public WidgetIndData(string widgetpath, string id, string type, string widgetfilename, string parentwidgetfilepath, string parentwidgetid, string parentwidgettype, string parentwidgetfilename, bool parentistabOrtabpane)
        {
            widgetPath = widgetpath;
            Id = id;
            Type = type;
            widgetFileName = widgetfilename;
            parentWidgetFilePath = parentwidgetfilepath;
            parentWidgetId = parentwidgetid;
            parentWidgetType = parentwidgettype;
            parentWidgetFileName = parentwidgetfilename;
            parentIsTaborTabPane = parentistabOrtabpane;
        }
    }

	#region SMParser
	public class SMDirParser : WidgetsFile
	{
		public XmlWidget RootNode { get; set; }

        public KLFileType FileType
        {
            get { return fileType; }
        }
        
        /// <summary>
        /// Holds the root form's document after LoadSMDir; each child file is read into its own
        /// document.
        /// </summary>
        private XmlDocument XMLdoc = null;                

		/// <summary>
		/// Stays FORM_MODE until LoadSMDir parses wType.
		/// </summary>
		private KLFileType fileType = KLFileType.FORM_MODE;

		private DirectoryInfo smDirInfo;

		/// <summary>
		/// File name of the root form JSON, joined with the directory path to locate that file.
		/// </summary>
		private string FormName = string.Empty;

        public SMDirParser(DirectoryInfo smDirInfo, string formName) : base(smDirInfo)
        {
            this.smDirInfo = smDirInfo;
            this.FormName = formName;
        }

		/// <summary>
		/// Any type containing Form maps to FORM_MODE, exactly Popup maps to POPUP_MODE, and
		/// everything else falls back to FORM_MODE. For example, Form2 and Tab both give FORM_MODE.
		/// A null argument throws from Contains.
		/// </summary>
		public static KLFileType ParseType(string fileType)
		{
			var type = KLFileType.FORM_MODE;
			if (fileType.Contains("Form"))
			{
				type = KLFileType.FORM_MODE;
			}
			else
			{
				switch (fileType)
				{
					case "Form": type = KLFileType.FORM_MODE; break;
					case "Popup": type = KLFileType.POPUP_MODE; break;
				}
			}
			return type;
		}
        /// <summary>
        /// Returns true only when the form was read and is due for conversion. False means it was
        /// either skipped by the rules below or failed to load.
        /// </summary>
        internal bool LoadSMDir()
        {
            bool result = true;
            XMLdoc = new XmlDocument();
            try
            {
                var formFilePath = Path.Combine(smDirInfo.FullName, FormName);
                // In command-line mode no dialog is shown. A missing file then falls through to
                // ReadAllBytes, whose exception is caught below, logging a warning and returning
                // false.
                if (!File.Exists(formFilePath) && AppSettings.CommandLineArgs == null)
                {
                    MessageBox.Show("File doesn't exist. Please chose a valid Lordevel form file.");
                    return false;
                }
                byte[] buffer = File.ReadAllBytes(formFilePath);
                // The JSON reader maps the file onto an XML infoset whose element names are the
                // JSON keys, so top-level keys such as wType and layouttype become child elements
                // of the first node. Max quotas lift the reader's size limits.
                XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(buffer, XmlDictionaryReaderQuotas.Max);
                reader.Read();
                XMLdoc.LoadXml(reader.ReadOuterXml());
                var childrenList = XMLdoc.ChildNodes;
                // A file without wType throws here and is reported as invalid JSON.
                string type = childrenList[0].SelectSingleNode("wType").InnerText;


                XmlNode layoutNode = childrenList[0].SelectSingleNode("layouttype");
                if (layoutNode != null)
                {

                    string layoutTypeStr = layoutNode.InnerText;

                    // Any layouttype other than 0 leads to the form being skipped, unless one of
                    // the exceptions below applies.
                    if (layoutTypeStr != "0" || layoutTypeStr == "FlexContainer")
                    {
                        bool shallConvert = true;
                        // With Is90FlexApp set, a form listed in MandatoryFormsTobeUpdate is kept,
                        // and so is a template whose root FlexContainer id is in
                        // TemplatesTobeCloned. Without Is90FlexApp, such a form is always skipped.
                        if (AppSettings.Settings.Is90FlexApp)
                        {
                            // If it is a Mandatory form, always convert and replace it in the result directory
                            if (AppSharedData.MandatoryFormsTobeUpdate != null && AppSharedData.MandatoryFormsTobeUpdate.Contains(childrenList[0].SelectSingleNode("id").InnerText))
                            {
                                shallConvert = false;
                            }
                            // For Other forms , follow as per normal flow
                            else if (IsTemplateFile && AppSharedData.TemplatesTobeCloned != null)
                            {
                                // The tree is built here only to inspect the root container; it is
                                // built again after the layout checks.
                                RootNode = GetNodeInfo(childrenList[0]);
                                if (RootNode != null && RootNode.Children.Count > 0)
                                {
                                    CodeWidget rootContainer = RootNode.Children[0];
                                    if (rootContainer.Type == "FlexContainer")
                                    {
                                        if (AppSharedData.TemplatesTobeCloned.Contains(rootContainer.ID))
                                        {
                                            shallConvert = false;
                                        }
                                    }
                                }
                            }
                        }
                        if (shallConvert)
                            return false;
                    }

                }
                
                // fileType comes from the root file's wType. The root is appended to
                // AllWidgetCtors only after GetNodeInfo has appended all its descendants, each of
                // them after its own children.
                fileType = ParseType(type);
                RootNode = GetNodeInfo(childrenList[0]);
                AllWidgetCtors.Add(RootNode);
                InitializeRootNodes();

                GetIsTemplateFile();
                
                // Template files whose root container is a FlexContainer are skipped unless the
                // app is Is90FlexApp and that container is marked to be cloned.
                if (IsTemplateFile && RootNode.Children.Count > 0)
                {
                    CodeWidget rootContainer = RootNode.Children[0];
                    if (rootContainer.Type == "FlexContainer")
                    {
                        bool shallConvert = true;
                        if (AppSettings.Settings.Is90FlexApp && AppSharedData.TemplatesTobeCloned != null)
                        {
                            if (AppSharedData.TemplatesTobeCloned.Contains(rootContainer.ID))
                            {
                                shallConvert = false;
                            }
                        }
                        if (shallConvert)
                            return false;
                    }
                }
                RootNode.SetIsConversionRequired(); 
                result = true;
            }
            catch (Exception ex)
            {
                // Every exception during loading ends here, so a bad child file makes the whole
                // form load return false.
                Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Warning, "The JSON file is invalid " + fileFullPath);
                result = false;
            }
            return result;
        }
		/// <summary>
		/// Builds an SMXmlWidget for the node, then loads each listed child from id.json under the
		/// current widgetPath and recurses into it. Children of a TabPane with id tp1 are read from
		/// the __tp1__ subdirectory, and that subdirectory is passed down as widgetPath so their
		/// descendants are found there too. Any exception returns null. Because the parent then
		/// uses that null child, a failure at any depth makes every enclosing call return null.
		/// </summary>
		public XmlWidget GetNodeInfo(XmlNode node, string widgetPath = "")
		{
			try
			{
				SMXmlWidget Widget = new SMXmlWidget(node);
				Widget.Initialize();

				// The JSON children array becomes an element with one child per entry, and each
				// entry's text is a widget id naming a file in the same folder.
				var childrenList = node.SelectNodes("children/*");
				for (int i = 0; i < childrenList.Count; i++)
				{
					var fileName = childrenList[i].InnerText + ".json";
					// This is the parent's type, read again for each child.
					var widgetType = node.SelectSingleNode("wType").InnerText;
					string id = string.Empty;
					string path = Path.Combine(smDirInfo.FullName,widgetPath, fileName);
					if (widgetType == "TabPane")
					{
						id = "__" + node.SelectSingleNode("id").InnerText + "__";
						path = Path.Combine(smDirInfo.FullName, id, fileName);
					}
					// In interactive mode a missing child file is reported and skipped, which
					// leaves a gap in the OldIndex values.
					if (!File.Exists(path) && AppSettings.CommandLineArgs == null)
					{
						MessageBox.Show("File doesn't exist. Please chose a valid Lordevel form file.");
						continue;
					}
					XmlDocument doc = new XmlDocument();
					byte[] buffer = File.ReadAllBytes(path);
					XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(buffer, XmlDictionaryReaderQuotas.Max);
					reader.Read();
					doc.LoadXml(reader.ReadOuterXml());
					var cNodeList = doc.ChildNodes;

					var childWidget = widgetType == "TabPane" ? GetNodeInfo(cNodeList[0], id) : GetNodeInfo(cNodeList[0], widgetPath);
					// OldIndex is the child's position in the parent's children list, counting
					// skipped entries.
					childWidget.OldIndex = i;
					Widget.AddChild(childWidget);
					childWidget.SetParent(Widget);
					AllWidgetCtors.Add(childWidget);

                    // All widgetIndData
                    allImpDataOfWidget.Add(new WidgetIndData(path, childWidget.ID, childWidget.Type, fileName, Path.Combine(smDirInfo.FullName, widgetPath, node.SelectSingleNode("id").InnerText + ".json"), node.SelectSingleNode("id").InnerText, widgetType, node.SelectSingleNode("id").InnerText + ".json", (widgetPath != "" || widgetType == "Tab" || widgetType == "TabPane") ? true : false));
                 }
                return Widget;
			}
			catch (Exception ex)
			{
				Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Warning, "The XML file is invalid ");
                return null;
			}

		}

		/// <summary>
		/// Writes each collected widget as id.json inside the filePath directory. Widgets recorded
		/// under a tab or subdirectory are the exception: they go back to their own relative path
		/// under jsTargetFolder\ConvertedFiles. Returns true only if every widget was written; the
		/// first exception stops the loop, logs the error and returns false.
		/// </summary>
		public bool SaveFile(string filePath)
		{
			bool result = false;
			try
			{

				// In command-line mode a missing directory is not reported here; the later write
				// throws instead and is caught below.
				if (!Directory.Exists(filePath) && AppSettings.CommandLineArgs == null)
				{
					Logger.Log(MessageSourceType.Save, MessageType.Error, "File doesn't exist. Please load a valid Lordevel form file.");
                    return result;
				}

				foreach (var child in AllWidgetCtors)
				{
					var isFileSaved = false;
					var fileName = child.ID + ".json";
					// A form with no children element gets one holding an empty array, so a
					// children entry is serialized for it.
					if (child.IsForm)
					{
						var childrenNode = ((XmlWidget)child).XmlNode.SelectSingleNode("children");
						if (childrenNode == null)
						{
							var newchilds = "<children>[]</children>";
							using (XmlTextReader sourceReader = new XmlTextReader(new StringReader(newchilds)))
							{
								var xmlNode = ((XmlWidget)child).XmlNode.OwnerDocument.ReadNode(sourceReader);
								((XmlWidget)child).XmlNode.AppendChild(xmlNode);
							}
						}
					}
					string nodeTextToSave = ((XmlWidget)child).XmlNode.InnerXml;
					// A null text stops the whole save and returns false without logging.
					if (nodeTextToSave == null)
						return false;
                    bool ignoreLayoutType = false;
                    bool ignoreSkin = false;
                    try
                    {
                        // Inside the templates output folder, forms drop layouttype and skin, and
                        // the widget whose file name matches the folder name drops skin. Example:
                        // a filePath ending in \seg1.sm yields seg1 once the separator, spaces and
                        // .sm are removed, so seg1.json matches.
                        if (filePath.Contains(AppSettings.Settings.jsTargetFolder + "\\ConvertedFiles\\templates"))
                        {
                            string nodeType = ((XmlWidget)child).XmlNode.SelectSingleNode("wType").InnerText;

                            if (nodeType.Contains("Form"))
                            {
                                ignoreLayoutType = true;
                                ignoreSkin = true;
                            }
                            else
                            {
                                try
                                {
                                    string actualfileName = filePath.Substring(filePath.LastIndexOf(Path.DirectorySeparatorChar));
                                    actualfileName = actualfileName.Replace(Path.DirectorySeparatorChar, ' ').Trim();
                                    actualfileName = actualfileName.Replace(".sm", "");

                                    if (actualfileName + ".json" == fileName)
                                    {
                                        ignoreSkin = true;
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch
                    {
                    }
                    string convertedString = JSONUtil.ConvertNodeToJSONString(((XmlWidget)child).XmlNode, ignoreLayoutType, ignoreSkin);
                    
                    #region ID Changing in Templating mode.

                    // For a cloned template segment carrying both KUIDs, sectionHeaderTemplateId
                    // and rowTemplateId are replaced with the new KUIDs, and each swap is recorded
                    // in KUIDHelper under the new KUID. A missing id or template name clears the
                    // matching KUID on the widget instead. A parse failure leaves convertedString
                    // as JSONUtil produced it.
                    if (AppSharedData.ClonedTemplates != null)
                    {
                        if (child.IsSegment)
                        {
                            if (!string.IsNullOrEmpty(child.sectionTemplateKUID) && !string.IsNullOrEmpty(child.rowTemplateKUID))
                            {
                                try
                                {
                                    JObject jsonObj = JObject.Parse(convertedString);
                                    JToken widgetToken = jsonObj["sectionHeaderTemplateId"];
                                    string strSectionId = "";
                                    string strRowId = "";
                                    if (widgetToken != null && !string.IsNullOrEmpty(widgetToken.ToString()))
                                    {
                                        JToken strToken = jsonObj["sectionheadertemplate"];
                                        if (strToken != null)
                                        {
                                            // ToString on a string token gives its raw text
                                            // without quotes, which is used below as a search
                                            // string.
                                            strSectionId = strToken.ToString();
                                            jsonObj["sectionHeaderTemplateId"] = child.sectionTemplateKUID;
                                            KUIDHelper.addKUIDToDictionary(widgetToken.ToString(), child.sectionTemplateKUID);
                                        }
                                        else
                                        {
                                            child.sectionTemplateKUID = "";
                                        }
                                    } else
                                        child.sectionTemplateKUID = "";
                                    widgetToken = jsonObj["rowTemplateId"];
                                    if (widgetToken != null && !string.IsNullOrEmpty(widgetToken.ToString()))
                                    {
                                        JToken strToken = jsonObj["rowtemplate"];
                                        if (strToken != null)
                                        {
                                            strRowId = strToken.ToString();
                                            jsonObj["rowTemplateId"] = child.rowTemplateKUID;
                                            KUIDHelper.addKUIDToDictionary(widgetToken.ToString(), child.rowTemplateKUID);
                                        }
                                        else
                                        {
                                            child.rowTemplateKUID = "";
                                        }
                                    } else
                                        child.rowTemplateKUID = "";
                                    convertedString = jsonObj.ToString();
                                    if (!string.IsNullOrEmpty(strSectionId))
                                        convertedString = convertedString.Replace(strSectionId, strSectionId + child.formID);
                                    if (!string.IsNullOrEmpty(strRowId))
                                        convertedString = convertedString.Replace(strRowId, strRowId + child.formID);
                                }
                                catch { }
                            }
                        }
                    }

                    #endregion

                    // Finds the first record with this file name that sits under a tab or
                    // subdirectory; the match is by name only.
                    var subWidgetData = allImpDataOfWidget.Find(a=> a.widgetFileName == fileName && a.parentIsTaborTabPane == true);
                    if(subWidgetData != null)
                    {
                        // Adds tabpaneId when it is absent, taken from the folder holding the
                        // widget file with all underscores removed: a widget path ending in
                        // \__tp1__\tab1.json gives tp1. The closing brace is cut off and trailing
                        // whitespace trimmed, since an empty char array means whitespace. The
                        // entry is then appended before a new closing brace.
                        if(!convertedString.Contains("tabpaneId") && subWidgetData.widgetPath.Contains("\\"))
                        {
                            convertedString = convertedString.Substring(0, convertedString.LastIndexOf("}")).TrimEnd(new char[]{});
                            var formID = subWidgetData.widgetPath.Substring(0,subWidgetData.widgetPath.LastIndexOf("\\"));
                            if (formID.Contains("\\"))
                                formID = formID.Substring(formID.LastIndexOf("\\") + 1);
                            formID = formID.Replace("_", "");
                            convertedString = convertedString + "," + Environment.NewLine + "\"tabpaneId\": \"" + formID + "\"" + Environment.NewLine + "}";
                        }
                        isFileSaved = true;
                        // The source project path is stripped from the recorded path, and the rest
                        // is placed under jsTargetFolder\ConvertedFiles. The target folder must
                        // already exist, since WriteAllText does not create directories.
                        string filewrittingPath = AppSettings.Settings.jsTargetFolder + Path.DirectorySeparatorChar + "ConvertedFiles" + subWidgetData.widgetPath.Replace(AppSettings.Settings.sourceEclipseProjectPath,"");
                        File.WriteAllText(filewrittingPath, convertedString);
                        continue;
                    }

                    if (!isFileSaved)
						File.WriteAllText(Path.Combine(filePath, fileName), convertedString);
				}
				// Logged only after every widget has been written without an exception.
				Logger.Log(MessageSourceType.Save, MessageType.Information, "Form is successfully saved as " + filePath + ".");
				result = true;
			}
			catch (Exception ex)
			{
				Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to save form. " + filePath + " Error is " + ex.Message);
			}
			return result;
		}
	}



	#endregion

	/// <summary>
	/// Typed shape of a form file's top-level keys. Property names match the JSON keys exactly,
	/// including underscores and lowercase, so a name-based serializer can bind them.
	/// </summary>
	public class SMJSONObject
	{
		public object DNDConfig { get; set; }

		public bool _enabled_ { get; set; }

		public int[] _margin_ { get; set; }

		public int[] _padding_ { get; set; }

		public string _skin_ { get; set; }

		public string _title_ { get; set; }

		public bool addWidgetsdone { get; set; }

		public object[] allboxes { get; set; }

		public Android android { get; set; }

		public bool canUpdateUI { get; set; }

		public string[] children { get; set; }

		public int containerheightreference { get; set; }

		public int containerweight { get; set; }

		public int displayorientation { get; set; }

		public bool enabledforidletimeout { get; set; }

		public bool footeroverlap { get; set; }

		public bool headeroverlap { get; set; }

		public string id { get; set; }

		public string ide_init { get; set; }

		public object info { get; set; }

		public bool initdone { get; set; }

		public Intransitionconfig1 intransitionconfig { get; set; }

		public Iphone iphone { get; set; }

		public bool ismodal { get; set; }

		public bool isvisible { get; set; }

		public string kuid { get; set; }

		public bool margininpixel { get; set; }

		public int menuposition { get; set; }

		public string name { get; set; }

		public bool needappmenu { get; set; }

		public Outtransitionconfig2 outtransitionconfig { get; set; }

		public bool paddinginpixel { get; set; }

		public bool percent { get; set; }

		public bool restorewidgetprototypes { get; set; }

		public bool retainscrollposition { get; set; }

		public Spa spa { get; set; }

		public Spaan spaan { get; set; }

		public Spabb spabb { get; set; }

		public Spaip spaip { get; set; }

		public Spawinphone8 spawinphone8 { get; set; }

		public string templateType { get; set; }

		public string titleBarSkin { get; set; }

		public bool titlebar { get; set; }

		public int transparencybehindthepopup { get; set; }

		public int type { get; set; }

		public string wType { get; set; }

		public int widgetalignment { get; set; }

		public Winphone8 winphone8 { get; set; }
	}
}

/*
 * Loads a form file as XML, reads its mode into FileType and builds a tree of XmlWidget objects
 * from the nested children elements. Every widget is added to AllWidgetCtors, and the root is also
 * registered in RootWidgetCtors. Depending on the settings, expression texts are then scanned for
 * references or stored as snippets. SaveFile writes back the document that LoadKLFile parsed, so a
 * load must come first; otherwise XMLdoc is null, and the exception is caught and logged as a save
 * error.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;

namespace Box2FlexConverter
{
    public class KLFile : WidgetsFile
    {
        #region Properties

        public XmlWidget RootNode { get; set; }

        public KLFileType FileType
        {
            get
            {
                return fileType;
            }
        }

        private XmlDocument XMLdoc = null;
        private KLFileType fileType = KLFileType.FORM_MODE;
        #endregion

        #region Constructor
        public KLFile(FileInfo fileInfo)
            : base(fileInfo)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Registers the single root widget under its ID.
        /// </summary>
        protected override void InitializeRootNodes()
        {
            RootWidgetCtors.Add(RootNode.ID, RootNode);
            RootNode.SetIsConversionRequired();
        }

        public bool SaveFile(string filePath)
        {
            bool status = false;
            try
            {
                // Only an existing file is overwritten; a missing path is logged as an error and
                // returns false.
                if (!File.Exists(filePath))
                {
                    Logger.Log(MessageSourceType.Save, MessageType.Error, "File doesn't exist. Please load a valid Lordevel form file.");
                    return status;
                }

                var str = XMLdoc.InnerXml;
                if (str == null)
                    return false;
                File.WriteAllText(filePath, str);
                Logger.Log(MessageSourceType.Save, MessageType.Information, "Form is successfully saved as " + filePath + ".");
                status = true;
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Error, "Unable to save form. " + filePath + " Error is " + ex.Message);
            }
            return status;
        }

        public bool LoadKLFile()
        {
            bool status = false;
            // A new document is created on each call, so a reload replaces the old one even if
            // that load then fails.
            XMLdoc = new XmlDocument();
            try
            {
                if (!File.Exists(fileFullPath))
                {
                    MessageBox.Show("File doesn't exist. Please chose a valid Lordevel form file.");
                    return status;
                }
                XMLdoc.Load(fileFullPath);
                XmlNodeList xnlAll = XMLdoc.ChildNodes;
                // The second top-level node is taken as the form element. Its mode text must parse
                // as an integer, which is cast to KLFileType; a missing node or non-numeric text
                // throws and is logged as an invalid file.
                string strMode = xnlAll[1].SelectSingleNode("mode").InnerText;
                fileType = (KLFileType)int.Parse(strMode);
                RootNode = GetNodeInfo(xnlAll[1].SelectSingleNode("children"));
                // GetNodeInfo has already logged a warning when it returns null.
                if (RootNode == null)
                    return status;
                // GetNodeInfo registers only descendants, so the root is added here.
                AllWidgetCtors.Add(RootNode);
                InitializeRootNodes();
                GetIsTemplateFile();
                RootNode.SetIsConversionRequired();
                LoadAllReferences();
                status = true;                
            }
            catch (Exception)
            {
                Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Error, "The XML file is invalid " + fileFullPath);
                status = false;
            }
            return status;
        }

        private void LoadAllReferences()
        {
            var xmlNode = RootNode.XmlNode;
            if (AppSettings.Settings.searchReferencesInKLFiles || AppSettings.Settings.removeUnnecessaryBoxes)
            {
                XmlNamespaceManager nm = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
                nm.AddNamespace("xsi", xmlNode.OwnerDocument.DocumentElement.NamespaceURI);

                // The leading // searches the whole document, not just below RootNode.
                var exprList = xmlNode.SelectNodes("//evtSequence/actionList/exprMap/entry/value");
                foreach (XmlNode exprNode in exprList)
                {
                    if (AppSettings.Settings.searchReferencesInKLFiles)
                    {
                        Utils.GetAllDotReferences(exprNode.InnerText, this);
                    }

                    if (AppSettings.Settings.removeUnnecessaryBoxes)
                    {
                        AppSharedData.AllSnippetsInKlFiles.Add(exprNode.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Works recursively and returns null on any failure. A failing grandchild makes its parent
        /// throw at child.OldIndex, so a warning is logged at each ancestor level up to the root.
        /// </summary>
        private XmlWidget GetNodeInfo(XmlNode node)
        {
            try
            {               
                XmlWidget widget = new XmlWidget(node);
                widget.Initialize();
                // Only direct child elements named children are selected.
                XmlNodeList xnlAll = node.SelectNodes("children");
                for (int i = 0; i < xnlAll.Count; i++)
                {
                    XmlNode childNode = xnlAll[i];                    
                    XmlWidget child = GetNodeInfo(childNode);                   
                    // Keeps the position among siblings; the third children element gets 2.
                    child.OldIndex = i;
                    widget.AddChild(child);
                    child.SetParent(widget);
                    // A child is added only after its own descendants, so AllWidgetCtors ends up
                    // in post-order below the root.
                    AllWidgetCtors.Add(child);
                }
                return widget;

            }
            catch (Exception)
            {               
                Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Warning, "The XML file is invalid " + fileFullPath);               
                return null;
            }
        }
        #endregion
    }
}

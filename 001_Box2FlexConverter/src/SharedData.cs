/*
 * Holds process-wide static state that the converter's classes share: the parsed widget file, the
 * converter, the control spec data, the current project, and lists of references and snippets
 * gathered during a run. RiskyReference records one reference found in a file, together with its
 * widget ids and analysis, for XML output. Its links to live file and widget objects are not
 * serialized. ConversionProject groups a project's name, platform and folder paths with the
 * AppSettings instance used to convert it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Box2FlexConverter
{
    /// <summary>
    /// This class holds all engine / common static variables, so that it can be accessed
    /// across multiple classes
    /// </summary>
    public static class AppSharedData
    {
        // This is Main widget file parsed for widgets (.kl/.true files)
        public static FileParser applicationWidgets = null;
        // instance convertor object
        public static AppConverter converter = null;
        // Instance of control spec file data read from different control.properties files
        public static Framework.AppData widgetData = null;
        // Current project
        public static ConversionProject currentProject = null;
        // All risky references found
        public static List<RiskyReference> AllRiskyReferences = new List<RiskyReference>();
        // All snippets that were found
        public static List<string> AllSnippetsInKlFiles = new List<string>();
        /// <summary>
        /// These auto-properties have no initializer, so they stay null until they are assigned;
        /// the ones with internal setters can only be assigned within this assembly.
        /// </summary>
        public static MyReports AllReports {get;set;}
        public static string UnMatchedXMLData { get; set; }
        public static List<CodeWidget> ClonedTemplates { get; internal set; }
        public static List<string> ClonedTemplateFolderNames { get; internal set; }
        public static List<string> MandatoryFormsTobeUpdate { get; internal set; }
        public static List<string> TemplatesTobeCloned { get; internal set; }

    }



    /// <summary>
    /// XmlSerializer writes Index, Type, WidgetID and RootWidgetID as attributes, and Reference,
    /// Value, FileName and Analysis as child elements.
    /// </summary>
    [Serializable]
    public class RiskyReference
    {
        #region Properties

        [XmlElement]
        public string Reference { get; set; }
        [XmlElement]
        public string Value { get; set; }
        [XmlElement]
        public string FileName { get; set; }
        [XmlAttribute]
        public int Index {get;set;}
        /// <summary>
        /// Excluded from both XML and data-contract serialization, so file and widget are null on a
        /// deserialized instance.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public WidgetsFile file { get; set; }
        [XmlAttribute]
        public string Type { get; set; }
        [XmlAttribute]
        public string WidgetID { get; set; }
        [XmlAttribute]
        public string RootWidgetID { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]        
        public CodeWidget widget {get;set;}
        [XmlElement]
        public string Analysis { get; set; }
        /// <summary>
        /// A static list, so one copy is shared by every RiskyReference; XmlSerializer does not
        /// serialize static members in any case.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public static List<string> allBoxRefs = new List<string>();
        #endregion

        #region Public Methods
        /// <summary>
        /// For example, Value "x" with Type "y" gives "x:y", and a null Value with Type "y" gives
        /// ":y". If Value and Type are both null or empty, the default type name is returned.
        /// </summary>
        public override string ToString()
        {
            var str = Value;
            if (!string.IsNullOrEmpty(Type))
                str = str + ":" + Type;

            if (!string.IsNullOrEmpty(str))
                return str;
            return base.ToString();
        }

        public void InitializeAllBoxRefs()
        {
            // Once the list holds entries, later calls return at once, so the seven names are
            // added only one time across all instances.
            if (allBoxRefs.Count > 0)
                return;
            allBoxRefs.Add("margin");
            allBoxRefs.Add("hExpand");
            allBoxRefs.Add("vExpand");
            allBoxRefs.Add("containerWeight");
            allBoxRefs.Add("containerHeight");
            allBoxRefs.Add("containerHeightReference");
            allBoxRefs.Add("widgetAlignment");
        }
        #endregion
    }

    public class ConversionProject
    {
        public string ProjectName = string.Empty;
        public string PlatformName = string.Empty;
        public string WidgetDataFilePath = string.Empty;

        public string SourceEclipseProjectPath = string.Empty;
        public string ConvertedApplicationsFolder = string.Empty;
        public string LooseFilesInputFolder = string.Empty;
        public string SourceEclipseProjectName = string.Empty;
        public string NewEclipseProjectName = string.Empty;

        /// <summary>
        /// Null until assigned, so code reading a project's Settings must handle that case.
        /// </summary>
        public AppSettings Settings = null;
    }
}

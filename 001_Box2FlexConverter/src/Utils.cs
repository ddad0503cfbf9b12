using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Framework;

namespace Box2FlexConverter
{
    /// <summary>
    /// Loading and saving of the widget data files, copying of folders, and the helpers of the
    /// converter that work on the code widgets.
    /// </summary>
    public static class Utils
    {
        #region Widget data files

        /// <summary>
        /// Reads an object of the given type (Framework.AppData) from a widget data file: a .json file with
        /// the data contract JSON serializer, a .xml (or .kac) file with the XML serializer.
        /// Returns null when the file cannot be read as that type.
        /// </summary>
        public static object Load(string fileName, Type type)
        {
            // A missing file or argument gives null and throws nothing.
            if (string.IsNullOrEmpty(fileName) || type == null || !File.Exists(fileName))
                return null;

            // The format is chosen by the end of the name, case-insensitive. No dot is required.
            if (fileName.ToLower().EndsWith("json"))
            {
                try
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(type);
                        return serializer.ReadObject(fs);
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (fileName.ToLower().EndsWith("xml") || fileName.ToLower().EndsWith("kac"))
            {
                try
                {
                    // With DTD processing prohibited and no resolver, a file that declares a
                    // DOCTYPE fails to load and returns null.
                    using (TextReader reader = new StreamReader(fileName))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        XmlSerializer formatter = new XmlSerializer(type);
                        return formatter.Deserialize(xmlReader);
                    }
                }
                catch (Exception)
                {
                }
            }
            // A parse failure also lands here, so callers cannot tell a bad file from a missing
            // one.
            return null;
        }

        /// <summary>
        /// Writes an object (Framework.AppData) to a widget data file: a .json file with the data contract
        /// JSON serializer, any other file as indented XML with the XML serializer, so that Load reads it back.
        /// Returns whether the file was written.
        /// </summary>
        public static bool Save(string fileName, object obj)
        {
            if (string.IsNullOrEmpty(fileName) || obj == null)
                return false;

            try
            {
                if (fileName.ToLower().EndsWith("json"))
                {
                    // FileMode.Create truncates an existing file before writing.
                    using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
                        serializer.WriteObject(fs, obj);
                    }
                }
                else
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    // UTF-8 without a byte order mark.
                    settings.Encoding = new UTF8Encoding(false);
                    using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                    {
                        XmlSerializer serializer = new XmlSerializer(obj.GetType());
                        serializer.Serialize(writer, obj);
                    }
                }
                // On an exception the target may already be truncated or partly written, and false
                // is returned.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Folders

        /// <summary>
        /// Copies the files and the sub folders of the source folder, all the way down, into the target
        /// folder, overwriting the files already there. Returns false when something could not be copied.
        /// </summary>
        public static bool CopyDirectory(string source, string target)
        {
            try
            {
                // Creating the target does nothing when it already exists. Existing files in it
                // are overwritten below.
                Directory.CreateDirectory(target);
                foreach (string file in Directory.GetFiles(source))
                {
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
                bool result = true;
                foreach (string folder in Directory.GetDirectories(source))
                {
                    // The recursive call comes first so that every subfolder is still copied after
                    // one fails. With the operands swapped, && would skip the rest.
                    result = CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder))) && result;
                }
                return result;
            }
            catch (Exception)
            {
                // A failure at this level, such as a missing source, gives false. Files already
                // copied are left in place.
                return false;
            }
        }

        #endregion

        #region Risky references

        /// <summary>
        /// Finds in a code snippet of the file (an action of a .kl form) the references to the properties
        /// of the box layout that flex widgets do not have (widget.margin, widget.containerWeight ...,
        /// see RiskyReference.InitializeAllBoxRefs) and adds one RiskyReference for each to
        /// AppSharedData.AllRiskyReferences. The value of a reference is the text assigned to it (empty
        /// when the property is only read); a margin array [left, top, right, bottom] gives its four
        /// values joined by '.', as AppConverter.AnalyzeRiskyReferences reads them.
        /// </summary>
        public static void GetAllDotReferences(string text, WidgetsFile file)
        {
            if (string.IsNullOrEmpty(text))
                return;

            // The instance only serves to fill the shared static list.
            new RiskyReference().InitializeAllBoxRefs();
            // The longest names first, so that containerHeightReference is not read as containerHeight
            IEnumerable<string> names = RiskyReference.allBoxRefs.OrderByDescending(x => x.Length).Select(x => Regex.Escape(x));
            Regex referenceRegex = new Regex(@"(?<![\w$.])(?<ref>[A-Za-z_$][\w$]*(?:\.[A-Za-z_$][\w$]*)*)\.(?<prop>" + string.Join("|", names) + @")\b(?:\s*=(?!=)\s*(?<value>[^;\r\n]*))?");
            // Null when there is no file or the file has no root widgets.
            string fileRootID = file != null && file.RootWidgetCtors.Count > 0 ? file.RootWidgetCtors.Keys.First() : null;

            foreach (Match match in referenceRegex.Matches(text))
            {
                string reference = match.Groups["ref"].Value;
                string[] parts = reference.Split('.');
                string value = match.Groups["value"].Value.Trim();
                if (match.Groups["prop"].Value == "margin" && value.StartsWith("[") && value.EndsWith("]"))
                {
                    value = string.Join(".", value.Trim('[', ']').Split(',').Select(x => x.Trim()));
                }

                RiskyReference risky = new RiskyReference();
                risky.Reference = reference;
                risky.WidgetID = parts[parts.Length - 1];
                // The form named in the reference, else the root widget of the file
                risky.RootWidgetID = parts.Length > 1 && parts[0] != "this" ? parts[0] : (fileRootID ?? parts[0]);
                risky.Type = match.Groups["prop"].Value;
                risky.Value = value;
                risky.FileName = file != null ? file.fileFullPath : null;
                // Character offset of the match within the text.
                risky.Index = match.Index;
                risky.file = file;
                AppSharedData.AllRiskyReferences.Add(risky);
            }
        }

        #endregion

        #region Code widgets

        /// <summary>
        /// Sets the new index of each child of the code widget: its place in the order of the recorded
        /// data, that is the index of its matched data widget among the children of the data widget of the
        /// code widget (sorted by position, WidgetData.SortList). A child that has no match, or whose parent
        /// has none, keeps its old index.
        /// </summary>
        public static void SetIndexOfCodeWidget(CodeWidget codeWidget)
        {
            if (codeWidget == null)
                return;

            List<WidgetData> dataChildren = null;
            if (codeWidget.MatchedData != null)
                dataChildren = codeWidget.MatchedData.Children;

            foreach (CodeWidget child in codeWidget.Children)
            {
                int index = -1;
                if (dataChildren != null && child.MatchedData != null)
                    index = dataChildren.IndexOf(child.MatchedData);
                // A child that is not found (-1) keeps its old index.
                child.NewIndex = index >= 0 ? index : child.OldIndex;
            }
        }

        #endregion
    }
}

/*
 * Reads and writes documents with the framework serializers. Load picks a serializer from the
 * file's ending and returns null instead of throwing. SaveFinalXml writes an AppData as XML and
 * reports a failure as a message string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace XMLMerger
{
    class Utils
    {
        /// <summary>
        /// objType must be a type the chosen serializer can handle; the caller casts the result.
        /// </summary>
        public static object Load(string fileName, Type objType)
        {

            // Endings are compared in lowercase. "json" uses DataContractJsonSerializer, "xml" or
            // "kac" use XmlSerializer, and any other ending returns null.
            if (fileName.ToLower().EndsWith("json"))
            {
                try
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(objType);
                        return serializer.ReadObject(fs);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Unable to load " + fileName + " " + e.Message);
                }
            }
            else if (fileName.ToLower().EndsWith("xml") || fileName.ToLower().EndsWith("kac"))
            {
                try
                {
                    // The reader prohibits DTDs and has no resolver, so a document containing a
                    // DTD throws and is only logged.
                    using (TextReader reader = new StreamReader(fileName))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        XmlSerializer formatter = new XmlSerializer(objType);
                        return formatter.Deserialize(xmlReader);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Unable to load " + fileName + " " + e.Message);
                }
            }
            // Reached when the ending matches neither branch or when deserialization threw.
            return null;
        }
        /// <summary>
        /// Returns an empty string on success, otherwise the exception message; an existing file at
        /// filename is overwritten.
        /// </summary>
        public static string SaveFinalXml(string filename, AppData finalData)
        {
            String error = "";
            try
            {
                using (TextWriter writer = new StreamWriter(filename))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AppData));
                    serializer.Serialize(writer, finalData);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return error;
        }
    }
}

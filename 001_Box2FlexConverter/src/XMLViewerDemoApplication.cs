using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Box2FlexConverter
{
    /// <summary>
    /// Shows recorded widget data as text.
    /// </summary>
    public static class XMLViewerDemoApplication
    {
        /// <summary>
        /// The XML of a data widget (with its children), as the widget data file holds it: written by the
        /// XML serializer, indented, without the XML declaration. Empty for no widget; the reason when the
        /// widget cannot be written.
        /// </summary>
        public static string GetWidgetData2Show(Framework.WidgetData widgetData)
        {
            // With no widget the result is an empty string, not an exception.
            if (widgetData == null)
                return string.Empty;

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                using (StringWriter text = new StringWriter())
                {
                    using (XmlWriter writer = XmlWriter.Create(text, settings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Framework.WidgetData));
                        serializer.Serialize(writer, widgetData);
                    }
                    // The text is read only after the writer is disposed, because disposing
                    // flushes its buffered output into the StringWriter.
                    return text.ToString();
                }
            }
            catch (Exception ex)
            {
                // The serializer puts the detail in the inner exception, so that message is
                // appended too. Deeper levels are not added.
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += " " + ex.InnerException.Message;
                return "Unable to show the data of widget " + widgetData.ID + ": " + message;
            }
        }
    }
}

/*
 * Turns a widget XmlNode into JSON text. Newtonsoft serializes the node with its root omitted, and
 * the result is parsed into a JObject. GetNodeInfo then renders each property from the second
 * onward as a "name" : value line, and these lines are joined inside braces.
 * ConvertNodeToJSONString stores its two flags in static fields that GetNodeInfo reads, so the
 * flags are shared and keep their last values between calls. Properties listed in posAndDimensions
 * are wrapped as type/value objects, a:item becomes @class, and some entries are dropped by flag
 * or platform. ConvertNodeToJSONString1, GetNodeInfo1 and getObjectValue1 repeat the same walk
 * without those filters and with a different type rule for dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AppSettings = Box2FlexConverter.AppSettings;

namespace Box2FlexConverter
{
    partial class JSONUtil
    {
        /// <summary>
        /// Set by ConvertNodeToJSONString. When true, GetNodeInfo drops the _skin_ property.
        /// </summary>
        static bool ignoreSkin = false;
        /// <summary>
        /// Property names whose values are emitted as an object with "type" and "value" keys
        /// instead of a plain value. Matching is exact and case-sensitive, which is why both
        /// _minheight_ and minheight spellings are listed.
        /// </summary>
        private static string[] posAndDimensions = new string[] { "_height_", "_width_", "_top_", "_left_", "_right_", "_bottom_", "_minheight_", "_maxheight_", "_minwidth_", "_maxwidth_", "minheight", "maxheight", "minwidth", "maxwidth", "centerx", "centery", "_rowwidth_","_rowheight_" };

        /// <summary>
        /// The parameter of the same name in ConvertNodeToJSONString shadows this field, so that
        /// method writes it through the class name. When true, GetNodeInfo drops layouttype.
        /// </summary>
        static bool ignoreLayoutType = false;
        /// <summary>
        /// Name of the property GetNodeInfo is handling. It is overwritten on every call, so it
        /// only reflects the latest property.
        /// </summary>
        static string PropertyName = "";

        /// <summary>
        /// Returns an open brace, one entry per line and a closing brace. With no usable properties
        /// the result is just the two braces separated by a newline.
        /// </summary>
        internal static string ConvertNodeToJSONString(XmlNode item, bool ignoreLayoutType, bool ignoreSkin)
        {
            JSONUtil.ignoreLayoutType = ignoreLayoutType;
            JSONUtil.ignoreSkin = ignoreSkin;

            JsonLoadSettings loadSettings = new JsonLoadSettings();
            loadSettings.CommentHandling = CommentHandling.Ignore;
            loadSettings.LineInfoHandling = LineInfoHandling.Ignore;
            // The third argument omits the XML root element, so the JObject's properties are the
            // node's own children.
            JObject jObject = JObject.Parse(JsonConvert.SerializeXmlNode(item, Newtonsoft.Json.Formatting.Indented, true), loadSettings);

            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendLine();


            // Starts at index 1, so the first property is never emitted: for properties a, b and
            // c, only b and c appear. Count() and ElementAt() re-walk the property list on each
            // pass.
            for (int i = 1; i < jObject.Properties().Count(); i++)
            {
                // An exception for one property drops only that entry, and the loop continues with
                // the next one.
                try
                {
                    JProperty property = jObject.Properties().ElementAt(i);
                    string message = GetNodeInfo(property);
                    if (!string.IsNullOrEmpty(message))
                    {
                        sb.Append(message);
                        sb.AppendLine();
                    }
                }
                catch (Exception excep)
                {}
            }

            string jsonString = sb.ToString();
            // Each entry ends in a comma. Trim removes the trailing newline so that TrimEnd can
            // strip the last comma, leaving commas only between entries.
            jsonString = jsonString.Trim().TrimEnd(new char[] { ',' });
            jsonString += "\n}";

            return jsonString;
        }


        /// <summary>
        /// Renders one property as "name" : value followed by a comma, or returns null to omit it.
        /// The value text from GetPropertyValue is inserted raw, so it must already be JSON text,
        /// including its own quotes.
        /// </summary>
        private static string GetNodeInfo(JProperty property)
        {
            string message = "";
            string CLASS_KEY = "@class";
            
            // a:item is emitted under the key @class; every other name is quoted unchanged.
            string propertyName = "\"" +(property.Name == "a:item"? CLASS_KEY : property.Name) + "\"";
            // Stored before GetPropertyValue runs, so the shared field names this property during
            // that call.
            PropertyName = property.Name;
            object propertyValue = GetPropertyValue(property);
            // This branch returns before the skin, layout and platform filters, so a null-valued
            // property is kept even when those filters would drop it.
            if (propertyValue == "null")
            {
                return propertyName + ":null,";
            }
            // Any wType value containing Form, such as a Form2 value, is rewritten to the literal
            // "Form", quotes included.
            if (property.Name == "wType" && propertyValue != null && propertyValue.ToString().Contains("Form"))
            {
                propertyValue = "\"Form\"";
            }

            if (property.Name == "_skin_" && ignoreSkin)
            {
                return null;
            }
            else if (property.Name == "layouttype" && ignoreLayoutType)
            {
                return null;
            }

            // On the android and tabRCAndroid platforms margin data is dropped. The name
            // margininpixel is matched in any letter case.
            if (AppSettings.Settings.PlatformSettings.Name == "android" || AppSettings.Settings.PlatformSettings.Name == "tabRCAndroid")
            {
                if (property.Name == "_margin_" || property.Name.ToLower() == "margininpixel")
                {
                    return null;
                }
            }

            // Example: _height_ with value "50dp" becomes "_height_" : { "type": "string",
            // "value": "50dp" } followed by a comma.
            if (posAndDimensions.Contains(property.Name))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                sb.AppendLine();
                // A ref type already present in the raw property text is kept. Otherwise a value
                // containing preferred becomes a ref to "preferred", and anything else is typed
                // string.
                if(property.ToString().Contains(" \"type\": \"ref\""))
                    sb.Append(" \"type\": \"ref\",");
                else
                {
                    if (propertyValue.ToString().Contains("preferred"))
                    {
                        sb.Append(" \"type\": \"ref\",");
                        propertyValue = "\"preferred\"";
                    }
                    else
                        sb.Append(" \"type\": \"string\",");    
                }
                
                // When the value is itself an object with a value key, only what follows that key
                // is kept. From "value": "10dp"} the colons and braces are stripped, leaving
                // "10dp". Any colon or brace inside the value itself is removed as well.
                if(propertyValue.ToString().Contains("\"value\""))
                {
                    string valueText = propertyValue.ToString();
                    valueText = valueText.Substring(valueText.IndexOf("\"value\"") + 7);
                    valueText = valueText.Replace(":", "").Replace("}", "").Trim();
                    propertyValue = valueText;
                }

                // An empty string value defaults to "0dp".
                if (propertyValue.ToString() == "\"\"")
                {
                    propertyValue = "\"0dp\"";
                }
                
                sb.Append(" \"value\": " + propertyValue);
                sb.Append("\n}");
                 message = propertyName + " : " + sb.ToString() + ",";
            }
            else
            message = propertyName + " : " + propertyValue + ",";
            return message;
        }

        private static bool tryGetType(object data, out JToken type)
        {
            try
            {
                string[] typeKeys = new string[] { "@type", "type" };
                if (data is JProperty)
                {
                    JProperty property = data as JProperty;
                    foreach (string key in typeKeys)
                    {
                        if (property.Value[key] != null)
                        {
                            type = property.Value[key];
                            return true;
                        }
                    }
                }
                else
                {
                    JToken token = data as JToken;
                    foreach (string key in typeKeys)
                    {
                        if (token[key] != null)
                        {
                            type = token[key];
                            return true;
                        }
                    }
                }
                type = null;
                return false;
            }
            catch (Exception)
            {
                type = null;
                return false;
            }
        }

        /// <summary>
        /// Searches item, #text and value in that order and returns the first one present. For an
        /// a:item property it returns the #text child directly and reports true even when that
        /// child is absent, so a caller can get true with a null value. Exceptions yield false.
        /// </summary>
        private static bool tryGetValue(object data, out JToken value)
        {
            try
            {
                string[] valueKeys = new string[] { "item", "#text", "value" };
                if (data is JProperty)
                {
                    JProperty property = data as JProperty;
                    if (property.Name == "a:item")
                    {
                        value = property.Value[valueKeys[1]];
                        return true;
                    }
                    foreach (string key in valueKeys)
                    {
                        if (property.Value[key] != null)
                        {
                            value = property.Value[key];
                            return true;
                        }
                    }
                }
                else
                {
                    JToken token = data as JToken;
                    foreach (string key in valueKeys)
                    {
                        if (token[key] != null)
                        {
                            value = token[key];
                            return true;
                        }
                    }
                }
                value = null;
                return false;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        private static object getObjectValue(List<JToken> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendLine();
            foreach (JToken token in list)
            {
                if (!(token is JProperty))
                    continue;

                JProperty property = token as JProperty;
                if (property.Name.Contains("@type") || property.Name.Contains("a:item"))
                {
                    if (property.Name.Contains("a:item"))
                    {
                        JToken classValue;
                        if (tryGetValue(property, out classValue))
                        {
                            // The class text is wrapped in quotes exactly as it is, with no
                            // escaping.
                            sb.Append("\"@class\": \"" + classValue.ToString() + "\",");
                            sb.AppendLine();
                        }
                    }
                }
                else
                {
                    string propertyName = "\"" + property.Name + "\"";
                    object propertyValue = GetPropertyValue(property);
                    if (property.Name == "margin" || property.Name == "_margin_" || property.Name.ToLower() == "margininpixel")
                    {
                        if (AppSettings.Settings.PlatformSettings.Name == "android" || AppSettings.Settings.PlatformSettings.Name == "tabRCAndroid")
                        {
                            continue;
                        }
                    }
                    string message = propertyName + " : " + propertyValue + ",";
                    sb.Append(message);
                    sb.AppendLine();
                }
            }
            // Trailing commas and spaces are stripped so the last entry has no separator.
            return sb.ToString().Trim().TrimEnd(new char[] { ',', ' ' }) + "\n}";
        }

        /// <summary>
        /// Same walk as ConvertNodeToJSONString, including skipping the first property, but it goes
        /// through GetNodeInfo1. That path has no skin, layout or platform filters and never
        /// touches the static flags.
        /// </summary>
        public static string ConvertNodeToJSONString1(XmlNode item)
        {
            JsonLoadSettings loadSettings = new JsonLoadSettings();
            loadSettings.CommentHandling = CommentHandling.Ignore;
            loadSettings.LineInfoHandling = LineInfoHandling.Ignore;
            JObject jObject = JObject.Parse(JsonConvert.SerializeXmlNode(item, Newtonsoft.Json.Formatting.Indented, true), loadSettings);

            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendLine();

            for (int i = 1; i < jObject.Properties().Count(); i++)
            {
                try
                {
                    JProperty property = jObject.Properties().ElementAt(i);
                    string message = GetNodeInfo1(property);
                    if (!string.IsNullOrEmpty(message))
                    {
                        sb.Append(message);
                        sb.AppendLine();
                    }
                }
                catch (Exception)
                {}
            }

            string jsonString = sb.ToString();
            jsonString = jsonString.Trim().TrimEnd(new char[] { ',' });
            jsonString += "\n}";

            return jsonString;
        }

        private static string GetNodeInfo1(JProperty property)
        {
            string message = "";
            string propertyName = "\"" + property.Name + "\"";
            // The #text test is a substring search over the whole serialized value, not a key
            // lookup.
            if (property.Name.Contains("a:item") && property.Value != null)
            {
                if (property.Value.ToString().Contains("#text"))
                {
                    return "\"@class\": \"" + property.Value["#text"].ToString() + "\",";
                }
            }

            object propertyValue = GetPropertyValue1(property);
            if (posAndDimensions.Contains(property.Name))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                sb.AppendLine();
                if (propertyValue != "null")
                {
                    sb.Append(" \"type\": \"string\",");
                    sb.Append(" \"value\": " + propertyValue);
                }
                else
                {
                    sb.Append(" \"type\": \"ref\",");
                    sb.Append(" \"value\": \"preferred\"");
                }
                sb.Append("\n}");
                message = propertyName + " : " + sb.ToString() + ",";
            }
            else
                message = propertyName + " : " + propertyValue + ",";
            return message;
        }

        /// <summary>
        /// Same as getObjectValue, except that it uses GetPropertyValue1, reads #text directly
        /// instead of through tryGetValue, and keeps margin entries on every platform.
        /// </summary>
        private static object getObjectValue1(List<JToken> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendLine();
            foreach (JToken token in list)
            {
                if (!(token is JProperty))
                    continue;

                JProperty property = token as JProperty;
                if (property.Name.Contains("@type") || property.Name.Contains("a:item"))
                {
                    if (property.Name.Contains("a:item"))
                    {
                        if (property.Value.ToString().Contains("#text"))
                        {
                            sb.Append("\"@class\": \"" + property.Value["#text"].ToString() + "\",");
                            sb.AppendLine();
                        }
                    }
                }
                else
                {
                    string propertyName = "\"" + property.Name + "\"";
                    object propertyValue = GetPropertyValue1(property);
                    string message = propertyName + " : " + propertyValue + ",";
                    sb.Append(message);
                    sb.AppendLine();
                }
            }
            return sb.ToString().Trim().TrimEnd(new char[] { ',', ' ' }) + "\n}";
        }
    }

}

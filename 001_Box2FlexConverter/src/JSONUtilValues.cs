using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Box2FlexConverter
{
    partial class JSONUtil
    {
        // A number as JSON writes it
        private static readonly Regex jsonNumber = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        /// <summary>
        /// The JSON text of the value of a property of the widget node, as GetNodeInfo and getObjectValue
        /// write it after the property name.
        /// The node was read from JSON with JsonReaderWriterFactory, so its elements carry a "type"
        /// attribute ("@type" here): strings come back quoted and escaped, numbers and booleans unquoted,
        /// null as null, objects (through getObjectValue) and arrays as JSON text.
        /// The nodes that SMXmlWidget adds have no type: their text is a number, a boolean or JSON text
        /// ("[]") when it reads as one, null when empty, else a string, and their elements make an object
        /// (the positional ones {"type": "string", "value": "50dp"}, without the "prop" element).
        /// Returns the literal "null" for a null value: the callers compare with it.
        /// </summary>
        private static object GetPropertyValue(JProperty property)
        {
            return GetValueText(property, false);
        }

        /// <summary>
        /// The JSON text of the value of a property, as GetNodeInfo1 and getObjectValue1 write it.
        /// Same as GetPropertyValue, with objects written by getObjectValue1, except for the position and
        /// dimension properties of the widget (_height_, _left_, centerx...): GetNodeInfo1 makes their
        /// {"type", "value"} object itself, so for them this returns the value alone, quoted, or the literal
        /// "null" when there is none or it is the preferred size (GetNodeInfo1 writes a "ref" to "preferred").
        /// </summary>
        private static object GetPropertyValue1(JProperty property)
        {
            return GetValueText(property, true);
        }

        /// <summary>
        /// Shared by both value writers. forNodeInfo1 picks the object writer and turns on the bare
        /// value of root positions. Calls itself for repeated elements and array items.
        /// </summary>
        private static object GetValueText(JProperty property, bool forNodeInfo1)
        {
            if (property == null || property.Value == null)
                return "null";

            JToken value = property.Value;

            // Elements of the same name come together as one array: a JSON object keeps the last value
            // of a repeated key, and of the a:item elements (members whose names are no XML names, which
            // come as one array named "item" when there are several) the one that holds "@class".
            if (value.Type == JTokenType.Array)
            {
                JArray sameNamed = (JArray)value;
                // An empty array has no value.
                if (sameNamed.Count == 0)
                    return "null";
                JToken chosen = sameNamed[sameNamed.Count - 1];
                if (sameNamed.All(x => x is JObject && x["@item"] != null))
                {
                    // Takes the element whose item attribute is "@class", or the first element
                    // when none is.
                    chosen = sameNamed.FirstOrDefault(x => x["@item"].ToString() == "@class");
                    if (chosen == null)
                        chosen = sameNamed[0];
                }
                // The new property has no parent. So neither the root-position shortcut nor the
                // {type, value} lookup below applies to the chosen element.
                return GetValueText(new JProperty(property.Name, chosen), forNodeInfo1);
            }

            JObject node = value as JObject;
            string type = null;
            JToken typeToken;
            // The type counts only when the node has the "@type" attribute. A child element named
            // "type" alone leaves it null.
            if (node != null && node["@type"] != null && tryGetType(property, out typeToken) && typeToken != null)
                type = typeToken.ToString();

            // For GetNodeInfo1, a position or dimension of the widget itself (a member of the root object)
            bool isWidgetPosition = forNodeInfo1 && posAndDimensions.Contains(property.Name) && property.Parent != null && property.Parent.Parent == null;
            if (isWidgetPosition && node != null && (type == null || type == "object"))
            {
                string positionType = null;
                // The type may come as an element with text or as a plain value.
                JToken typeNode = node["type"];
                if (typeNode is JObject)
                {
                    if (typeNode["#text"] != null)
                        positionType = typeNode["#text"].ToString();
                }
                else if (typeNode != null && typeNode.Type != JTokenType.Null)
                {
                    positionType = typeNode.ToString();
                }

                JToken valueNode;
                // No value, or a null one, gives "null", which GetNodeInfo1 writes as a ref to
                // "preferred".
                if (!tryGetValue(property, out valueNode) || valueNode == null || valueNode.Type == JTokenType.Null)
                    return "null";
                string positionValue = null;
                if (valueNode is JObject)
                {
                    if (valueNode["@type"] != null && valueNode["@type"].ToString() == "null")
                        return "null";
                    // An element without text gives "", written as an empty quoted string.
                    positionValue = valueNode["#text"] != null ? valueNode["#text"].ToString() : "";
                }
                else
                {
                    positionValue = valueNode.ToString();
                }

                // Example: type "string" with value "50dp" returns "\"50dp\"". Type "ref" with
                // value "preferred" returns "null".
                if (positionType == "ref" && positionValue == "preferred")
                    return "null";
                return JsonConvert.ToString(positionValue);
            }

            if (node != null && (type == null || type == "object"))
            {
                // An object: its members, without the attributes of its element. The a:item elements
                // take the names they stand for, kept in their item attribute ("@class", ...).
                bool isTypeAndValue = type == null && node.Property("type") != null && node.Property("value") != null;
                List<JToken> members = new List<JToken>();
                foreach (JProperty child in node.Properties())
                {
                    // Attributes such as @type and @item are not members of the object.
                    if (child.Name.StartsWith("@"))
                        continue;
                    // SMXmlWidget keeps the name of the property beside its type and value
                    if (isTypeAndValue && child.Name == "prop")
                        continue;

                    List<JToken> elements = child.Value is JArray ? child.Value.Children().ToList() : new List<JToken>() { child.Value };
                    if ((child.Name == "a:item" || child.Name == "item") && elements.Count > 0 && elements.All(x => x is JObject && x["@item"] != null))
                    {
                        foreach (JToken element in elements)
                        {
                            // Two elements with the same item attribute give two members of one
                            // name, and the writer writes both.
                            members.Add(new JProperty(element["@item"].ToString(), element));
                        }
                    }
                    else
                    {
                        members.Add(child);
                    }
                }
                return forNodeInfo1 ? getObjectValue1(members) : getObjectValue(members);
            }

            JToken content;
            string text = null;
            if (type != null)
            {
                // An element read from JSON: its type attribute tells the kind of value
                switch (type)
                {
                    case "null":
                        return "null";

                    // Array items come as elements named "item", and a single item is not wrapped
                    // in an array. Items 1 and 2 typed number give "[\n1,\n2\n]".
                    case "array":
                        {
                            List<string> items = new List<string>();
                            if (tryGetValue(property, out content) && content != null)
                            {
                                if (content.Type == JTokenType.Array)
                                {
                                    foreach (JToken item in (JArray)content)
                                    {
                                        items.Add(GetValueText(new JProperty("item", item), forNodeInfo1).ToString());
                                    }
                                }
                                else
                                {
                                    items.Add(GetValueText(new JProperty("item", content), forNodeInfo1).ToString());
                                }
                            }
                            if (items.Count == 0)
                                return "[]";
                            return "[\n" + string.Join(",\n", items) + "\n]";
                        }

                    case "number":
                        if (tryGetValue(property, out content) && content != null && content.Type != JTokenType.Null)
                            text = content.ToString().Trim();
                        if (string.IsNullOrEmpty(text))
                            return "null";
                        // Text outside the JSON number grammar is written as a string. "12",
                        // "-0.5" and "1e3" stay numbers, while "012", "+1" and ".5" get quotes.
                        if (jsonNumber.IsMatch(text))
                            return text;
                        return JsonConvert.ToString(text);

                    case "boolean":
                        if (tryGetValue(property, out content) && content != null && content.Type != JTokenType.Null)
                            text = content.ToString().Trim().ToLower();
                        if (string.IsNullOrEmpty(text))
                            return "null";
                        // Case is ignored, so "True" is written as true. Any other text is quoted.
                        if (text == "true" || text == "false")
                            return text;
                        return JsonConvert.ToString(text);

                    default:
                        // "string", and any other type as a string
                        if (tryGetValue(property, out content) && content != null && content.Type != JTokenType.Null)
                        {
                            // JObject.Parse reads a text that looks like a date as a date: write it back in ISO form
                            if (content.Type == JTokenType.Date)
                                text = JsonConvert.SerializeObject(((JValue)content).Value).Trim('"');
                            else
                                text = content.ToString();
                        }
                        // A missing string value is written as "", not null.
                        return JsonConvert.ToString(text == null ? "" : text);
                }
            }

            // The text of an element without type: in a {type, value} node the value follows its type
            string typeOfValue = null;
            // A "value" element is part of a {type, value} node when its owner has a string "type"
            // child and no type attribute.
            if (property.Name == "value" && property.Parent is JObject)
            {
                JObject owner = (JObject)property.Parent;
                if (owner["@type"] == null && owner["type"] != null && owner["type"].Type == JTokenType.String)
                    typeOfValue = owner["type"].ToString();
            }

            if (value.Type == JTokenType.Null || (value is JValue && ((JValue)value).Value == null))
            {
                // In such a node a missing value is written as "", so the pair keeps a string.
                if (typeOfValue != null)
                    return "\"\"";
                return "null";
            }

            text = value.ToString();
            // JValue.ToString writes booleans as "True" and "False".
            if (value.Type == JTokenType.Boolean)
                text = text.ToLower();
            else if (value.Type == JTokenType.Date)
                text = JsonConvert.SerializeObject(((JValue)value).Value).Trim('"');
            // Under a type other than number or boolean the value stays a string even when it
            // reads as one. Type "string" with value 50 gives "\"50\"".
            if (typeOfValue != null && typeOfValue != "number" && typeOfValue != "boolean")
                return JsonConvert.ToString(text);

            string trimmed = text.Trim();
            // Text of only spaces gives null.
            if (trimmed.Length == 0)
                return "null";
            if (trimmed == "true" || trimmed == "false")
                return trimmed;
            if (jsonNumber.IsMatch(trimmed))
                return trimmed;
            // Text that parses as JSON is written compact. Text that fails to parse falls through
            // and is quoted.
            if (trimmed.StartsWith("[") || trimmed.StartsWith("{"))
            {
                try
                {
                    JToken parsed = JToken.Parse(trimmed);
                    return parsed.ToString(Formatting.None);
                }
                catch (JsonException)
                {
                }
            }
            return JsonConvert.ToString(text);
        }
    }
}

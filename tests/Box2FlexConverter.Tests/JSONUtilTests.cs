/*
 * Checks that JSONUtil.ConvertNodeToJSONString writes an .sm widget back as valid JSON. The widget
 * is first read into XML through JsonReaderWriterFactory, and the output is parsed with Json.NET.
 * Strings, typed value objects, arrays, booleans, numbers, nulls, escaped quotes and nested
 * objects must survive. The form type is written back as "Form", and the two flags can drop the
 * skin and layout type.
 */
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class JSONUtilTests
    {
        // An .sm widget read as SMDirParser reads it
        private static XmlNode ReadSMWidget(string json)
        {
            // The JSON reader exposes each key as an element with a type attribute. Read moves to
            // the root, and its outer XML is loaded into a document whose first child is that
            // root.
            XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max);
            reader.Read();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(reader.ReadOuterXml());
            return doc.ChildNodes[0];
        }

        [Fact]
        public void WidgetJsonIsWrittenBackWithItsValuesPositionsAndFormType()
        {
            TestSettings.Initialize();
            // Covers typed height/width objects, a string array, a bool, a number, a null, a
            // string with escaped quotes and a nested object.
            XmlNode node = ReadSMWidget(@"{""@class"": ""com.kony.KVizForm"", ""wType"": ""Form2"", ""id"": ""frmHome"",
                ""_height_"": {""type"": ""string"", ""value"": ""50dp""}, ""_width_"": {""type"": ""ref"", ""value"": ""preferred""},
                ""children"": [""hbox1"", ""lbl1""], ""isvisible"": true, ""containerweight"": 100, ""_skin_"": null,
                ""text"": ""He said \""hi\"""", ""info"": {""name"": ""x"", ""count"": 2}}");

            // If the output were not valid JSON, JObject.Parse would throw and fail the test.
            JObject written = JObject.Parse(JSONUtil.ConvertNodeToJSONString(node, false, false));

            // The input wType "Form2" is written back as "Form".
            Assert.Equal("Form", (string)written["wType"]);
            Assert.Equal("frmHome", (string)written["id"]);
            Assert.Equal("string", (string)written["_height_"]["type"]);
            Assert.Equal("50dp", (string)written["_height_"]["value"]);
            Assert.Equal("ref", (string)written["_width_"]["type"]);
            Assert.Equal("preferred", (string)written["_width_"]["value"]);
            Assert.Equal(new[] { "hbox1", "lbl1" }, written["children"].ToObject<string[]>());
            Assert.True((bool)written["isvisible"]);
            Assert.Equal(100, (int)written["containerweight"]);
            // A JSON null stays a null token; it is not written as an empty string.
            Assert.Equal(JTokenType.Null, written["_skin_"].Type);
            Assert.Equal("He said \"hi\"", (string)written["text"]);
            Assert.Equal(2, (int)written["info"]["count"]);
        }

        [Fact]
        public void SkinAndLayoutTypeAreLeftOutWhenAsked()
        {
            TestSettings.Initialize();
            XmlNode node = ReadSMWidget(@"{""wType"": ""FlexContainer"", ""id"": ""tmp"", ""_skin_"": ""sknBox"", ""layouttype"": 2}");

            // With both flags set, _skin_ and layouttype are left out, while other keys such as id
            // remain.
            JObject written = JObject.Parse(JSONUtil.ConvertNodeToJSONString(node, true, true));

            Assert.Null(written["_skin_"]);
            Assert.Null(written["layouttype"]);
            Assert.Equal("tmp", (string)written["id"]);
        }
    }
}

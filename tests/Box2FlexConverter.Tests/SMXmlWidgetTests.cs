/*
 * Checks what SMXmlWidget.Prepare2Save does with a removed box. The widgets are built from XML
 * shaped like the JsonReaderWriterFactory output and initialized. When a box is marked as removed,
 * its parent's children list drops the box and gains the box's own children.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class SMXmlWidgetTests
    {
        // each .sm widget is a JSON file of its own, read as the XML that JsonReaderWriterFactory gives
        private static SMXmlWidget Read(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            SMXmlWidget widget = new SMXmlWidget(doc.DocumentElement);
            widget.Initialize();
            return widget;
        }

        [Fact]
        public void ChildrenOfARemovedBoxMoveToItsParentOnSave()
        {
            TestSettings.Initialize();
            SMXmlWidget form = Read(@"<root type=""object""><id>frm1</id><wType>Form</wType><name>kony.ui.Form2</name><children type=""array""><item type=""string"">hbox1</item><item type=""string"">lbl3</item></children></root>");
            SMXmlWidget hbox = Read(@"<root type=""object""><id>hbox1</id><wType>HBox</wType><name>kony.ui.HBox</name><children type=""array""><item type=""string"">lbl1</item><item type=""string"">lbl2</item></children></root>");
            // The parent link must be set before saving, so the box can reach the form's node.
            hbox.SetParent(form);
            hbox.IsRemoved = true;

            hbox.Prepare2Save();
            // hbox1's entry is dropped, and lbl1 and lbl2 are appended after lbl3 instead of
            // taking hbox1's position.
            Assert.Equal(new[] { "lbl3", "lbl1", "lbl2" }, form.XmlNode.SelectNodes("children/item").Cast<XmlNode>().Select(n => n.InnerText));
        }
    }
}

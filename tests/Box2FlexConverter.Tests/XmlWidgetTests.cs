/*
 * Tests XmlWidget on small XML forms: reading box types, saving a box as a flex container, moving
 * click actions to touch-end, and lifting a removed box's children into its parent. Each test
 * builds a widget on an XML node, calls Initialize before reading it and Prepare2Save to write
 * changes back into the node. Every test sets the project type through TestSettings and calls
 * TestSettings.Initialize again at the end, since the settings are shared static state.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class XmlWidgetTests
    {
        /// <summary>
        /// Three top-level widgets, picked by child index in Read: 0 is an hbox, 1 a vbox, 2 a
        /// segment.
        /// </summary>
        private const string KLForm = @"<form xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <widget xsi:type=""khBox""><ID>hbox1</ID><orientation>constants.BOX_LAYOUT_HORIZONTAL</orientation><layoutType>0</layoutType></widget>
  <widget xsi:type=""kvBox""><ID>vbox1</ID><orientation>constants.BOX_LAYOUT_VERTICAL</orientation></widget>
  <widget xsi:type=""kSegment2""><ID>seg1</ID></widget>
</form>";

        /// <summary>
        /// A vbox holding an hbox that has two click actions and two labels; every level is named
        /// children, so the tests walk it with children paths.
        /// </summary>
        private const string KLClickBoxInVBox = @"<form xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <children xsi:type=""kvBox""><ID>vbox1</ID>
    <children xsi:type=""khBox""><ID>hbox1</ID><onClick><action>first</action><action>second</action></onClick>
      <children xsi:type=""kLabel""><ID>lbl1</ID></children><children xsi:type=""kLabel""><ID>lbl2</ID></children>
    </children>
  </children>
</form>";

        private static XmlWidget Read(XmlDocument doc, int index)
        {
            XmlWidget widget = new XmlWidget(doc.DocumentElement.ChildNodes[index]);
            widget.Initialize();
            return widget;
        }

        [Fact]
        public void KLBoxesAreTakenAsBoxesAndSavedAsFlex()
        {
            TestSettings.Initialize().ProjectType = BXProjectType.CONVBO;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(KLForm);
            XmlWidget hbox = Read(doc, 0);
            XmlWidget vbox = Read(doc, 1);
            XmlWidget segment = Read(doc, 2);

            Assert.True(hbox.IsHBox && hbox.IsHorizontalContainer && hbox.IsChildContainer);
            Assert.True(vbox.IsVBox && vbox.IsVerticalContainer && !vbox.IsHBox);
            Assert.True(segment.IsSegment && !segment.IsBox);

            // After setting the new type and layout, the saved node is expected to be kFlex with
            // layoutType 3 in place of 0.
            hbox.NewType = "kony.ui.FlexContainer";
            hbox.NewLayoutType = "kony.flex.FLOW_HORIZONTAL";
            hbox.Prepare2Save();
            Assert.Equal("kFlex", hbox.XmlNode.Attributes["xsi:type"].Value);
            Assert.Equal("3", hbox.XmlNode.SelectSingleNode("layoutType").InnerText);
            TestSettings.Initialize();
        }

        [Fact]
        public void ClickActionsKeepTheirOrderAsTouchEnd()
        {
            TestSettings.Initialize().ProjectType = BXProjectType.CONVBO;
            // With this flag on, both onClick actions are expected under event_onTouchEnd, first
            // then second.
            AppSettings.Settings.mapBoxClick2FlexTap = true;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(KLClickBoxInVBox);
            XmlWidget hbox = new XmlWidget(doc.DocumentElement.SelectSingleNode("children/children"));
            hbox.Initialize();

            hbox.Prepare2Save();
            Assert.Equal(new[] { "first", "second" }, hbox.XmlNode.SelectNodes("event_onTouchEnd/action").Cast<XmlNode>().Select(n => n.InnerText));
            TestSettings.Initialize();
        }

        [Fact]
        public void ChildrenOfARemovedBoxKeepTheirOrderInItsParent()
        {
            TestSettings.Initialize().ProjectType = BXProjectType.CONVBO;
            // Turned off here, because the previous test may have left it on.
            AppSettings.Settings.mapBoxClick2FlexTap = false;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(KLClickBoxInVBox);
            XmlWidget vbox = Read(doc, 0);
            XmlWidget hbox = new XmlWidget(vbox.XmlNode.SelectSingleNode("children"));
            hbox.Initialize();
            // The parent link and the removed flag are set before Prepare2Save; afterwards the
            // vbox's direct children are expected to be lbl1 then lbl2, with hbox1 no longer among
            // them.
            hbox.SetParent(vbox);
            hbox.IsRemoved = true;

            hbox.Prepare2Save();
            Assert.Equal(new[] { "lbl1", "lbl2" }, vbox.XmlNode.SelectNodes("children/ID").Cast<XmlNode>().Select(n => n.InnerText));
            TestSettings.Initialize();
        }
    }
}

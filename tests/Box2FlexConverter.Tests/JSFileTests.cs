/*
 * Parses small JavaScript form scripts with JSFile and checks the widget tree it builds. Each test
 * writes the script to its own temporary .js file, and Parse constructs and parses the file. The
 * tests cover parent/child links from add calls, root detection, widget kinds and alignments from
 * constructor arguments, margin order, which widgets need conversion, and mapping onClick to
 * onTouchEnd. One test changes shared settings and restores them afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class JSFileTests : IDisposable
    {
        /// <summary>
        /// Five constructors: a horizontal Box, a Label, a Button and a vertical ScrollBox inside
        /// the addWidgets function, and a Form2 in the globals function. The two add calls link
        /// them as frmHome &gt; (hbox1, scroll1) and hbox1 &gt; (lbl1, btn1).
        /// </summary>
        private const string FormJS = @"function addWidgetsfrmHome() {
    var hbox1 = new kony.ui.Box({
        ""id"": ""hbox1"",
        ""isVisible"": true,
        ""orientation"": constants.BOX_LAYOUT_HORIZONTAL
    }, {
        ""containerWeight"": 100,
        ""widgetAlignment"": constants.WIDGET_ALIGN_TOP_LEFT
    }, {});
    var lbl1 = new kony.ui.Label({
        ""id"": ""lbl1"",
        ""isVisible"": true
    }, {
        ""containerWeight"": 50,
        ""widgetAlignment"": constants.WIDGET_ALIGN_MIDDLE_RIGHT
    }, {});
    var btn1 = new kony.ui.Button({
        ""id"": ""btn1""
    }, {
        ""widgetAlignment"": constants.WIDGET_ALIGN_BOTTOM_CENTER
    }, {});
    var scroll1 = new kony.ui.ScrollBox({
        ""id"": ""scroll1"",
        ""scrollDirection"": constants.SCROLLBOX_SCROLL_VERTICAL
    }, {}, {});
    hbox1.add(lbl1, btn1);
    frmHome.add(hbox1, scroll1);
};
function frmHomeGlobals() {
    frmHome = new kony.ui.Form2({
        ""id"": ""frmHome"",
        ""addWidgets"": addWidgetsfrmHome
    }, {}, {});
};";

        /// <summary>
        /// Has no add calls. It gives margin arrays, a padding array on the same line as one
        /// margin, and an onClick handler.
        /// </summary>
        private const string MarginsJS = @"function addWidgetsfrmMargins() {
    var lbl1 = new kony.ui.Label({
        ""id"": ""lbl1""
    }, {
        ""margin"": [1, 2, 3, 4],
        ""containerWeight"": 50
    }, {});
    var lbl2 = new kony.ui.Label({
        ""id"": ""lbl2""
    }, {
        ""margin"": [5, 6, 7, 8], ""padding"": [0, 0, 0, 0]
    }, {});
    var btn1 = new kony.ui.Button({
        ""id"": ""btn1"",
        ""onClick"": AS_Button_onClick
    }, {
        ""containerWeight"": 50
    }, {});
};";

        /// <summary>
        /// The name has no templates folder in it, so IsTemplateFile comes out false unless the
        /// temp path itself lies under one.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "frmHome" + Guid.NewGuid().ToString("N") + ".js");

        public void Dispose()
        {
            File.Delete(file);
        }

        private JSFile Parse(string content = FormJS)
        {
            File.WriteAllText(file, content);
            JSFile jsFile = new JSFile(new FileInfo(file));
            jsFile.Parse();
            return jsFile;
        }

        [Fact]
        public void ParseBuildsTheWidgetTreeFromConstructorsAndAddCalls()
        {
            JSFile jsFile = Parse();

            Assert.Equal(5, jsFile.AllWidgetCtors.Count);
            // Roots are widgets left with no Parent, and every widget except the form is added
            // somewhere, so exactly one root remains.
            CodeWidget form = Assert.Single(jsFile.RootWidgetCtors.Values);
            Assert.Equal("frmHome", form.ID);
            Assert.Equal("kony.ui.Form2", form.Type);
            // Child order follows the argument order of frmHome.add(hbox1, scroll1).
            Assert.Equal(new[] { "hbox1", "scroll1" }, form.Children.ConvertAll(x => x.ID));
            CodeWidget hbox = form.Children[0];
            Assert.Equal("hbox1", hbox.ObjectName);
            Assert.Same(form, hbox.Parent);
            Assert.Equal(new[] { "lbl1", "btn1" }, hbox.Children.ConvertAll(x => x.ID));
            // btn1 is the second argument of hbox1.add(lbl1, btn1), so its index is 1.
            Assert.Equal(1, hbox.Children[1].OldIndex);
            Assert.False(jsFile.IsTemplateFile);
        }

        [Fact]
        public void WidgetKindsAndAlignmentsComeFromTheConstructors()
        {
            JSFile jsFile = Parse();
            CodeWidget form = jsFile.AllWidgetCtors.Find(x => x.ID == "frmHome");
            CodeWidget hbox = jsFile.AllWidgetCtors.Find(x => x.ID == "hbox1");
            CodeWidget lbl = jsFile.AllWidgetCtors.Find(x => x.ID == "lbl1");
            CodeWidget btn = jsFile.AllWidgetCtors.Find(x => x.ID == "btn1");

            // The form counts as a container, but not as a child container.
            Assert.True(form.IsForm && form.IsContainer && !form.IsChildContainer);
            Assert.True(hbox.IsHBox && hbox.IsHorizontalContainer && !hbox.IsVerticalContainer);
            Assert.True(hbox.IsChildContainer && hbox.IsContainer);
            Assert.True(hbox.IsLeftAligned && hbox.IsTopAligned);
            Assert.False(lbl.IsContainer);
            Assert.Equal(50, lbl.containerWeight);
            // WIDGET_ALIGN_MIDDLE_RIGHT gives right alignment plus vertical centring, and neither
            // left nor top.
            Assert.True(lbl.IsRightAligned && lbl.IsVerticallyCenterAligned);
            Assert.False(lbl.IsLeftAligned || lbl.IsTopAligned);
            Assert.True(btn.IsHorizontallyCenterAligned && btn.IsBottomAligned);
            CodeWidget scroll = jsFile.AllWidgetCtors.Find(x => x.ID == "scroll1");
            Assert.True(scroll.IsScrollBox && scroll.IsSCROLLBOX_SCROLL_VERTICAL && !scroll.IsSCROLLBOX_SCROLL_HORIZONTAL);
        }

        [Fact]
        public void WidgetsInsideAFlexContainerNeedNoConversion()
        {
            JSFile jsFile = Parse();
            CodeWidget form = jsFile.RootWidgetCtors["frmHome"];
            CodeWidget hbox = jsFile.AllWidgetCtors.Find(x => x.ID == "hbox1");

            // Under a tree made only of Box-era widgets, every widget is marked as needing
            // conversion.
            form.SetIsConversionRequired();
            Assert.True(jsFile.AllWidgetCtors.TrueForAll(x => x.IsConversionRequired));

            // Once hbox1 is a FlexContainer, it and its child lbl1 no longer need conversion,
            // while the form still does.
            hbox.Type = "kony.ui.FlexContainer";
            form.SetIsConversionRequired();
            Assert.True(form.IsConversionRequired);
            Assert.False(hbox.IsConversionRequired);
            Assert.False(jsFile.AllWidgetCtors.Find(x => x.ID == "lbl1").IsConversionRequired);
        }

        [Fact]
        public void AConstructorWithASpaceBeforeItsParenthesisKeepsItsArguments()
        {
            // Two spaces before the parenthesis still let the constructor be found with its full
            // argument text.
            JSFile jsFile = Parse(MarginsJS.Replace("kony.ui.Button(", "kony.ui.Button  ("));
            JSWidget btn = (JSWidget)jsFile.AllWidgetCtors.Find(x => x.ID == "btn1");

            Assert.NotNull(btn);
            // Carriage returns are stripped so the check holds whether the file was written with
            // CRLF or LF line endings.
            Assert.EndsWith("\"containerWeight\": 50\n    }, {});", btn.CtorDeclaration.Replace("\r", ""));
        }

        [Fact]
        public void MarginArraysAreReadAsLeftTopRightBottom()
        {
            JSFile jsFile = Parse(MarginsJS);
            CodeWidget lbl1 = jsFile.AllWidgetCtors.Find(x => x.ID == "lbl1");
            CodeWidget lbl2 = jsFile.AllWidgetCtors.Find(x => x.ID == "lbl2");

            // [1, 2, 3, 4] is read as Left=1, Top=2, Right=3, Bottom=4.
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, new[] { lbl1.Margin.Left, lbl1.Margin.Top, lbl1.Margin.Right, lbl1.Margin.Bottom });
            Assert.Equal(new[] { 5.0, 6, 7, 8 }, new[] { lbl2.Margin.Left, lbl2.Margin.Top, lbl2.Margin.Right, lbl2.Margin.Bottom });
        }

        [Fact]
        public void ClickMapsToTapInTheBasicConfig()
        {
            // The flag is set on the shared settings object, so the call on the last line resets
            // it for other tests.
            TestSettings.Initialize().mapBoxClick2FlexTap = true;
            JSFile jsFile = Parse(MarginsJS);
            CodeWidget btn = jsFile.AllWidgetCtors.Find(x => x.ID == "btn1");

            btn.Prepare2Save();
            // The event key is renamed and the handler name is kept.
            Assert.Contains("\"onTouchEnd\": AS_Button_onClick", ((JSWidget)btn).NewCtorDeclaration);
            Assert.DoesNotContain("\"onClick\"", ((JSWidget)btn).NewCtorDeclaration);
            TestSettings.Initialize();
        }
    }
}

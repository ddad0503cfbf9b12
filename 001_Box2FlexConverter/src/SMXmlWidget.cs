/*
 * Wraps one widget's XML element for a conversion from box layouts to flex layouts. Initialize
 * reads the element's type flags, skins, expansion, weights, location, renderer, layout and scroll
 * settings, orientation and margins into inherited fields. It then builds unattached template
 * elements, in the same document, for each position and size property. Prepare2Save renames box
 * types to flex types, writes scroll direction and layout type as numeric codes, fills the
 * templates with the inherited text values plus a unit suffix, and swaps them into the element for
 * flex widgets and flex children; UpdatePositionalData repeats only the fill-and-swap for eight
 * position and size properties. Initialize must run before either save step, because the templates
 * and the layout, scroll, unit and click nodes it stores are exactly what those steps edit, and
 * every insertion goes through ResetXMLNodeValue's replace-or-append.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace Box2FlexConverter
{
    /// <summary>
    /// Every type test compares the inherited Type string with fixed names. The rest of the class
    /// reads and rewrites its XmlNode in place, so every edit lands directly in the document that
    /// owns that node; nothing is written elsewhere.
    /// </summary>
    internal class SMXmlWidget : XmlWidget
    {
        #region Dimensional Padding Node Fields

        //Positional node fields
        string _left_ = "<_left_><prop>Left</prop><type>string</type><value></value></_left_>";
        /// <summary>
        /// Parsed Left template, created by Initialize in the widget's document but not attached to
        /// it. It is set to null when left is empty, which keeps the element's own _left_ child
        /// untouched in the flex step.
        /// </summary>
        XmlNode _leftNode = null;

        /// <summary>
        /// Same prop, type, value layout as Left; its prop text Right is the key looked up in
        /// ChangedProps.
        /// </summary>
        string _right_ = "<_right_><prop>Right</prop><type>string</type><value></value></_right_>";
        /// <summary>
        /// Parsed Right template, unattached until the flex step replaces an existing _right_ child
        /// with it or appends it.
        /// </summary>
        XmlNode _rightNode = null;

        /// <summary>
        /// Top template; its prop text Top is the ChangedProps key used by both save steps.
        /// </summary>
        string _top_ = "<_top_><prop>Top</prop><type>string</type><value></value></_top_>";
        /// <summary>
        /// Parsed Top template; null after a save step when top is empty.
        /// </summary>
        XmlNode _topNode = null;

        /// <summary>
        /// Bottom template; the prop text Bottom selects any unit override.
        /// </summary>
        string _bottom_ = "<_bottom_><prop>Bottom</prop><type>string</type><value></value></_bottom_>";
        /// <summary>
        /// Parsed Bottom template, swapped in under the _bottom_ name for flex widgets and
        /// children.
        /// </summary>
        XmlNode _bottomNode = null;

        //Dimensional node fields
        string _height_ = "<_height_><prop>Height</prop><type>string</type><value></value></_height_>";
        /// <summary>
        /// Parsed Height template. When its unit resolves to preferred, Prepare2Save also adds an
        /// autogrowmode key for flex and segment widgets.
        /// </summary>
        XmlNode _heightNode = null;

        /// <summary>
        /// Width template; its prop text Width is the ChangedProps key.
        /// </summary>
        string _width_ = "<_width_><prop>Width</prop><type>string</type><value></value></_width_>";
        /// <summary>
        /// Parsed Width template; copied into clones by ClonePositionalAndDimensionalProperties.
        /// </summary>
        XmlNode _widthNode = null;

        /// <summary>
        /// The center, minimum and maximum templates use plain element names without underscores,
        /// and their prop texts contain spaces. For example, Center X is the exact key ChangedProps
        /// must hold for a unit override of this property.
        /// </summary>
        string _centerX_ = "<centerx><prop>Center X</prop><type>string</type><value></value></centerx>";
        /// <summary>
        /// Parsed Center X template, swapped in under the centerx name.
        /// </summary>
        XmlNode _centerXNode = null;

        /// <summary>
        /// Center Y template; its override key is Center Y with the space.
        /// </summary>
        string _centerY_ = "<centery><prop>Center Y</prop><type>string</type><value></value></centery>";
        /// <summary>
        /// Parsed Center Y template, swapped in under the centery name.
        /// </summary>
        XmlNode _centerYNode = null;

        /// <summary>
        /// The min and max templates are filled and swapped only by Prepare2Save.
        /// UpdatePositionalData and ClonePositionalAndDimensionalProperties leave all four of them
        /// alone.
        /// </summary>
        string _minHeight_ = "<minheight><prop>Min Height</prop><type>string</type><value></value></minheight>";
        /// <summary>
        /// Parsed Min Height template; it is written only when its third child exists.
        /// </summary>
        XmlNode _minHeightNode = null;

        /// <summary>
        /// Max Height template; the override key is Max Height.
        /// </summary>
        string _maxHeight_ = "<maxheight><prop>Max Height</prop><type>string</type><value></value></maxheight>";
        /// <summary>
        /// Parsed Max Height template, swapped in under the _maxheight_ lookup name.
        /// </summary>
        XmlNode _maxHeightNode = null;

        /// <summary>
        /// Min Width template; the override key is Min Width.
        /// </summary>
        string _minWidth_ = "<minwidth><prop>Min Width</prop><type>string</type><value></value></minwidth>";
        /// <summary>
        /// Parsed Min Width template, handled like Min Height.
        /// </summary>
        XmlNode _minWidthNode = null;

        /// <summary>
        /// Max Width template; the override key is Max Width.
        /// </summary>
        string _maxWidth_ = "<maxwidth><prop>Max Width</prop><type>string</type><value></value></maxwidth>";
        /// <summary>
        /// Parsed Max Width template, handled like Max Height.
        /// </summary>
        XmlNode _maxWidthNode = null;

        /// <summary>
        /// The row templates carry the prop texts rowHeight and rowWidth, so overrides in
        /// ChangedProps must use that exact lower camel spelling.
        /// </summary>
        string _rowHeight_ = "<_rowHeight_><prop>rowHeight</prop><type>string</type><value></value></_rowHeight_>";
        /// <summary>
        /// Parsed row height template. Prepare2Save fills it and swaps it in only for flex widgets
        /// and flex children.
        /// </summary>
        XmlNode _rowHeightNode = null;

        /// <summary>
        /// Row width template, with the same three-child layout as the others.
        /// </summary>
        string _rowWidth_ = "<_rowWidth_><prop>rowWidth</prop><type>string</type><value></value></_rowWidth_>";
        /// <summary>
        /// Parsed row width template; like row height, it is not touched by UpdatePositionalData.
        /// </summary>
        XmlNode _rowWidthNode = null;

        #endregion

        /// <summary>
        /// Passes the element to the base class. No parsing happens here, so every field stays
        /// unset until Initialize runs.
        /// </summary>
        public SMXmlWidget(XmlNode node) : base(node) { }

        #region abstract methods' definition

        /// <summary>
        /// Computed from Type on every read, like the other tests below; no value is cached.
        /// </summary>
        public override bool IsPopup
        {
            get { return Type == "Popup"; }
        }

        /// <summary>
        /// True only for the exact name HBox.
        /// </summary>
        public override bool IsHBox
        {
            get { return Type == "HBox"; }
        }

        /// <summary>
        /// A Tab also counts as a vertical box here, so tabs follow the VBox paths wherever this
        /// test is used.
        /// </summary>
        public override bool IsVBox
        {
            get { return ((Type == "VBox") || (Type == "Tab")); }
        }

        /// <summary>
        /// True only for the exact name ScrollBox.
        /// </summary>
        public override bool IsScrollBox
        {
            get { return Type == "ScrollBox"; }
        }

        public override bool IsTabPane { get { return Type == "TabPane"; } }

        public override bool IsTab { get { return Type == "Tab"; } }

        /// <summary>
        /// Matches any Type that contains Form, so several form-like names pass. A null Type gives
        /// false instead of throwing.
        /// </summary>
        public override bool IsForm
        {
            get { return Type != null && Type.Contains("Form"); }
        }

        /// <summary>
        /// True for three segment type names. Prepare2Save uses this test to add the autogrowmode
        /// key when height is preferred.
        /// </summary>
        public override bool IsSegment
        {
            get { return (Type == "SegmentedUI2") || (Type == "SegmentedUI") || (Type == "Segment"); }
        }

        /// <summary>
        /// Unlike IsBox just below, this test also accepts Tab.
        /// </summary>
        public override bool IsBoxOrTab
        {
            get { return ((Type == "HBox") || (Type == "VBox") || (Type == "Tab")); }
        }

        /// <summary>
        /// Plain boxes only; Tab is excluded.
        /// </summary>
        public override bool IsBox
        {
            get { return ((Type == "HBox") || (Type == "VBox")); }
        }

        /// <summary>
        /// Reads everything from the element in a fixed order and ends by building the templates.
        /// When XmlNode is null nothing happens and the templates stay null, so both save steps
        /// then skip every property.
        /// </summary>
        public override void Initialize()
        {
            if (XmlNode != null)
            {
                // Computing whether this widget is either a form , popup or box
                // Here form or popup means: full-fledged kony form-2 or popup-2 or
                // SMU or Segments or any other form-like widgets not as of yet decided on
                if (Type != null && Type.Contains("Form"))
                {
                    // A Form-named type is split by its wType child: Popup marks a popup and any
                    // other text marks a form. The two flags are always assigned as a pair.
                    XmlNode wTypeNode = XmlNode.SelectSingleNode("wType");
                    if (wTypeNode.InnerText == "Popup")
                    {
                        IsPopup = true;
                        IsForm = false;
                    }
                    else
                    {
                        IsForm = true;
                        IsPopup = false;
                    }
                }
                // Alignment is read only when the widget is neither a form nor a popup. For those,
                // the inherited widgetAlignment keeps whatever it held.
                if (!IsForm && !IsPopup)
                {
                    widgetAlignmentNode = XmlNode.SelectSingleNode("widgetalignment");
                    if (widgetAlignmentNode != null)
                    {
                        widgetAlignment = widgetAlignmentNode.InnerText;
                    }
                }
                // The position text is copied raw into boxPosition; a missing element leaves the
                // field untouched.
                XmlNode positionNode = XmlNode.SelectSingleNode("position");
                if (positionNode != null)
                {
                    boxPosition = positionNode.InnerText;
                }
                // Skinning the widget
                XmlNode skinNode = XmlNode.SelectSingleNode("_skin_");
                // A blank skin and the literal Skin Defaults both collapse to null, so later code
                // only has to test for null to know there is no explicit skin.
                if (skinNode != null)
                {
                    skin = skinNode.InnerText;
                    if ((String.IsNullOrWhiteSpace(skin) || (skin == "Skin Defaults")))
                    {
                        skin = null;
                    }
                }
                // The focus skin follows the same blank-or-default-to-null rule as the skin above.
                XmlNode focusSkinNode = XmlNode.SelectSingleNode("focusSkinID");
                if (focusSkinNode != null)
                {
                    focusskin = focusSkinNode.InnerText;
                    if ((String.IsNullOrWhiteSpace(focusskin) || (focusskin == "Skin Defaults")))
                    {
                        focusskin = null;
                    }
                }
                // The layout direction text is stored as found; a missing element leaves the field
                // unchanged.
                XmlNode autoBoxLayoutDirectionNode = XmlNode.SelectSingleNode("widgetLayoutDirection");
                if (autoBoxLayoutDirectionNode != null)
                {
                    autoBoxLayoutDirection = autoBoxLayoutDirectionNode.InnerText;
                }
                //Dimensional stuff
                XmlNode overridePerferredNode = XmlNode.SelectSingleNode("overridePerferred");
                // Expansion flags compare case-insensitively with true, so TRUE or True set the
                // flag and any other text, including empty, clears it. Only a missing element
                // leaves the prior value.
                XmlNode hExpandNode = XmlNode.SelectSingleNode("hexpand");
                if (hExpandNode != null)
                {
                    if (hExpandNode.InnerText.ToLower() == "true")
                    {
                        hExpand = true;
                    }
                    else
                    {
                        hExpand = false;
                    }
                }
                // Vertical expansion follows the same true-or-false rule as hexpand.
                XmlNode vExpandNode = XmlNode.SelectSingleNode("vexpand");
                if (vExpandNode != null)
                {
                    if (vExpandNode.InnerText.ToLower() == "true")
                    {
                        vExpand = true;
                    }
                    else
                    {
                        vExpand = false;
                    }
                }
                // Weights parse with the current culture's number format. Text that does not parse
                // leaves containerWeightWidth unchanged rather than storing NaN.
                XmlNode containerweightNode = XmlNode.SelectSingleNode("containerweight");
                if (containerweightNode != null)
                {
                    double weightWidth = double.NaN;
                    if (double.TryParse(containerweightNode.InnerText, out weightWidth))
                    {
                        containerWeightWidth = weightWidth;
                    }
                }
                // The container height weight follows the same parse rule, so unparsable text
                // keeps the previous value.
                XmlNode containerHeightNode = XmlNode.SelectSingleNode("containerheight");
                if (containerHeightNode != null)
                {
                    double weightHeight = double.NaN;
                    if (double.TryParse(containerHeightNode.InnerText, out weightHeight))
                    {
                        containerWeightHeight = weightHeight;
                    }
                }
                // Both the x and y children are read from location, and each coordinate is stored
                // only when it parses. For example, x 12 and y abc set location.X to 12 and leave
                // Y as it was.
                XmlNode locationNode = XmlNode.SelectSingleNode("location");
                if (locationNode != null)
                {
                    XmlNode xNode = locationNode.SelectSingleNode("x");
                    double pointValue = double.NaN;
                    if (double.TryParse(xNode.InnerText, out pointValue))
                    {
                        location.X = pointValue;
                    }
                    XmlNode yNode = locationNode.SelectSingleNode("y");
                    if (double.TryParse(yNode.InnerText, out pointValue))
                    {
                        location.Y = pointValue;
                    }
                }
                // screenLevelWidget uses the same case-insensitive true test as the expansion
                // flags.
                XmlNode screenLevelWidgetNode = XmlNode.SelectSingleNode("screenLevelWidget");
                if (screenLevelWidgetNode != null)
                {
                    if (screenLevelWidgetNode.InnerText.ToLower() == "true")
                    {
                        IsScreenLevelWidget = true;
                    }
                    else
                    {
                        IsScreenLevelWidget = false;
                    }
                }
                // usePercent decides IsPercentBox with that same test; a missing element changes
                // nothing.
                XmlNode usePercentNode = XmlNode.SelectSingleNode("usePercent");
                if (usePercentNode != null)
                {
                    if (usePercentNode.InnerText.ToLower() == "true")
                    {
                        IsPercentBox = true;
                    }
                    else
                    {
                        IsPercentBox = false;
                    }
                }
                //Figure out renderer
                XmlNode rendererData = XmlNode.SelectSingleNode("rendererData");
                // The renderer flag is looked up under a child named after the current platform's
                // renderer setting. bool.TryParse accepts true or false in any case, and any other
                // text leaves Renderer unchanged.
                if (rendererData != null)
                {
                    XmlNode rendererNode = rendererData.SelectSingleNode(AppSettings.Settings.PlatformSettings.RendererName);
                    if (rendererNode != null)
                    {
                        bool rendererValue = true;
                        if (bool.TryParse(rendererNode.InnerText, out rendererValue))
                        {
                            Renderer = rendererValue;
                            // Only a false primary value on a form or popup consults the alternate
                            // renderer, and only when one is configured. For example, primary
                            // false and alternate true end with Renderer true, while a primary
                            // true never reads the alternate.
                            if (!Renderer && (IsForm || IsPopup) && AppSettings.Settings.PlatformSettings.AltRendererName != null)
                            {
                                /*try to match the metro thing*/
                                XmlNode altRendererNode = rendererData.SelectSingleNode(AppSettings.Settings.PlatformSettings.AltRendererName);
                                if (altRendererNode != null)
                                {
                                    bool altRendValue = true;
                                    if (bool.TryParse(altRendererNode.InnerText, out altRendValue))
                                    {
                                        Renderer = altRendValue;
                                    }
                                }
                            }
                        }
                    }
                }
                //Layout type for Flex
                layoutTypeNode = XmlNode.SelectSingleNode("layouttype");
                // The node reference is kept as well as its text, because Prepare2Save rewrites
                // this same element in place, or creates one when it is missing.
                if (layoutTypeNode != null)
                {
                    oldLayoutType = layoutTypeNode.InnerText;
                }

                //Scroll Direction for Scroll Boxes
                directionNode = XmlNode.SelectSingleNode("scrolldirection");
                // As with the layout type, directionNode is kept so that Prepare2Save can
                // overwrite its text with the numeric scroll code.
                if (directionNode != null)
                {
                    oldScrollDirection = directionNode.InnerText;
                }

                //rowtemplates
                rowTemplateNode = XmlNode.SelectSingleNode("rowTemplate");
                // Both spellings, rowTemplate and rowtemplate, are accepted, and the camel-case
                // one is tried first.
                if (rowTemplateNode == null) rowTemplateNode = XmlNode.SelectSingleNode("rowtemplate");
                if (rowTemplateNode != null)
                {
                    // A value of none in any case means there is no template, so rowTemplate keeps
                    // whatever it held.
                    if (rowTemplateNode.InnerText.ToLower() != "none")
                    {
                        rowTemplate = rowTemplateNode.InnerText;
                    }
                }
                //Orientation
                XmlNode orientationNode = XmlNode.SelectSingleNode("_orientation_");
                // Orientation is set only for non-blank text. It becomes horizontal when the text
                // contains the horizontal constant name or the digit 1 anywhere, and vertical
                // otherwise, so a value of 0 or a vertical constant gives vertical.
                if (orientationNode != null)
                {
                    if (!String.IsNullOrWhiteSpace(orientationNode.InnerText))
                    {
                        if (orientationNode.InnerText.Contains("constants.BOX_LAYOUT_HORIZONTAL") ||
                            orientationNode.InnerText.Contains("1"))
                        {
                            orientation = "constants.BOX_LAYOUT_HORIZONTAL";
                        }
                        else
                        {
                            orientation = "constants.BOX_LAYOUT_VERTICAL";
                        }
                    }
                }

                //Extract padding
                XmlNodeList marginXML = XmlNode.SelectNodes("_margin_/*");
                // The generic margin children and pixel flag are the defaults; the platform block
                // below can replace both.
                XmlNode paddingInPixelNode = XmlNode.SelectSingleNode("margininpixel");

                // A child named after the current platform holds per-platform overrides for
                // margins and display orientation.
                XmlNode platformNode = XmlNode.SelectSingleNode(AppSettings.Settings.PlatformSettings.Name);
                if (platformNode != null)
                {
                    XmlNodeList platformPadding = platformNode.SelectNodes("_margin_/*");
                    XmlNode platformPaddingInPixelNode = platformNode.SelectSingleNode("marginInPixel");
                    // Platform margins win only when there is at least one of them. The platform's
                    // marginInPixel then replaces the generic flag too, and becomes null when the
                    // platform block lacks it.
                    if (platformPadding != null && platformPadding.Count > 0)
                    {
                        marginXML = platformPadding;
                        paddingInPixelNode = platformPaddingInPixelNode;
                    }
                    XmlNodeList displayOrientationNode = platformNode.SelectNodes("displayOrientation/*");
                    // Only the first displayOrientation child is read, and it overrides the
                    // _orientation_ result above. Here, a text containing the digit 0 or the
                    // horizontal constant name means horizontal.
                    if (displayOrientationNode != null && displayOrientationNode.Count > 0)
                    {
                        if (!String.IsNullOrWhiteSpace(displayOrientationNode[0].InnerText))
                        {
                            if (displayOrientationNode[0].InnerText.Contains("constants.BOX_LAYOUT_HORIZONTAL") ||
                                displayOrientationNode[0].InnerText.Contains("0"))
                            {
                                orientation = "constants.BOX_LAYOUT_HORIZONTAL";
                            }
                            else
                            {
                                orientation = "constants.BOX_LAYOUT_VERTICAL";
                            }
                        }
                    }
                }

                // Margin children are taken by position: first Left, second Top, third Right,
                // fourth Bottom. For example, children 5, 10, 0, 2 give Left 5, Top 10, Right 0,
                // Bottom 2, and any child that fails to parse keeps that side's old value.
                if (marginXML != null && marginXML.Count > 0)
                {
                    double margin = double.NaN;
                    if (double.TryParse(marginXML[0].InnerText, out margin))
                    {
                        Margin.Left = margin;
                    }
                    if (double.TryParse(marginXML[1].InnerText, out margin))
                    {
                        Margin.Top = margin;
                    }
                    if (double.TryParse(marginXML[2].InnerText, out margin))
                    {
                        Margin.Right = margin;
                    }
                    if (double.TryParse(marginXML[3].InnerText, out margin))
                    {
                        Margin.Bottom = margin;
                    }
                    // The pixel flag is considered only when margins were found, using the same
                    // case-insensitive true test as elsewhere.
                    if (paddingInPixelNode != null)
                    {
                        if (paddingInPixelNode.InnerText.ToLower() == "true")
                        {
                            marginInPixel = true;
                        }
                        else
                        {
                            marginInPixel = false;
                        }
                    }
                }
                // On click
                try
                {
                    // onClickNode is kept for the click-to-tap conversion in Prepare2Save. The
                    // onClick string is set only from the tc_onClick_root fallback, and any
                    // exception thrown during these lookups is caught and ignored.
                    onClickNode = XmlNode.SelectSingleNode("onClick");
                    if (onClickNode == null)
                    {
                        // In case of v8x
                        onClickNode = XmlNode.SelectSingleNode("tc_onClick_root");
                        if (onClickNode != null)
                        {
                            onClick = onClickNode.InnerText;
                        }
                    }
                }
                catch (Exception)
                {

                }


                // Each template is parsed into a node owned by the widget's document but not
                // inserted, so it can later be placed with ReplaceChild or AppendChild without
                // importing. Calling Initialize again discards the earlier templates and parses
                // fresh ones.
                using (var xtr = new XmlTextReader(new StringReader(_left_)))
                {
                    _leftNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                using (var xtr = new XmlTextReader(new StringReader(_right_)))
                {
                    _rightNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                using (var xtr = new XmlTextReader(new StringReader(_top_)))
                {
                    _topNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                using (var xtr = new XmlTextReader(new StringReader(_bottom_)))
                {
                    _bottomNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                // Height and Width templates are parsed the same way; their prop child stays until
                // a save step removes it.
                using (var xtr = new XmlTextReader(new StringReader(_height_)))
                {
                    _heightNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                using (var xtr = new XmlTextReader(new StringReader(_width_)))
                {
                    _widthNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                // Center templates come next, each one an independent unattached node.
                using (var xtr = new XmlTextReader(new StringReader(_centerX_)))
                {
                    _centerXNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                using (var xtr = new XmlTextReader(new StringReader(_centerY_)))
                {
                    _centerYNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                // The four min and max templates are parsed even though only Prepare2Save uses
                // them.
                using (var xtr = new XmlTextReader(new StringReader(_minHeight_)))
                {
                    _minHeightNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                using (var xtr = new XmlTextReader(new StringReader(_maxHeight_)))
                {
                    _maxHeightNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                using (var xtr = new XmlTextReader(new StringReader(_minWidth_)))
                {
                    _minWidthNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
                using (var xtr = new XmlTextReader(new StringReader(_maxWidth_)))
                {
                    _maxWidthNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                // Row templates are built for every widget, whatever its type.
                using(var xtr = new XmlTextReader(new StringReader(_rowHeight_)))
                {
                    _rowHeightNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                using(var xtr = new XmlTextReader(new StringReader(_rowWidth_)))
                {
                    _rowWidthNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }

                // The defaultunit element starts at 0. Prepare2Save sets its text from unit and
                // swaps it in for flex widgets.
                using (var xtr = new XmlTextReader(new StringReader("<defaultunit>0</defaultunit>")))
                {
                    unitNode = XmlNode.OwnerDocument.ReadNode(xtr);
                }
            }
        }

        /// <summary>
        /// Writes the converted state back into the element. The steps run in a set order: rename
        /// the type, encode scroll direction, encode and place the layout type, fill each property
        /// template, set the default unit, turn a click into a touch-end event, swap the templates
        /// in for flex widgets and children, and rehome the children of a removed widget. It relies
        /// on Initialize having created the templates, and a null XmlNode skips everything.
        /// </summary>
        public override void Prepare2Save()
        {
            // Stays empty when the element's name is the Form2 name checked below; otherwise it
            // holds the name, and the later TabPane test reads it.
            string originalType = "";
            if (XmlNode != null)
            {
                // Changing the wtype
                if (!String.IsNullOrEmpty(newtype))
                {
                    // The flex form type needs no rename. The container and scroll container types
                    // set both the name child and the wType child, so the later name check already
                    // sees the new type; any other newtype value changes nothing.
                    if (newtype == "kony.ui.FlexForm")
                    { // Change nothing, as it is supposed to be same as V8x
                    }
                    else if (newtype == "kony.ui.FlexContainer")
                    {
                        XmlNode.SelectSingleNode("name").InnerText = newtype;
                        XmlNode.SelectSingleNode("wType").InnerText = "FlexContainer";
                    }
                    else if (newtype == "kony.ui.FlexScrollContainer")
                    {
                        XmlNode.SelectSingleNode("name").InnerText = newtype;
                        XmlNode.SelectSingleNode("wType").InnerText = "FlexScrollContainer";
                    }
                }
                // Scroll directions map to codes: horizontal 1, vertical 2, both 3, none 4. An
                // unrecognised value, or no scrolldirection element found by Initialize, leaves
                // the text untouched.
                if (directionNode != null && !String.IsNullOrEmpty(newScrollDirection))
                {
                    if (newScrollDirection == "kony.flex.SCROLL_HORIZONTAL")
                    {
                        directionNode.InnerText = "1";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_VERTICAL")
                    {
                        directionNode.InnerText = "2";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_BOTH")
                    {
                        directionNode.InnerText = "3";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_NONE")
                    {
                        directionNode.InnerText = "4";
                    }
                }

                // When the element had no layouttype, a fresh detached one with text 0 is created,
                // so the steps below always have a node to edit.
                if (layoutTypeNode == null)
                {
                    using (var xtr = new XmlTextReader(new StringReader("<layouttype>0</layouttype>")))
                    {
                        layoutTypeNode = XmlNode.OwnerDocument.ReadNode(xtr);
                    }
                }
                // if newLayoutType is provided
                if (layoutTypeNode != null && !String.IsNullOrEmpty(newLayoutType))
                {
                    if (newLayoutType == "kony.flex.FREE_FORM")
                    {
                        layoutTypeNode.InnerText = "2";
                    }
                    else if (newLayoutType == "kony.flex.FLOW_HORIZONTAL")
                    {
                        layoutTypeNode.InnerText = "3";
                    }
                    else if (newLayoutType == "kony.flex.FLOW_VERTICAL")
                    {
                        layoutTypeNode.InnerText = "4";
                    }
                }

                //if layouttype node is not found to replace then add it.
                if (layoutTypeNode != null && XmlNode.SelectSingleNode("name").InnerText == "kony.ui.Form2")
                {
                    // For the Form2 name the node is appended. AppendChild on a node that is
                    // already under this element moves it to the end rather than copying it.
                    XmlNode.AppendChild(layoutTypeNode);
                }
                else // v8 and v7 cases.Do not add the node is no new type is provided
                {
                    // Finding the replaced wtype
                    originalType = XmlNode.SelectSingleNode("name").InnerText;
                    // originalType is read after the rename above, so a box converted to a flex
                    // container takes this path and gets its layouttype placed: appended when the
                    // element has none, otherwise replacing the existing one.
                    if (originalType == "kony.ui.FlexContainer")
                    {
                        if (XmlNode.SelectSingleNode("layouttype") == null)
                        {
                            XmlNode.AppendChild(layoutTypeNode);
                        }
                        else
                            ResetXMLNodeValue("layouttype", layoutTypeNode);
                    }
                }// else v7 or v8 or any

                // Row height
                if (_rowHeightNode != null && !string.IsNullOrEmpty(rowHeight))
                {
                    // Text that contains nan in any case, such as a formatted NaN, skips filling
                    // and leaves the template unchanged and non-null. Otherwise the unit is the
                    // widget's unit, unless ChangedProps holds an entry under the template's prop
                    // text.
                    if (!rowHeight.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _rowHeightNode.ChildNodes[0];
                        XmlNode typeNode = _rowHeightNode.ChildNodes[1];
                        XmlNode valueNode = _rowHeightNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;

                        if (valueNode != null)
                        {
                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            // Suffixes follow the unit: for rowHeight 40, DP gives 40dp, PX 40px
                            // and PERCENTAGE 40%. PREFERRED ignores the number, sets type to ref
                            // and value to preferred, and any other unit leaves value empty.
                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = rowHeight + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = rowHeight + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = rowHeight + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            // The prop child is only a lookup label, so it is removed before the
                            // template is inserted; the saved element keeps just type and value.
                            _rowHeightNode.RemoveChild(propNode);
                        }
                    }
                }

                else _rowHeightNode = null;

                // Row width
                if (_rowWidthNode != null && !string.IsNullOrEmpty(rowWidth))
                {
                    // Row width follows the row height steps exactly, keyed in ChangedProps by
                    // rowWidth.
                    if (!rowWidth.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _rowWidthNode.ChildNodes[0];
                        XmlNode typeNode = _rowWidthNode.ChildNodes[1];
                        XmlNode valueNode = _rowWidthNode.ChildNodes[2];

                        if (valueNode != null)
                        {
                            DefaultUnit effectiveUnit = unit;
                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            // The same suffix mapping applies, e.g. rowWidth 100 with PERCENTAGE
                            // becomes 100%.
                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = rowWidth + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = rowWidth + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = rowWidth + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            _rowWidthNode.RemoveChild(propNode);
                        }


                    }
                }
                else _rowWidthNode = null;


                // Height
                if (_heightNode != null && !string.IsNullOrEmpty(height))
                {
                    // Height differs from the row blocks in two ways. Its DP case falls back to
                    // the type child when no value child exists, and a preferred height on a flex
                    // or segment widget also adds autogrowmode.
                    if (!height.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _heightNode.ChildNodes[0];
                        XmlNode typeNode = _heightNode.ChildNodes[1];
                        XmlNode valueNode = _heightNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;


                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        // When ChildNodes[2] is null, as after an earlier pass has removed prop,
                        // ChildNodes[1] is the value element, so the DP text reaches it through
                        // typeNode.
                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            if (valueNode != null)
                                valueNode.InnerText = height + "dp";
                            else if (typeNode != null)
                                typeNode.InnerText = height + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = height + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = height + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                            // A preferred height on a flex container or a segment also needs
                            // autogrowmode set to 1, which AddAutoGrowModeKey adds or replaces.
                            if (IsFlex || IsSegment)
                            {
                                AddAutoGrowModeKey(XmlNode);
                            }
                        }
                        // Removing prop leaves type and value as the only children when the
                        // template is swapped in.
                        _heightNode.RemoveChild(propNode);
                    }

                }
                else
                    _heightNode = null;

                // MinHeight
                if (_minHeightNode != null && !string.IsNullOrEmpty(minHeight))
                {
                    // Min height is written only when the template still has a third child; its
                    // prop text, Min Height, is the ChangedProps key.
                    if (!minHeight.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _minHeightNode.ChildNodes[0];
                        XmlNode typeNode = _minHeightNode.ChildNodes[1];
                        XmlNode valueNode = _minHeightNode.ChildNodes[2];
                        if (valueNode != null)
                        {
                            DefaultUnit effectiveUnit = unit;

                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            // For example, minHeight 20 with a DP unit becomes 20dp.
                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = minHeight + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = minHeight + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = minHeight + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            _minHeightNode.RemoveChild(propNode);
                        }
                    }
                }

                else _minHeightNode = null;

                // MaxHeight
                if (_maxHeightNode != null && !string.IsNullOrEmpty(maxHeight))
                {
                    // Max height mirrors min height, with the key Max Height.
                    if (!maxHeight.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _maxHeightNode.ChildNodes[0];
                        XmlNode typeNode = _maxHeightNode.ChildNodes[1];
                        XmlNode valueNode = _maxHeightNode.ChildNodes[2];
                        if (valueNode != null)
                        {
                            DefaultUnit effectiveUnit = unit;

                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = maxHeight + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = maxHeight + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = maxHeight + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            _maxHeightNode.RemoveChild(propNode);
                        }
                    }
                }

                else _maxHeightNode = null;

                // Width
                if (_widthNode != null && !string.IsNullOrEmpty(width))
                {
                    // Width has the same DP fallback to the type child as Height, but no
                    // autogrowmode step.
                    if (!width.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _widthNode.ChildNodes[0];
                        XmlNode typeNode = _widthNode.ChildNodes[1];
                        XmlNode valueNode = _widthNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;


                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }


                        // Width 320 with DP becomes 320dp, or 320px with PX.
                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            if (valueNode != null)
                                valueNode.InnerText = width + "dp";
                            else if (typeNode != null)
                                typeNode.InnerText = width + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = width + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = width + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _widthNode.RemoveChild(propNode);
                    }
                }
                else _widthNode = null;

                // MinWidth
                if (_minWidthNode != null && !string.IsNullOrEmpty(minWidth))
                {
                    // Min width mirrors min height, keyed by Min Width.
                    if (!minWidth.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _minWidthNode.ChildNodes[0];
                        XmlNode typeNode = _minWidthNode.ChildNodes[1];
                        XmlNode valueNode = _minWidthNode.ChildNodes[2];
                        if (valueNode != null)
                        {
                            DefaultUnit effectiveUnit = unit;

                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = minWidth + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = minWidth + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = minWidth + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            _minWidthNode.RemoveChild(propNode);
                        }
                    }
                }
                else _minWidthNode = null;

                // MaxWidth
                if (_maxWidthNode != null && !string.IsNullOrEmpty(maxWidth))
                {
                    // Max width mirrors max height, keyed by Max Width.
                    if (!maxWidth.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _maxWidthNode.ChildNodes[0];
                        XmlNode typeNode = _maxWidthNode.ChildNodes[1];
                        XmlNode valueNode = _maxWidthNode.ChildNodes[2];
                        if (valueNode != null)
                        {
                            DefaultUnit effectiveUnit = unit;

                            if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                            {
                                effectiveUnit = ChangedProps[propNode.InnerText];
                            }

                            if (effectiveUnit == DefaultUnit.DP)
                            {
                                valueNode.InnerText = maxWidth + "dp";
                            }
                            else if (effectiveUnit == DefaultUnit.PX)
                            {
                                valueNode.InnerText = maxWidth + "px";
                            }
                            else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                            {
                                valueNode.InnerText = maxWidth + "%";
                            }
                            else if (effectiveUnit == DefaultUnit.PREFERRED)
                            {
                                typeNode.InnerText = "ref";
                                valueNode.InnerText = "preferred";
                            }
                            _maxWidthNode.RemoveChild(propNode);
                        }
                    }
                }
                else _maxWidthNode = null;

                // Top
                if (_topNode != null && !string.IsNullOrEmpty(top))
                {
                    // Top, like Height, Width and Left, has the DP fallback to the type child.
                    // Bottom, Right and the center properties write to value directly.
                    if (!top.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _topNode.ChildNodes[0];
                        XmlNode typeNode = _topNode.ChildNodes[1];
                        XmlNode valueNode = _topNode.ChildNodes[2];

                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        // For example, top 8 with DP gives 8dp and with PERCENTAGE gives 8%.
                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            if (valueNode != null)
                                valueNode.InnerText = top + "dp";
                            else if (typeNode != null)
                                typeNode.InnerText = top + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = top + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = top + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _topNode.RemoveChild(propNode);
                    }
                }
                else _topNode = null;

                // Bottom
                if (_bottomNode != null && !string.IsNullOrEmpty(bottom))
                {
                    // Bottom uses its prop text Bottom for the override lookup and always writes
                    // the value child.
                    if (!bottom.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _bottomNode.ChildNodes[0];
                        XmlNode typeNode = _bottomNode.ChildNodes[1];
                        XmlNode valueNode = _bottomNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            valueNode.InnerText = bottom + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = bottom + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = bottom + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _bottomNode.RemoveChild(propNode);
                    }
                }
                else _bottomNode = null;

                // Left
                if (_leftNode != null && !string.IsNullOrEmpty(left))
                {
                    // Left has the same DP fallback to the type child as Top.
                    if (!left.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _leftNode.ChildNodes[0];
                        XmlNode typeNode = _leftNode.ChildNodes[1];
                        XmlNode valueNode = _leftNode.ChildNodes[2];

                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            if (valueNode != null)
                                valueNode.InnerText = left + "dp";
                            else if (typeNode != null)
                                typeNode.InnerText = left + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = left + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = left + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _leftNode.RemoveChild(propNode);
                    }
                }
                else _leftNode = null;

                // Right
                if (_rightNode != null && !string.IsNullOrEmpty(right))
                {
                    // Right follows the Bottom pattern and writes the value child for every unit.
                    if (!right.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _rightNode.ChildNodes[0];
                        XmlNode typeNode = _rightNode.ChildNodes[1];
                        XmlNode valueNode = _rightNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            valueNode.InnerText = right + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = right + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = right + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _rightNode.RemoveChild(propNode);
                    }
                }
                else _rightNode = null;

                // CenterX
                if (_centerXNode != null && !string.IsNullOrEmpty(centerX))
                {
                    // Center X is looked up in ChangedProps under Center X, with the space, taken
                    // from its prop child.
                    if (!centerX.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _centerXNode.ChildNodes[0];
                        XmlNode typeNode = _centerXNode.ChildNodes[1];
                        XmlNode valueNode = _centerXNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            valueNode.InnerText = centerX + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = centerX + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = centerX + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _centerXNode.RemoveChild(propNode);
                    }
                }
                else _centerXNode = null;

                // CenterY
                if (_centerYNode != null && !string.IsNullOrEmpty(centerY))
                {
                    // Center Y follows Center X, keyed by Center Y.
                    if (!centerY.ToLower().Contains("nan"))
                    {
                        XmlNode propNode = _centerYNode.ChildNodes[0];
                        XmlNode typeNode = _centerYNode.ChildNodes[1];
                        XmlNode valueNode = _centerYNode.ChildNodes[2];
                        DefaultUnit effectiveUnit = unit;

                        if (ChangedProps.ContainsKey(propNode.InnerText)) // if the node is the one user changed from ui to something different
                        {
                            effectiveUnit = ChangedProps[propNode.InnerText];
                        }

                        if (effectiveUnit == DefaultUnit.DP)
                        {
                            valueNode.InnerText = centerY + "dp";
                        }
                        else if (effectiveUnit == DefaultUnit.PX)
                        {
                            valueNode.InnerText = centerY + "px";
                        }
                        else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                        {
                            valueNode.InnerText = centerY + "%";
                        }
                        else if (effectiveUnit == DefaultUnit.PREFERRED)
                        {
                            typeNode.InnerText = "ref";
                            valueNode.InnerText = "preferred";
                        }
                        _centerYNode.RemoveChild(propNode);
                    }
                }
                else _centerYNode = null;

                // Only flex widgets get a defaultunit element: DP writes 2, PX 1 and PERCENTAGE 0,
                // and any other unit leaves the template's 0. The node then replaces an existing
                // defaultunit child or is appended.
                if (IsFlex)
                {
                    if (unitNode != null)
                    {
                        if (unit == DefaultUnit.DP)
                            unitNode.InnerText = "2";
                        else if (unit == DefaultUnit.PX)
                            unitNode.InnerText = "1";
                        else if (unit == DefaultUnit.PERCENTAGE)
                            unitNode.InnerText = "0";

                        ResetXMLNodeValue("defaultunit", unitNode);

                    }
                    else
                    {
                        // Reached when unitNode was never built; only a debug line is written and
                        // the element is unchanged.
                        Debug.WriteLine("fagag");
                    }
                }
                //Changing click to taps
                if (AppSettings.Settings.mapBoxClick2FlexTap && onClickNode != null)
                {
                    // remove onclick node
                    XmlNode.RemoveChild(onClickNode);
                    // Create event_onTouchEnd node
                    XmlNodeList onClickChildren = onClickNode.ChildNodes;
                    // With the setting on, the onClick element is detached and its children are
                    // moved into a new event_onTouchEnd element, which is appended last.
                    using (var xtr = new XmlTextReader(new StringReader("<event_onTouchEnd></event_onTouchEnd>")))
                    {
                        XmlNode event_onTouchEnd = XmlNode.OwnerDocument.ReadNode(xtr);
                        // Prepending from the last child to the first keeps the original order:
                        // children A, B, C go in as C, then B before it, then A, giving A, B, C.
                        // Each move also removes the child from the live list, and walking
                        // backward keeps the remaining indexes valid.
                        for (int i = onClickChildren.Count - 1; i >= 0; i--)
                        {
                            event_onTouchEnd.PrependChild(onClickChildren[i]);
                        }

                        // The new event element is appended even when the click element had no
                        // children, in which case it is empty.
                        XmlNode.AppendChild(event_onTouchEnd);
                    }

                }
                //Check if this widget is a flex children and alter the properties accordingly
                if (IsFlexChild || IsFlex)
                {
                    // Templates are swapped in only for flex widgets and their children. Each name
                    // selects the existing child to replace, and a template left null because its
                    // value was empty leaves the element's own child as it was.
                    if (_leftNode != null) ResetXMLNodeValue("_left_", _leftNode);
                    if (_rightNode != null) ResetXMLNodeValue("_right_", _rightNode);
                    if (_topNode != null) ResetXMLNodeValue("_top_", _topNode);
                    if (_bottomNode != null) ResetXMLNodeValue("_bottom_", _bottomNode);
                    if (_heightNode != null) ResetXMLNodeValue("_height_", _heightNode);
                    if (_minHeightNode != null) ResetXMLNodeValue("_minheight_", _minHeightNode);
                    if (_maxHeightNode != null) ResetXMLNodeValue("_maxheight_", _maxHeightNode);
                    if (_widthNode != null) ResetXMLNodeValue("_width_", _widthNode);
                    if (_minWidthNode != null) ResetXMLNodeValue("_minwidth_", _minWidthNode);
                    if (_maxWidthNode != null) ResetXMLNodeValue("_maxwidth_", _maxWidthNode);
                    if (_centerXNode != null) ResetXMLNodeValue("centerx", _centerXNode);
                    if (_centerYNode != null) ResetXMLNodeValue("centery", _centerYNode);
                    // The row templates are swapped the same way, under lower-case lookup names.
                    if (_rowHeightNode != null) ResetXMLNodeValue("_rowheight_", _rowHeightNode);
                    if (_rowWidthNode != null) ResetXMLNodeValue("_rowwidth_", _rowWidthNode);
                    // Not adding again if it is for TabPane because a flexform widget was earlier added the layout-type
                    //parent and same crashes the kony.
                    if (layoutTypeNode != null && NewLayoutType != null && originalType != "kony.ui.TabPane")
                        ResetXMLNodeValue("_layouttype_", layoutTypeNode);
                }

                // A removed widget's child elements are handed to the nearest ancestor that is not
                // removed. For example, if Parent is removed but its own parent is not, the
                // children go to the grandparent; if every ancestor is removed, ancestor ends null
                // and nothing moves.
                if (IsRemoved)
                {
                    //search ancestors for non-removed widgets and attach the children under that.
                    CodeWidget ancestor = Parent;
                    while (ancestor != null)
                    {
                        if (ancestor.IsRemoved)
                        {
                            ancestor = ancestor.Parent;
                        }
                        else
                        {
                            break;
                        }
                    }
                    XmlNodeList childrenNodes = XmlNode.SelectNodes("children/*");
                    if (childrenNodes != null && ancestor != null)
                    {
                        // The ancestor is cast to XmlWidget to reach its element; a null element
                        // skips the move.
                        XmlNode parentNode = (ancestor as XmlWidget).XmlNode;
                        if (parentNode != null)
                        {
                            // Each child is detached from this element, and a deep import of it is
                            // appended to the ancestor's children element, which keeps the
                            // original order. Afterwards the ancestor's children must hold an
                            // entry whose text equals this widget's ID, since First throws when
                            // none matches; that entry is then removed.
                            XmlNode parentChildren = parentNode.SelectSingleNode("children");
                            for (int i = 0; i < childrenNodes.Count; i++)
                            {
                                XmlNode child = childrenNodes[i];
                                child.ParentNode.RemoveChild(child);
                                parentChildren.AppendChild(parentNode.OwnerDocument.ImportNode(child, true));
                            }
                            parentChildren.RemoveChild(parentChildren.ChildNodes.Cast<XmlNode>().First(n => n.InnerText == ID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds autogrowmode with value 1 to this widget's own XmlNode, replacing an existing
        /// autogrowmode child so that only one remains.
        /// </summary>
        private void AddAutoGrowModeKey(XmlNode xmlNode)
        {
            // Add autogrowmode property.
            XmlNode node = null;
            using (var xtr = new XmlTextReader(new StringReader("<autogrowmode>1</autogrowmode>")))
            {
                node = XmlNode.OwnerDocument.ReadNode(xtr);
            }
            if (XmlNode.SelectSingleNode("autogrowmode") == null)
            {
                XmlNode.AppendChild(node);
            }
            else
            {
                ResetXMLNodeValue("autogrowmode", node);
            }
        }

        /// <summary>
        /// Fills and swaps only the eight position and size templates, without the type, layout,
        /// unit, event or removal steps of Prepare2Save. Unit overrides are looked up by fixed
        /// names rather than by the prop text, and the text is built first, then written to value
        /// or, when value is missing, to type.
        /// </summary>
        public override void UpdatePositionalData()
        {
            // Height
            if (_heightNode != null && !string.IsNullOrEmpty(height))
            {
                if (!height.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _heightNode.ChildNodes[0];
                    XmlNode typeNode = _heightNode.ChildNodes[1];
                    XmlNode valueNode = _heightNode.ChildNodes[2];
                    DefaultUnit effectiveUnit = unit;
                    // An empty stringValue, from a unit outside the four handled, means nothing is
                    // written, though prop is still removed.
                    string stringValue = "";
                    // The literal key Height matches the template's prop text, so the override
                    // found here is the same one Prepare2Save would find.
                    if (ChangedProps.ContainsKey("Height")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Height"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = height + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = height + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = height + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        // For preferred, type becomes ref before the shared write puts preferred
                        // into value.
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }

                    // When ChildNodes[2] is null the template holds fewer children, and the text
                    // goes to the second child instead.
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }
                    _heightNode.RemoveChild(propNode);
                }

            }
            else
                _heightNode = null;

            // Width
            if (_widthNode != null && !string.IsNullOrEmpty(width))
            {
                if (!width.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _widthNode.ChildNodes[0];
                    XmlNode typeNode = _widthNode.ChildNodes[1];
                    XmlNode valueNode = _widthNode.ChildNodes[2];
                    string stringValue = "";
                    DefaultUnit effectiveUnit = unit;


                    // Width resolves its unit under the key Width, then uses the same
                    // build-then-write step as Height.
                    if (ChangedProps.ContainsKey("Width")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Width"];
                    }


                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = width + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = width + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = width + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }
                    _widthNode.RemoveChild(propNode);
                }
            }
            else _widthNode = null;

            // Top
            if (_topNode != null && !string.IsNullOrEmpty(top))
            {
                if (!top.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _topNode.ChildNodes[0];
                    XmlNode typeNode = _topNode.ChildNodes[1];
                    XmlNode valueNode = _topNode.ChildNodes[2];
                    string stringValue = "";
                    DefaultUnit effectiveUnit = unit;

                    // Top uses the key Top; for example, top 16 with PX writes 16px.
                    if (ChangedProps.ContainsKey("Top")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Top"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = top + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = top + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = top + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }
                    _topNode.RemoveChild(propNode);
                }
            }
            else _topNode = null;

            // Bottom
            if (_bottomNode != null && !string.IsNullOrEmpty(bottom))
            {
                if (!bottom.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _bottomNode.ChildNodes[0];
                    XmlNode typeNode = _bottomNode.ChildNodes[1];
                    XmlNode valueNode = _bottomNode.ChildNodes[2];
                    string stringValue = "";
                    DefaultUnit effectiveUnit = unit;

                    // Bottom uses the key Bottom and the same write-to-value-or-type step.
                    if (ChangedProps.ContainsKey("Bottom")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Bottom"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = bottom + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = bottom + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = bottom + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }

                    _bottomNode.RemoveChild(propNode);
                }
            }
            else _bottomNode = null;

            // Left
            if (_leftNode != null && !string.IsNullOrEmpty(left))
            {
                if (!left.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _leftNode.ChildNodes[0];
                    XmlNode typeNode = _leftNode.ChildNodes[1];
                    XmlNode valueNode = _leftNode.ChildNodes[2];
                    string stringValue = "";
                    DefaultUnit effectiveUnit = unit;

                    // Left uses the key Left.
                    if (ChangedProps.ContainsKey("Left")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Left"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = left + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = left + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = left + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }

                    _leftNode.RemoveChild(propNode);
                }
            }
            else _leftNode = null;

            // Right
            if (_rightNode != null && !string.IsNullOrEmpty(right))
            {
                if (!right.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _rightNode.ChildNodes[0];
                    XmlNode typeNode = _rightNode.ChildNodes[1];
                    XmlNode valueNode = _rightNode.ChildNodes[2];
                    DefaultUnit effectiveUnit = unit;
                    string stringValue = "";

                    // Right uses the key Right.
                    if (ChangedProps.ContainsKey("Right")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Right"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = right + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = right + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = right + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }
                    _rightNode.RemoveChild(propNode);
                }
            }
            else _rightNode = null;

            // CenterX
            if (_centerXNode != null && !string.IsNullOrEmpty(centerX))
            {
                if (!centerX.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _centerXNode.ChildNodes[0];
                    XmlNode typeNode = _centerXNode.ChildNodes[1];
                    XmlNode valueNode = _centerXNode.ChildNodes[2];
                    string stringValue = "";
                    DefaultUnit effectiveUnit = unit;

                    // Center X uses the key Center X, with the space, matching its prop text.
                    if (ChangedProps.ContainsKey("Center X")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Center X"];
                    }

                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = centerX + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = centerX + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = centerX + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }

                    _centerXNode.RemoveChild(propNode);
                }
            }
            else _centerXNode = null;

            // CenterY
            if (_centerYNode != null && !string.IsNullOrEmpty(centerY))
            {
                if (!centerY.ToLower().Contains("nan"))
                {
                    XmlNode propNode = _centerYNode.ChildNodes[0];
                    XmlNode typeNode = _centerYNode.ChildNodes[1];
                    XmlNode valueNode = _centerYNode.ChildNodes[2];
                    DefaultUnit effectiveUnit = unit;

                    // Center Y uses the key Center Y; stringValue is declared after the lookup but
                    // starts empty, as in the other blocks.
                    if (ChangedProps.ContainsKey("Center Y")) // if the node is the one user changed from ui to something different
                    {
                        effectiveUnit = ChangedProps["Center Y"];
                    }
                    string stringValue = "";
                    if (effectiveUnit == DefaultUnit.DP)
                    {
                        stringValue = centerY + "dp";
                    }
                    else if (effectiveUnit == DefaultUnit.PX)
                    {
                        stringValue = centerY + "px";
                    }
                    else if (effectiveUnit == DefaultUnit.PERCENTAGE)
                    {
                        stringValue = centerY + "%";
                    }
                    else if (effectiveUnit == DefaultUnit.PREFERRED)
                    {
                        typeNode.InnerText = "ref";
                        stringValue = "preferred";
                    }
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        if (valueNode != null)
                            valueNode.InnerText = stringValue;
                        else if (typeNode != null)
                            typeNode.InnerText = stringValue;
                    }
                    _centerYNode.RemoveChild(propNode);
                }
            }
            else _centerYNode = null;

            // Check if this widget is a flex children and alter the properties accordingly
            if (IsFlexChild || IsFlex)
            {
                // Only the eight templates this method fills are swapped in; the min, max and row
                // templates are left for Prepare2Save.
                if (_leftNode != null) ResetXMLNodeValue("_left_", _leftNode);
                if (_rightNode != null) ResetXMLNodeValue("_right_", _rightNode);
                if (_topNode != null) ResetXMLNodeValue("_top_", _topNode);
                if (_bottomNode != null) ResetXMLNodeValue("_bottom_", _bottomNode);
                if (_heightNode != null) ResetXMLNodeValue("_height_", _heightNode);
                if (_widthNode != null) ResetXMLNodeValue("_width_", _widthNode);
                if (_centerXNode != null) ResetXMLNodeValue("centerx", _centerXNode);
                if (_centerYNode != null) ResetXMLNodeValue("centery", _centerYNode);
            }
        }

        /// <summary>
        /// Replaces the first child that matches the lookup path with newValue, or appends newValue
        /// when none matches. newValue must belong to this element's document, and if it is already
        /// a child, placing it moves it. The lookup name only selects what is replaced, so the
        /// inserted element keeps its own name.
        /// </summary>
        private void ResetXMLNodeValue(string property, XmlNode newValue)
        {
            XmlNode existing = XmlNode.SelectSingleNode(property);

            if (existing != null)
                XmlNode.ReplaceChild(newValue, existing);
            else
                XmlNode.AppendChild(newValue);
        }

        /// <summary>
        /// Gives clonedWidget deep copies of the eight position and size templates, so filling one
        /// widget's templates cannot change the other's. Null templates stay null, the min, max and
        /// row templates and all other state are not copied, and each clone belongs to the same
        /// document but is unattached.
        /// </summary>
        public void ClonePositionalAndDimensionalProperties(SMXmlWidget clonedWidget)
        {
            clonedWidget._heightNode = (_heightNode != null ? _heightNode.Clone() : null);
            clonedWidget._widthNode = (_widthNode != null ? _widthNode.Clone() : null);
            clonedWidget._leftNode = (_leftNode != null ? _leftNode.Clone() : null);
            clonedWidget._rightNode = (_rightNode != null ? _rightNode.Clone() : null);
            clonedWidget._topNode = (_topNode != null ? _topNode.Clone() : null);
            clonedWidget._bottomNode = (_bottomNode != null ? _bottomNode.Clone() : null);
            clonedWidget._centerXNode = (_centerXNode != null ? _centerXNode.Clone() : null);
            clonedWidget._centerYNode = (_centerYNode != null ? _centerYNode.Clone() : null);
        }

        #endregion
    }
}

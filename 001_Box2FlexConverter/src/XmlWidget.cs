/*
 * Wraps one widget element of the project XML so its box-layout settings can be read into the
 * CodeWidget base and the converted flex settings written back. The constructor takes the widget's
 * type and ID from the element. Initialize then reads skins, sizes, margins, renderer flags,
 * layout and click data, and builds a detached flexConstraints fragment and a defaultUnit element
 * in the same document. Prepare2Save must come after Initialize, because it writes the base
 * class's new type, direction, layout, size and unit values into the node references Initialize
 * cached. It then appends those fragments, turns onClick into event_onTouchEnd, and moves the
 * children of removed widgets up to the nearest kept ancestor. SetParent and RearrangeChildren
 * also depend on Initialize and on the parent-child links.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Box2FlexConverter
{
    public class XmlWidget : CodeWidget, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// The widget's own element. Every read and write in this class goes through it, and when
        /// it is null, Initialize and Prepare2Save do nothing.
        /// </summary>
        public XmlNode XmlNode { get; set; }
        /// <summary>
        /// Parsed from the flexConstraints template in Initialize. It stays detached until
        /// Prepare2Save appends it for flex widgets and flex children.
        /// </summary>
        internal XmlNode flexNode = null;
        /// <summary>
        /// directionNode, layoutTypeNode and rowTemplateNode point into the widget's own element.
        /// The top through rowWidth node fields point into flexNode instead. All of them stay null
        /// until Initialize runs.
        /// </summary>
        public XmlNode directionNode = null;
        public XmlNode layoutTypeNode = null;
        public XmlNode rowHeightNode = null;
        public XmlNode rowWidthNode = null;
        public XmlNode leftNode = null;
        public XmlNode topNode = null;
        public XmlNode heightNode = null;
        public XmlNode widthNode = null;
        /// <summary>
        /// A defaultUnit element created in Initialize. Prepare2Save fills it with a unit code and
        /// appends it only for flex widgets.
        /// </summary>
        internal XmlNode unitNode = null;
        public XmlNode minHeightNode = null;
        public XmlNode minWidthNode = null;
        public XmlNode maxHeightNode = null;
        public XmlNode maxWidthNode = null;
        public XmlNode rightNode = null;
        public XmlNode bottomNode = null;
        public XmlNode centerXNode = null;
        public XmlNode centerYNode = null;
        /// <summary>
        /// Found in Initialize under "onClick" or "tc_onClick_root". It is removed from the widget
        /// and converted to event_onTouchEnd when mapBoxClick2FlexTap is on.
        /// </summary>
        public XmlNode onClickNode = null;
        public XmlNode widgetAlignmentNode = null;
        public XmlNode rowTemplateNode = null;

        /// <summary>
        /// NaN means sizePercent was absent or unparseable. SetParent copies one of these two into
        /// containerWeight, depending on the parent's direction.
        /// </summary>
        internal double containerWeightWidth = double.NaN;
        internal double containerWeightHeight = double.NaN;

        /// <summary>
        /// A null node leaves Type, ID and XmlNode unset.
        /// </summary>
        public XmlWidget(XmlNode node)
        {
            if (node != null)
            {
                XmlNode = node;
                // CONVBO projects keep the type in the xsi:type attribute and the ID in an "ID"
                // child; other project types use "wType" and "id" children. Both lookups expect
                // the attribute or child to exist.
                Type = AppSettings.Settings.ProjectType == BXProjectType.CONVBO ? node.Attributes["xsi:type"].Value : node.SelectSingleNode("wType").InnerText;
                ID = AppSettings.Settings.ProjectType == BXProjectType.CONVBO ? node.SelectSingleNode("ID").InnerText : node.SelectSingleNode("id").InnerText;
            }
        }

        /// <summary>
        /// Sorts the children by NewIndex and then by OldIndex. LINQ ordering is stable, so equal
        /// keys keep their list order. The sorted list is built first. Then every child's element
        /// is removed and re-appended in the new order, so the XML order matches the sort. Each
        /// child must be an XmlWidget whose element sits directly under this one.
        /// </summary>
        public void RearrangeChildren()
        {
            var newChildList = Children.OrderBy(x => x.NewIndex).ThenBy(x => x.OldIndex).ToList();

            if (XmlNode != null)
            {
                Logger.Log(MessageSourceType.Save, MessageType.Information, "Some child widgets are placed in incorrect order. Hence trying to crrect it now");

                try
                {
                    foreach (var child in Children)
                    {
                        XmlNode.RemoveChild((child as XmlWidget).XmlNode);
                    }

                    foreach (var child in newChildList)
                    {
                        XmlNode.AppendChild((child as XmlWidget).XmlNode);
                    }
                }
                catch (Exception)
                {
                    // A failure part-way can leave some child elements removed and not
                    // re-appended; it is only logged here.
                    Logger.Log(MessageSourceType.Save, MessageType.Error, "Rearranging teh child widgets is failed. Some widgets may not appear in eclipse project. Please try conversion again");
                }
            }
        }

        /// <summary>
        /// Children of forms and vertical containers share space vertically, so they take their
        /// height weight; children of anything else take their width weight. Call it after
        /// Initialize, or the weight stays NaN.
        /// </summary>
        public void SetParent(XmlWidget parent)
        {
            Parent = parent;
            if (parent.IsForm || parent.IsVerticalContainer)
            {
                containerWeight = containerWeightHeight;
            }
            else
            {
                containerWeight = containerWeightWidth;
            }
        }

        /// <summary>
        /// A template with every position and size element empty, every unit set to dp and zOrder
        /// 1. Initialize parses it again for each widget, so each widget owns its own copy.
        /// </summary>
        private string flexConstraints = @"<flexConstraints><bottom></bottom><centerX></centerX><centerY></centerY><contentOffsetX></contentOffsetX><contentOffsetY></contentOffsetY><contentSizeHeight></contentSizeHeight><contentSizeWidth></contentSizeWidth><height></height><left></left><maxHeight></maxHeight><maxWidth></maxWidth><minHeight></minHeight><minWidth></minWidth><preferredHeight></preferredHeight><preferredWidth></preferredWidth><propertyVsUnit><entry><key>Top</key><value>dp</value></entry><entry><key>Left</key><value>dp</value></entry><entry><key>Bottom</key><value>dp</value></entry><entry><key>Right</key><value>dp</value></entry><entry><key>Width</key><value>dp</value></entry><entry><key>Height</key><value>dp</value></entry><entry><key>Center X</key><value>dp</value></entry><entry><key>Center Y</key><value>dp</value></entry><entry><key>Z Index</key><value>dp</value></entry><entry><key>Min Width</key><value>dp</value></entry><entry><key>Min Height</key><value>dp</value></entry><entry><key>Max Width</key><value>dp</value></entry><entry><key>Max Height</key><value>dp</value></entry><entry><key>content OffsetX</key><value>dp</value></entry><entry><key>content OffsetY</key><value>dp</value></entry><entry><key>contentSizeHeight</key><value>dp</value></entry><entry><key>contentSizeWidth</key><value>dp</value></entry><entry><key>rowHeight</key><value>dp</value></entry><entry><key>rowWidth</key><value>dp</value></entry></propertyVsUnit><right></right><rowHeight></rowHeight><rowWidth></rowWidth><top></top><width></width><xlocation></xlocation><ylocation></ylocation><zOrder>1</zOrder></flexConstraints>";

        #region CodeWidget Abstract methods
        public override void Initialize()
        {
            if (XmlNode != null)
            {
                //seeting form and popups flags
                if (Type == "kForm" || Type == "kForm2")
                {
                    XmlNode modeNode = XmlNode.ParentNode.SelectSingleNode("mode");
                    if (modeNode.InnerText == "1")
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

                //position
                XmlNode positionNode = XmlNode.SelectSingleNode("position");
                if (positionNode != null)
                {
                    boxPosition = positionNode.InnerText;
                }

                //skin
                XmlNode skinNode = XmlNode.SelectSingleNode("skinId");
                if (skinNode != null)
                {
                    skin = skinNode.InnerText;
                    // Blank text and "Skin Defaults" both mean no explicit skin, so the field
                    // becomes null.
                    if (string.IsNullOrWhiteSpace(skin) || skin == "Skin Defaults")
                    {
                        skin = null;
                    }
                }


                //focusSkin
                XmlNode focusSkinNode = XmlNode.SelectSingleNode("focusSkinId");
                if (focusSkinNode != null)
                {
                    focusskin = focusSkinNode.InnerText;
                    if (string.IsNullOrWhiteSpace(focusskin) || focusskin == "Skin Defaults")
                    {
                        focusskin = null;
                    }
                }

                XmlNode autoBoxLayoutDirectionNode = XmlNode.SelectSingleNode("widgetLayoutDirection");
                if (autoBoxLayoutDirectionNode != null)
                {
                    autoBoxLayoutDirection = autoBoxLayoutDirectionNode.InnerText;
                }

                //override preferred width, height
                XmlNode overridePreferredNode = XmlNode.SelectSingleNode("overridePerferred");
                if (overridePreferredNode != null)
                {
                    XmlNode overridePreferredWidthNode = overridePreferredNode.SelectSingleNode("width");
                    if (overridePreferredWidthNode != null)
                    {
                        if (overridePreferredWidthNode.InnerText.ToLower() == "true")
                        {
                            hExpand = true;
                        }
                        else
                        {
                            hExpand = false;
                        }
                    }
                    XmlNode overridePreferredHeightNode = overridePreferredNode.SelectSingleNode("height");
                    if (overridePreferredHeightNode != null)
                    {
                        if (overridePreferredHeightNode.InnerText.ToLower() == "true")
                        {
                            vExpand = true;
                        }
                        else
                        {
                            vExpand = false;
                        }
                    }
                }

                //sizePercent
                XmlNode sizePercentNode = XmlNode.SelectSingleNode("sizePercent");
                if (sizePercentNode != null)
                {
                    XmlNode weightNodeWidth = sizePercentNode.SelectSingleNode("width");
                    double weight = double.NaN;
                    // TryParse writes 0 to its out value on failure, but the field is only
                    // assigned on success, so an unparseable value keeps NaN. Missing width or
                    // height children under sizePercent are not checked.
                    if (double.TryParse(weightNodeWidth.InnerText, out weight))
                    {
                        containerWeightWidth = weight;
                    }
                    XmlNode weightNodeHeight = sizePercentNode.SelectSingleNode("height");
                    if (double.TryParse(weightNodeHeight.InnerText, out weight))
                    {
                        containerWeightHeight = weight;
                    }
                }

                //location
                XmlNode locationNode = XmlNode.SelectSingleNode("location");
                if (locationNode != null)
                {
                    XmlNode locationXNode = locationNode.SelectSingleNode("x");
                    double coordinate = double.NaN;
                    // Location coordinates follow the same rule: only parseable values overwrite
                    // location.X and location.Y.
                    if (double.TryParse(locationXNode.InnerText, out coordinate))
                    {
                        location.X = coordinate;
                    }
                    XmlNode locationYNode = locationNode.SelectSingleNode("y");
                    if (double.TryParse(locationYNode.InnerText, out coordinate))
                    {
                        location.Y = coordinate;
                    }
                }

                //isScreenLevelWidget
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

                //usePercent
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

                //renderer
                XmlNode rendererDataNode = XmlNode.SelectSingleNode("rendererData");
                if (rendererDataNode != null)
                {
                    // The renderer flag is read from the child named after the current platform's
                    // renderer. Text that Boolean.TryParse rejects leaves Renderer unchanged.
                    XmlNode renderDataNode = rendererDataNode.SelectSingleNode(AppSettings.Settings.PlatformSettings.RendererName);
                    if (renderDataNode != null)
                    {
                        Boolean renderValue = true;//Render Property is only true/False bt default it referance's None so it need to be true in case of None
                        if (Boolean.TryParse(renderDataNode.InnerText, out renderValue))
                        {
                            Renderer = renderValue;

                            // A form or popup hidden for this renderer gets a second chance: a
                            // parseable value under the alternate renderer name replaces Renderer.
                            if (!Renderer && (IsForm || IsPopup)) // If Renderdata is false for a form then we need to check again from the Alt platform Renderdata
                            {
                                if (AppSettings.Settings.PlatformSettings.AltRendererName != null)
                                {
                                    XmlNode renderDataNodeAltRenderKey = rendererDataNode.SelectSingleNode(AppSettings.Settings.PlatformSettings.AltRendererName);
                                    if (renderDataNodeAltRenderKey != null)
                                    {
                                        Boolean renderValueAltRenderKey = true;
                                        if (Boolean.TryParse(renderDataNodeAltRenderKey.InnerText, out renderValueAltRenderKey))
                                        {
                                            Renderer = renderValueAltRenderKey;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //margins
                XmlNode marginContainerNode = XmlNode.SelectSingleNode("margins");
                if (marginContainerNode != null)
                {
                    XmlNode marginNode = null;
                    // The override child for the current platform decides the source. "false"
                    // selects the default-platform margins, and any other text selects this
                    // platform's margins. Without that child no margins are read.
                    XmlNode overrideMarginNode = marginContainerNode.SelectSingleNode(AppSettings.Settings.PlatformSettings.OverrideName);
                    if (overrideMarginNode != null)
                    {
                        if (overrideMarginNode.InnerText.ToLower() == "false")
                        {
                            marginNode = marginContainerNode.SelectSingleNode(PlatformSettings.DefaultName);
                        }
                        else
                        {
                            //margin node for current platform
                            marginNode = marginContainerNode.SelectSingleNode(AppSettings.Settings.PlatformSettings.Name);
                        }
                    }
                    if (marginNode != null)
                    {
                        XmlNode leftMarginNode = marginNode.SelectSingleNode("left");
                        XmlNode rightMarginNode = marginNode.SelectSingleNode("right");
                        XmlNode topMarginNode = marginNode.SelectSingleNode("top");
                        XmlNode bottomMarginNode = marginNode.SelectSingleNode("bottom");
                        // This local unitNode hides the field of the same name; it only reads the
                        // margin unit.
                        XmlNode unitNode = marginNode.SelectSingleNode("unit");

                        double margin = double.NaN;
                        if (double.TryParse(leftMarginNode.InnerText, out margin))
                        {
                            Margin.Left = margin;
                        }
                        if (double.TryParse(rightMarginNode.InnerText, out margin))
                        {
                            Margin.Right = margin;
                        }
                        if (double.TryParse(topMarginNode.InnerText, out margin))
                        {
                            Margin.Top = margin;
                        }
                        if (double.TryParse(bottomMarginNode.InnerText, out margin))
                        {
                            Margin.Bottom = margin;
                        }
                        // Only "px", in any case, marks the margins as pixels; every other unit
                        // clears the flag.
                        if (unitNode.InnerText.ToLower() == "px")
                        {
                            marginInPixel = true;
                        }
                        else
                        {
                            marginInPixel = false;
                        }
                    }
                }

                layoutTypeNode = XmlNode.SelectSingleNode("layoutType");
                if (layoutTypeNode != null)
                {
                    oldLayoutType = layoutTypeNode.InnerText;
                }

                directionNode = XmlNode.SelectSingleNode("direction");
                if (directionNode != null)
                {
                    oldScrollDirection = directionNode.InnerText;
                }

                rowTemplateNode = XmlNode.SelectSingleNode("rowTemplate");
                if (rowTemplateNode != null)
                {
                    // A row template of "none", in any case, is ignored, so rowTemplate keeps its
                    // earlier value.
                    if (rowTemplateNode.InnerText.ToLower() != "none")
                    {
                        rowTemplate = rowTemplateNode.InnerText;
                    }
                }

                XmlNode orientationNode = XmlNode.SelectSingleNode("orientation");
                if (orientationNode != null)
                {
                    if (!string.IsNullOrWhiteSpace(orientationNode.InnerText))
                    {
                        // Text that contains the horizontal constant or the character 0 anywhere
                        // maps to horizontal; any other non-blank text maps to vertical.
                        if (orientationNode.InnerText.Contains("constants.BOX_LAYOUT_HORIZONTAL") || orientationNode.InnerText.Contains("0"))
                        {
                            orientation = "constants.BOX_LAYOUT_HORIZONTAL";
                        }
                        else
                        {
                            orientation = "constants.BOX_LAYOUT_VERTICAL";
                        }
                    }
                }

                try
                {
                    //Onclick 
                    onClickNode = XmlNode.SelectSingleNode("onClick");
                    // When an "onClick" child exists, only the node is kept and the onClick string
                    // stays unchanged. Only the "tc_onClick_root" fallback copies its text.
                    // Exceptions in this lookup are ignored.
                    if (onClickNode == null)
                    {
                        onClickNode = XmlNode.SelectSingleNode("tc_onClick_root");
                        if (onClickNode != null)
                        {
                            onClick = onClickNode.InnerText;
                        }
                    }
                }
                catch (Exception) { };


                #region NODES CONVERSION, SIZES + FLEXCONSTRAINTS + UNIT

                // ReadNode creates the fragment owned by the widget's document but not inserted
                // anywhere, so Prepare2Save can append it later without importing it. The child
                // lookups cache each constraint element for direct edits.
                using (var sreader = new XmlTextReader(new StringReader(flexConstraints)))
                {
                    flexNode = XmlNode.OwnerDocument.ReadNode(sreader);

                    if (flexNode != null)
                    {
                        topNode = flexNode.SelectSingleNode("top");
                        leftNode = flexNode.SelectSingleNode("left");
                        heightNode = flexNode.SelectSingleNode("height");
                        minHeightNode = flexNode.SelectSingleNode("minHeight");
                        maxHeightNode = flexNode.SelectSingleNode("maxHeight");
                        widthNode = flexNode.SelectSingleNode("width");
                        minWidthNode = flexNode.SelectSingleNode("minWidth");
                        maxWidthNode = flexNode.SelectSingleNode("maxWidth");
                        rightNode = flexNode.SelectSingleNode("right");
                        bottomNode = flexNode.SelectSingleNode("bottom");
                        centerXNode = flexNode.SelectSingleNode("centerX");
                        centerYNode = flexNode.SelectSingleNode("centerY");
                        rowHeightNode = flexNode.SelectSingleNode("rowHeight");
                        rowWidthNode = flexNode.SelectSingleNode("rowWidth");
                    }
                }

                // Starts at "0", which is also the percentage code, so a flex widget whose unit
                // matches none of the three mappings in Prepare2Save is saved with "0".
                using (var sreader = new XmlTextReader(new StringReader("<defaultUnit>0</defaultUnit>")))
                {
                    unitNode = XmlNode.OwnerDocument.ReadNode(sreader);
                }

                #endregion
            }
        }


        /// <summary>
        /// Each section writes only when its target node was found and the new value is non-empty.
        /// Anything not recognised leaves the XML as Initialize found it or as the template defines
        /// it.
        /// </summary>
        public override void Prepare2Save()
        {
            if (XmlNode != null)
            {

                #region NEW TYPE CONVERSION

                // Only the three flex types are mapped to XML type names; any other new type
                // leaves xsi:type unchanged.
                if (!string.IsNullOrEmpty(newtype))
                {
                    if (newtype == "kony.ui.FlexForm")
                    {
                        XmlNode.Attributes["xsi:type"].Value = "kScrollFlexForm";
                    }
                    else if (newtype == "kony.ui.FlexContainer")
                    {
                        XmlNode.Attributes["xsi:type"].Value = "kFlex";
                    }
                    else if (newtype == "kony.ui.FlexScrollContainer")
                    {
                        XmlNode.Attributes["xsi:type"].Value = "kScrollFlexContainer";
                    }
                }

                #endregion

                #region SCROLL DIRECTION

                // Maps the flex scroll constants to the text the XML direction element uses.
                // Unknown values leave the old direction.
                if (directionNode != null && !string.IsNullOrEmpty(newScrollDirection))
                {
                    if (newScrollDirection == "kony.flex.SCROLL_HORIZONTAL")
                    {
                        directionNode.InnerText = "Horizontal";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_VERTICAL")
                    {
                        directionNode.InnerText = "Vertical";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_BOTH")
                    {
                        directionNode.InnerText = "Both";
                    }
                    else if (newScrollDirection == "kony.flex.SCROLL_NONE")
                    {
                        directionNode.InnerText = "None";
                    }
                }

                #endregion

                #region LAYOUT TYPE

                // Layout codes written to the XML: 2 for free form, 3 for horizontal flow and 4
                // for vertical flow.
                if (layoutTypeNode != null && !string.IsNullOrEmpty(newLayoutType))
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

                #endregion

                #region ROW HEIGHT AND WIDTH

                if (rowHeightNode != null && !string.IsNullOrEmpty(rowHeight))
                {
                    // Any value containing "nan" in any case, such as a formatted double.NaN, is
                    // skipped, so the template element stays empty. The same check guards every
                    // size and position below.
                    if (!rowHeight.ToLower().Contains("nan"))
                    {
                        rowHeightNode.InnerText = rowHeight;
                    }
                }
                if (rowWidthNode != null && !string.IsNullOrEmpty(rowWidth))
                {
                    if (!rowWidth.ToLower().Contains("nan"))
                    {
                        rowWidthNode.InnerText = rowWidth;
                    }
                }

                #endregion

                #region SIZES

                if (heightNode != null && !string.IsNullOrEmpty(height))
                {
                    if (!height.ToLower().Contains("nan"))
                    {
                        heightNode.InnerText = height;
                    }
                }
                if (minHeightNode != null && !string.IsNullOrEmpty(minHeight))
                {
                    if (!minHeight.ToLower().Contains("nan"))
                    {
                        minHeightNode.InnerText = minHeight;
                    }
                }
                if (maxHeightNode != null && !string.IsNullOrEmpty(maxHeight))
                {
                    if (!maxHeight.ToLower().Contains("nan"))
                    {
                        maxHeightNode.InnerText = maxHeight;
                    }
                }

                if (widthNode != null && !string.IsNullOrEmpty(width))
                {
                    if (!width.ToLower().Contains("nan"))
                    {
                        widthNode.InnerText = width;
                    }
                }
                if (minWidthNode != null && !string.IsNullOrEmpty(minWidth))
                {
                    if (!minWidth.ToLower().Contains("nan"))
                    {
                        minWidthNode.InnerText = minWidth;
                    }
                }
                if (maxWidthNode != null && !string.IsNullOrEmpty(maxWidth))
                {
                    if (!maxWidth.ToLower().Contains("nan"))
                    {
                        maxWidthNode.InnerText = maxWidth;
                    }
                }
                if (topNode != null && !string.IsNullOrEmpty(top))
                {
                    if (!top.ToLower().Contains("nan"))
                    {
                        topNode.InnerText = top;
                    }
                }
                if (leftNode != null && !string.IsNullOrEmpty(left))
                {
                    if (!left.ToLower().Contains("nan"))
                    {
                        leftNode.InnerText = left;
                    }
                }
                if (rightNode != null && !string.IsNullOrEmpty(right))
                {
                    if (!right.ToLower().Contains("nan"))
                    {
                        rightNode.InnerText = right;
                    }
                }
                if (bottomNode != null && !string.IsNullOrEmpty(bottom))
                {
                    if (!bottom.ToLower().Contains("nan"))
                    {
                        bottomNode.InnerText = bottom;
                    }
                }
                if (centerXNode != null && !string.IsNullOrEmpty(centerX))
                {
                    if (!centerX.ToLower().Contains("nan"))
                    {
                        centerXNode.InnerText = centerX;
                    }
                }
                if (centerYNode != null && !string.IsNullOrEmpty(centerY))
                {
                    if (!centerY.ToLower().Contains("nan"))
                    {
                        centerYNode.InnerText = centerY;
                    }
                }

                #endregion

                #region FLEX AND FLEXCONTAINER TREATMENTS (UNIT + ONCLICK)

                // The unit code is appended as a direct child of the widget element: dp 2, px 1,
                // percentage 0.
                if (IsFlex)
                {
                    if (unitNode != null)
                    {
                        if (unit == DefaultUnit.DP) unitNode.InnerText = "2";
                        else if (unit == DefaultUnit.PX) unitNode.InnerText = "1";
                        else if (unit == DefaultUnit.PERCENTAGE) unitNode.InnerText = "0";
                        XmlNode.AppendChild(unitNode); //ADD UNIT ON FLEXCONSTRAINTS

                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("fagag");
                    }
                }

                // Removing onClick detaches it from the document tree, but its children stay
                // reachable through ChildNodes for the move below.
                if (AppSettings.Settings.mapBoxClick2FlexTap && onClickNode != null)
                {
                    XmlNode.RemoveChild(onClickNode); //REMOVE ONCLICK LEGACY IN FLEX
                    // IF we got an onTouchEnd,
                    // it's structured the same - that's why we convert (add related 'onTouchEnd' node).
                    //
                    // Obviously, the behavior can be different because on a Box Button (which had an onclick set),
                    // the "picktouch" capability is set to true which means the flex where it belongs needs to have a skin enabling that somehow).

                    XmlNodeList actions = onClickNode.ChildNodes;
                    using (var sreader =
                        new XmlTextReader(new StringReader("<event_onTouchEnd></event_onTouchEnd>")))
                    {
                        XmlNode onTouchEndNode = XmlNode.OwnerDocument.ReadNode(sreader);
                        // Prepending moves each action out of the live ChildNodes list, so the
                        // loop runs from the end, where the shrinking list keeps lower indexes
                        // valid. For actions a, b, c the new node becomes [c], then [b, c], then
                        // [a, b, c], which preserves the original order.
                        for (int i = actions.Count - 1; i >= 0; i--)
                        {
                            onTouchEndNode.PrependChild(actions[i]);
                        }

                        //ADD ON TOUCH END NODE
                        XmlNode.AppendChild(onTouchEndNode);
                    }
                }

                #endregion

                #region ADD FLEXCONSTRAINTS + UNITS IN FLEXCONSTRAINTS

                // Flex widgets and their children both get the constraint fragment. With no
                // ChangedProps, every unit entry gets the widget's unit. Otherwise each entry's
                // key text, such as "Width" or "Center X", is looked up in ChangedProps, and a
                // match overrides the unit for that entry alone. PREFERRED can therefore only
                // arrive through ChangedProps, and a unit matching no branch leaves the template's
                // "dp".
                if (IsFlexChild || IsFlex)
                {
                    if (flexNode != null)
                    {
                        XmlNode.AppendChild(flexNode);

                        XmlNode propertyVsUnits = flexNode.SelectSingleNode("propertyVsUnit");
                        if (propertyVsUnits != null)
                        {
                            if (ChangedProps.Count <= 0)
                            {
                                foreach (XmlNode entry in propertyVsUnits.ChildNodes)
                                {
                                    if (entry.ChildNodes.Count == 2)
                                    {
                                        XmlNode valueNode = entry.ChildNodes[1];
                                        if (unit == DefaultUnit.DP)
                                        {
                                            valueNode.InnerText = "dp";
                                        }
                                        else if (unit == DefaultUnit.PX)
                                        {
                                            valueNode.InnerText = "px";
                                        }
                                        else if (unit == DefaultUnit.PERCENTAGE)
                                        {
                                            valueNode.InnerText = "%";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (XmlNode entry in propertyVsUnits.ChildNodes)
                                {
                                    if (entry.ChildNodes.Count == 2)
                                    {
                                        XmlNode keyNode = entry.ChildNodes[0];
                                        XmlNode valueNode = entry.ChildNodes[1];
                                        DefaultUnit newUnit = unit;
                                        if (ChangedProps.ContainsKey(keyNode.InnerText))
                                        {
                                            newUnit = ChangedProps[keyNode.InnerText];
                                        }
                                        if (newUnit == DefaultUnit.DP)
                                        {
                                            valueNode.InnerText = "dp";
                                        }
                                        else if (newUnit == DefaultUnit.PX)
                                        {
                                            valueNode.InnerText = "px";
                                        }
                                        else if (newUnit == DefaultUnit.PERCENTAGE)
                                        {
                                            valueNode.InnerText = "%";
                                        }
                                        else if (newUnit == DefaultUnit.PREFERRED)
                                        {
                                            valueNode.InnerText = "preferred";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("fagag");
                    }
                }

                #endregion

                #region REMOVE NODE FOR WIDGET MARKED TO MOVE

                // A removed widget hands its "children" elements to the nearest ancestor that is
                // not removed, keeping their order by appending. Its own element is then removed
                // from that ancestor's element, which must be its direct parent in the XML. If no
                // such ancestor exists, nothing is moved.
                if (IsRemoved)
                {
                    CodeWidget toMoveWidget = Parent;
                    while (toMoveWidget != null && toMoveWidget.IsRemoved)
                    {
                        toMoveWidget = toMoveWidget.Parent;
                    }

                    XmlNodeList children = XmlNode.SelectNodes("children");
                    if (children != null)
                    {
                        if (toMoveWidget != null)
                        {
                            var parentXmlNode = (toMoveWidget as XmlWidget).XmlNode;
                            if (parentXmlNode != null)
                            {
                                for (int i = 0; i < children.Count; i++)
                                {
                                    XmlNode.RemoveChild(children[i]);
                                    parentXmlNode.AppendChild(children[i]); //MOVE CHILDREN
                                }
                                parentXmlNode.RemoveChild(XmlNode);
                            }
                        }
                    }
                }

                #endregion
            }
        }
        #endregion
    }
}

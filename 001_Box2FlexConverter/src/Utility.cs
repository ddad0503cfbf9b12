/*
 * Turns one widget's box-layout geometry into a JavaScript object literal holding left, top, width
 * and height strings. Parse reads the global convert2Percentages setting to choose between
 * percentages of the parent and raw dp values. It asks checkIsParentAutogrow whether some ancestor
 * grows with its content, and asks the two previous-sibling helpers where the siblings placed
 * before this widget end, so positions can be written as gaps after them. The result is text
 * starting with a var declaration named after the widget ID, preceded by a comment line when the
 * widget has a different parent.
 */
using System;
using System.Linq;
using System.Text;

namespace Box2FlexConverter
{
    public class UnMatchedXMLWidgets
    {
        public UnMatchedXMLWidgets() { }

        /// <summary>
        /// Returns true when the given widget has varying heights. Otherwise, and only while
        /// setChildHeightToPreferred is on, it repeats the test on that widget's parent. The walk
        /// stops at null or at a widget that is its own parent, which is how the root is recognised
        /// here. Null input gives false, as does the setting being off when the widget itself has
        /// no varying heights.
        /// </summary>
        private bool checkIsParentAutogrow(Framework.WidgetData parentDataWidget)
        {
            bool autogrow = false;
            if (parentDataWidget != null)
            {
                if (parentDataWidget.VaryingHeights != null && parentDataWidget.VaryingHeights.Count > 0)
                {
                    autogrow = true;
                }
                else if (AppSettings.Settings.setChildHeightToPreferred
                && parentDataWidget != parentDataWidget.Parent)//Autogrow is calculated from the parent's autogrow properties
                {
                    return checkIsParentAutogrow(parentDataWidget.Parent);
                }
            }
            return autogrow;
        }

        internal string Parse(Framework.WidgetData dataWidget)
        {
            //this will parse the widget data & return the JS based on the same
            string height = "";
            string width = "";
            string top = "";
            string left = "";

            var parent = dataWidget.Parent;
            bool parentHasAutoGrow = checkIsParentAutogrow(parent);
            // Varying widths take priority: a widget with both lists gets a preferred width and a
            // computed height. A "preferred" value set here survives, because every later step
            // only fills strings that are still empty.
            if (dataWidget.VaryingWidths != null && dataWidget.VaryingWidths.Count > 0)
            {
                width = "preferred";
            }
            else if (dataWidget.VaryingHeights != null && dataWidget.VaryingHeights.Count > 0)
            {
                height = "preferred";
            }

            if (AppSettings.Settings.convert2Percentages)
            {
                if (parent != null)
                {
                    double parentw, parenth, widgetx, widgety, widgetw, widgeth;
                    parentw = parent.Width;
                    parenth = parent.Height;
                    widgetx = dataWidget.Left;
                    widgety = dataWidget.Top;
                    widgetw = dataWidget.Width;
                    widgeth = dataWidget.Height;

                    // Percentages are the widget's share of the parent. For a 400 by 800 parent
                    // and a widget at left 40, top 80 with width 200 and height 100, the result is
                    // left 10%, top 10%, height 12.5% and width 50%.
                    left = (100 * widgetx / parentw) + "%";

                    // Under a growing ancestor the parent height is not a fixed reference, so top
                    // stays in dp and height becomes "preferred" or a dp value.
                    if (!parentHasAutoGrow)
                    {
                        top = (100 * widgety / parenth) + "%";
                        if (string.IsNullOrEmpty(height))
                            height = (100 * widgeth / parenth) + "%";
                    }
                    else
                    {
                        top = widgety + "dp";
                        if (string.IsNullOrEmpty(height))
                        {
                            if (AppSettings.Settings.setChildHeightToPreferred)
                            {
                                height = "preferred";
                            }
                            else
                                height = widgeth + "dp";
                        }
                    }

                    if (string.IsNullOrEmpty(width))
                    {
                        // Width is a percentage only when the parent itself has no varying widths;
                        // otherwise the widget's raw width is written in dp.
                        if (parent.VaryingWidths == null || parent.VaryingWidths.Count <= 0)
                        {
                            width = (100 * widgetw / parentw) + "%";
                        }
                        else
                        {
                            width = widgetw + "dp";
                        }
                    }

                    //For Widget Height calculation based in previous widget
                    #region Previous Widgets Height consideration
                    double previousChildHeight = getPreviousChildHeight(parent, dataWidget);//Previsows form widgets height 
                    double previousChildWidth = getPreviousChildWidth(parent, dataWidget);//Previous form widgets width
                    // When the widget starts at or beyond the previous siblings' edge and is not
                    // at 0, top and left are recomputed as the gap after those siblings, as a
                    // percentage of the parent with a "*" suffix. Example: previous edge 170,
                    // widget left 200, parent width 300 gives left "10*".
                    if (dataWidget.Top - previousChildHeight >= 0)
                    {
                        if (dataWidget.Top != 0)
                        {
                            top = (100 * (dataWidget.Top - previousChildHeight) / parenth) + "*";//widght - widght position
                        }
                    }
                    if (dataWidget.Left - previousChildWidth >= 0)
                    {
                        if (dataWidget.Left != 0)
                        {
                            left = (100 * (dataWidget.Left - previousChildWidth) / parentw) + "*";
                        }
                    }
                    #endregion
                }
                else
                {
                    left = dataWidget.Left + "dp";
                    top = dataWidget.Top + "dp";

                    if (string.IsNullOrEmpty(width))
                        width = dataWidget.Width + "dp";

                    if (string.IsNullOrEmpty(height))
                        height = dataWidget.Height + "dp";
                }
            }
            else
            {
                left = dataWidget.Left + "dp";
                top = dataWidget.Top + "dp";

                // In dp mode the gap after the previous siblings replaces top. Because of the
                // else, left is recomputed only when the widget's top lies above the previous
                // siblings' bottom edge.
                if (parent != null)
                {
                    //For Widget Height calculation based in previous widget
                    double previousChildHeight = getPreviousChildHeight(parent, dataWidget);//Previsows form widgets height 
                    double previousChildWidth = getPreviousChildWidth(parent, dataWidget);//Previous form widgets width
                    if (dataWidget.Top - previousChildHeight >= 0)
                    {
                        if (dataWidget.Top != 0)
                        {
                            top = (dataWidget.Top - previousChildHeight) + "dp";//widght - widght position
                        }
                    }
                    else
                        if (dataWidget.Left - previousChildWidth >= 0)
                        {
                            if (dataWidget.Left != 0)
                            {
                                left = (dataWidget.Left - previousChildWidth) + "dp";
                            }
                        }
                }

                if (string.IsNullOrEmpty(width))
                {
                    width = dataWidget.Width + "dp";
                }

                if (string.IsNullOrEmpty(height))
                {
                    // A "preferred" height in dp mode needs both the setting and a growing
                    // ancestor; otherwise the raw height in dp is used.
                    if (AppSettings.Settings.setChildHeightToPreferred & parentHasAutoGrow)
                    {
                        height = "preferred";
                    }
                    else
                    {
                        height = dataWidget.Height + "dp";
                    }
                }
            }

            var sb = new System.Text.StringBuilder();
            // The parent comment line is skipped when the parent has the same ID, as with a root
            // that is its own parent.
            if (parent != null && parent.ID != dataWidget.ID)
            {
                sb.Append("// parent id for widget - " + dataWidget.ID + " is  " + parent.ID);                
                sb.AppendLine();
            }

            // The widget ID is used unchanged as the JavaScript variable name, and the four
            // strings are inserted between quotes as they are.
            sb.Append("var " + dataWidget.ID + "= {");
            sb.AppendLine();
            sb.Append("\"left\": \"" + left + "\",");
            sb.AppendLine();
            sb.Append("\"top\": \"" + top + "\",");
            sb.AppendLine();
            sb.Append("\"width\": \"" + width + "\",");
            sb.AppendLine();
            sb.Append("\"height\": \"" + height + "\"");
            sb.Append("\n};");
            return sb.ToString();
        }

        #region For Widget Height calculation based in previous widget
        /// <summary>
        /// Walks the parent's children in order until it reaches the widget. It returns the right
        /// edge (Left + Width) of the last earlier sibling with a non-zero width, which need not be
        /// the largest edge. Returns 0 when the parent is the widget itself or no such sibling
        /// comes first. Example: earlier siblings at left 0 width 100 and left 120 width 50 give
        /// 170.
        /// </summary>
        private double getPreviousChildWidth(Framework.WidgetData refParent, Framework.WidgetData dataWidget)
        {
            double childWidth = 0;
            if (refParent.ID != dataWidget.ID)
            {
                foreach (Framework.WidgetData child in refParent.Children)
                {
                    if (child.ID == dataWidget.ID)
                        return childWidth;
                    if (child != null && child.Width != 0)
                        childWidth = child.Left + child.Width;
                }
            }
            return childWidth;
        }

        /// <summary>
        /// Vertical counterpart of getPreviousChildWidth: returns Top + Height of the last earlier
        /// sibling with a non-zero height, or 0 when there is none or the parent is the widget
        /// itself.
        /// </summary>
        private double getPreviousChildHeight(Framework.WidgetData refParent, Framework.WidgetData dataWidget)
        {
            double childHeight = 0;
            if (refParent.ID != dataWidget.ID)
            {
                foreach (Framework.WidgetData child in refParent.Children)
                {
                    if (child.ID == dataWidget.ID)
                        return childHeight;
                    if (child != null && child.Height != 0)
                        childHeight = child.Top + child.Height;
                }
            }
            return childHeight;
        }
        #endregion
    }
}

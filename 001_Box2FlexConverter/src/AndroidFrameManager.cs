/*
 * Computes an Android frame for one converted widget: from its matched layout data (dataWidget) it
 * derives a width, a height, one horizontal anchor (left, centre or right) and one vertical anchor
 * (top, centre or bottom). These are written as strings onto codeWidget, and ChangedProps records
 * whether each value is a percentage, DP or preferred. CalculateFrame resolves the parent to
 * measure against and decides whether that parent grows with its content. It then calls
 * SetDimensionalProperties for the size, picks anchors from the widget's alignment, and computes
 * positions either against a free-form parent or from sibling order inside a vertical or
 * horizontal container. SetDimensionalProperties may replace parentJSWidget when none was given,
 * and CalculateFrame reads parentJSWidget only after that call, so the order of the two steps
 * matters. Units are mostly added only when the key is absent, so an earlier unit for a key is not
 * replaced.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace Box2FlexConverter
{
    /// <summary>
    /// Android-specific frame calculation. It fills the position and size fields inherited from
    /// FrameManager (left, top, height and the rest) and copies them onto codeWidget.
    /// </summary>
    public class AndroidFrameManager : FrameManager
    {
        /// <summary>
        /// Holds the parent a template had before CalculateFrame detached it;
        /// SetDimensionalProperties falls back to it when the form lookup finds no file entry. It
        /// is assigned only when a template is detached, so it keeps the last such parent across
        /// calls on the same instance.
        /// </summary>
        public CodeWidget previousParentJSWidget = null;
        /// <summary>
        /// Works in stages: resolve parents and auto-grow, size through SetDimensionalProperties,
        /// pick anchors, compute positions, clamp negatives (flow branch only), then write to
        /// codeWidget. Calendar templates with a zero dimension and tab widgets return early. With
        /// no dataWidget it delegates to SetDefaultFrame and does nothing else.
        /// </summary>
        public override void CalculateFrame()
        {
            // The relocated parent's own matched data becomes the reference rectangle for the
            // percentage and offset calculations below.
            if (newParentCodeWidget != null)
            {
                newParentWidget = newParentCodeWidget.MatchedData;
            }
            if (dataWidget == null)
            {
                SetDefaultFrame();
            }
            else
            {
                // A template is detached from its parent unless that parent is a segment or tab
                // pane. With parentJSWidget null and no new parent, SetDimensionalProperties takes
                // its fallback path and rebuilds the parent from the form lookup or from
                // previousParentJSWidget.
                if (dataWidget.IsTemplate())
                {
                    if (parentJSWidget != null) {
                        if (!parentJSWidget.IsSegment && !parentJSWidget.IsTabPane)
                        {
                            previousParentJSWidget = parentJSWidget;
                            parentJSWidget = null;
                        }
                    }
                    
                }
                /* Hack for header footer templates - start */
                if (dataWidget.isHeaderFooterTemplate && !String.IsNullOrEmpty(dataWidget.parentForm))
                {
                    // Files are matched by substring on their key, so the first entry whose key
                    // contains the form name is taken. Within that entry, the ctor whose ID equals
                    // the form name becomes the parent. If the file matches but no ctor does,
                    // parentJSWidget becomes null.
                    var formWidget = AppSharedData.applicationWidgets.File2Widgets.Where(d => d.Key.Contains(dataWidget.parentForm)).FirstOrDefault();
                    if(formWidget.Value!=null)
                        parentJSWidget = formWidget.Value.AllWidgetCtors.Where(d => d.ID == dataWidget.parentForm).FirstOrDefault();
                }
                /* Hack for header footer templates - end */
                if (dataWidget.IsSegmentChild() && AppSettings.Settings.segUIAsAutoGrowSegUI)
                {
                    // Climbs from the parent to the nearest segment ancestor. The loop also stops
                    // at the top of the chain, or when a Parent carries the same ID as its child,
                    // which keeps a self-referencing chain from looping forever.
                    var segmentParent = parentJSWidget;
                    while(segmentParent != null && !segmentParent.IsSegment)
                    {
                        var id = segmentParent.ID;
                        segmentParent = segmentParent.Parent;
                        if(segmentParent==null || segmentParent.ID == id)
                        {
                            break;
                        }
                    }
                    // The segment counts as auto-growing when its height is preferred or its
                    // matched data has varying heights. The child then has its values reset, and
                    // its positions take the auto-grow forms below.
                    if (segmentParent!=null && segmentParent.IsSegment && (segmentParent.Height == "preferred" || (segmentParent.MatchedData!=null && segmentParent.MatchedData.VaryingHeights.Count>0)))
                    {
                        codeWidget.ResetValues();
                        isParentAutoGrow = true;
                    }
                }
                if(parentJSWidget != null)// auto grow box inside flex should not be a auto grow
                {
                    // Flex, box, tab and tab-pane parents are tested only when boxAsAutoGrowFlex
                    // is on; segment parents are tested regardless of that setting. When either
                    // test reports an auto-growing parent, codeWidget's values are reset before
                    // new ones are computed.
                    if ((parentJSWidget.IsFlex || parentJSWidget.IsBoxOrTab || parentJSWidget.IsTabPane) && AppSettings.Settings.boxAsAutoGrowFlex)
                    {
                        isParentAutoGrow = checkIsParentAutogrow(parentJSWidget);
                        if (isParentAutoGrow)
                            codeWidget.ResetValues();
                    }
                    else if (parentJSWidget.IsSegment)
                    {
                        isParentAutoGrow = checkIsParentAutogrow(parentJSWidget);
                        if (isParentAutoGrow) codeWidget.ResetValues();
                    }
                }
                // Calendar templates, and direct children of one, with a zero width or height get
                // fixed sizes and no position: the template fills its parent at 100 percent and a
                // child sizes to its content. The early return skips SetDimensionalProperties and
                // every position step.
                if (dataWidget.IsCalendarTemplate() || (dataWidget.Parent!=null && dataWidget.Parent.IsCalendarTemplate()))
                {
                    if (dataWidget.Width == 0 || dataWidget.Height == 0)
                    {
                        if (dataWidget.IsCalendarTemplate())
                        {
                            codeWidget.Height = "100";
                            if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            {
                                codeWidget.ChangedProps.Add("Height", DefaultUnit.PERCENTAGE);
                            }
                            codeWidget.Width = "100";
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                            {
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.PERCENTAGE);
                            }
                        }
                        else
                        {
                            codeWidget.Height = "preferred";
                            if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            {
                                codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                            }
                            codeWidget.Width = "preferred";
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                            {
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.PREFERRED);
                            }
                        }
                        return;
                    }
                }
                // Sizing comes first. It can set parentJSWidget from the form lookup, and the
                // local parent below is read only afterwards, so it sees that result.
                SetDimensionalProperties();
                var parent = parentJSWidget;
                if (codeWidget.IsTab) { // tab dock as a special case
                    return;
                }
                // Anchors default to left and top and change only when WidgetAlignment is not
                // blank. An expand flag forces the start edge on its axis, so an expanded widget
                // ignores centre, right or bottom alignment. Otherwise centre is checked before
                // right or bottom.
                var orientX = XType.Left;
                var orientY = YType.Top;
                if (!String.IsNullOrWhiteSpace(codeWidget.WidgetAlignment))
                {
                    if (codeWidget.vExpand.HasValue && codeWidget.vExpand.Value)
                        orientY = YType.Top;
                    else if (codeWidget.IsVerticallyCenterAligned)
                        orientY = YType.CenterY;
                    else if (codeWidget.IsBottomAligned)
                        orientY = YType.Bottom;
                    if (codeWidget.hExpand.HasValue && codeWidget.hExpand.Value)
                        orientX = XType.Left;
                    else if (codeWidget.IsHorizontallyCenterAligned)
                        orientX = XType.CenterX;
                    else if (codeWidget.IsRightAligned)
                        orientX = XType.Right;
                }

                // In a vertical container the vertical position comes from flow order, so any
                // vertical alignment is replaced by top.
                if (parent != null)
                {
                    if (parent.IsVerticalContainer)
                    {
                        orientY = YType.Top;
                    }
                }
                // Free-form branch, taken when there is no parent or the parent is converted as a
                // free-form flex. Positions are absolute offsets against the parent rectangle.
                // Unlike the flow branch below, negative results here are not clamped to zero.
                if (parent == null || parent.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
                {
                    // Percentage mode, used unless the parent auto-grows. Values are percentages
                    // of the reference parent's width or height, and no unit is recorded in
                    // ChangedProps. With no parent, nothing is computed in this mode.
                    if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                    {
                        if (parent != null)
                        {
                            if (newParentWidget != null)
                            {
                                // Offsets are summed up the codeWidget chain until NewParent,
                                // adding each intermediate ancestor's data Left, so the position
                                // becomes relative to the new parent. Example: a widget at Left 10
                                // inside a box at Left 40, whose parent is NewParent, gives
                                // leftNew 50. The walk also stops at an ancestor without matched
                                // data, leaving the offset partial.
                                var leftNew = dataWidget.Left;
                                if (codeWidget.NewParent != null)
                                {
                                    var jp = codeWidget;
                                    while (jp.Parent != codeWidget.NewParent)
                                    {
                                        jp = jp.Parent;
                                        if (jp.MatchedData == null)
                                            break;
                                        leftNew += jp.MatchedData.Left;
                                    }
                                }
                                // The same ancestor walk, summing data Top for the vertical
                                // offset.
                                var topNew = dataWidget.Top;
                                if (codeWidget.NewParent != null)
                                {
                                    var jp = codeWidget;
                                    while (jp.Parent != codeWidget.NewParent)
                                    {
                                        jp = jp.Parent;
                                        if (jp.MatchedData == null)
                                            break;
                                        topNew += jp.MatchedData.Top;
                                    }
                                }
                                // Only the anchor chosen on each axis is computed. Right example:
                                // new parent width 400, leftNew 250 and widget width 100 give 100
                                // * (400 - 250 - 100) / 400 = 12.5 percent. Centre uses the
                                // widget's midpoint: leftNew 150 and width 100 give 100 * 200 /
                                // 400 = 50.
                                switch (orientX)
                                {
                                    case XType.CenterX:
                                        centerx = (100 * (leftNew + dataWidget.Width / 2)) / newParentWidget.Width;
                                        break;
                                    case XType.Right:
                                        right = (100 * (newParentWidget.Width - leftNew - dataWidget.Width)) / newParentWidget.Width;
                                        break;
                                    case XType.Left:
                                    default:
                                        left = (100 * leftNew) / newParentWidget.Width;
                                        break;
                                }
                                // Vertical anchors mirror the horizontal ones against the new
                                // parent's height: topNew 60 in a parent 600 high gives top 10
                                // percent.
                                switch (orientY)
                                {
                                    case YType.CenterY:
                                        centery = (100 * (topNew + dataWidget.Height / 2)) / newParentWidget.Height;
                                        break;
                                    case YType.Bottom:
                                        bottom = (100 * (newParentWidget.Height - topNew - dataWidget.Height)) / newParentWidget.Height;
                                        break;
                                    case YType.Top:
                                    default:
                                        top = (100 * topNew) / newParentWidget.Height;
                                        break;
                                }
                            }
                            else
                            {
                                // Without a new parent, the old parent's matched data is the
                                // reference. If that parent has none, no position is set in
                                // percentage mode.
                                if (parent.MatchedData != null)
                                {
                                    switch (orientX)
                                    {
                                        case XType.CenterX:
                                            centerx = (100 * (dataWidget.Left + dataWidget.Width / 2)) / parent.MatchedData.Width;
                                            break;
                                        case XType.Right:
                                            right = (100 * (parent.MatchedData.Width - dataWidget.Left - dataWidget.Width)) / parent.MatchedData.Width;
                                            break;
                                        case XType.Left:
                                        default:
                                            left = (100 * dataWidget.Left) / parent.MatchedData.Width;
                                            break;
                                    }
                                    switch (orientY)
                                    {
                                        case YType.CenterY:
                                            centery = (100 * (dataWidget.Top + dataWidget.Height / 2)) / parent.MatchedData.Height;
                                            break;
                                        case YType.Bottom:
                                            bottom = (100 * (parent.MatchedData.Height - dataWidget.Top - dataWidget.Height)) / parent.MatchedData.Height;
                                            break;
                                        case YType.Top:
                                        default:
                                            top = (100 * dataWidget.Top) / parent.MatchedData.Height;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // DP mode against the new parent. Offsets are scaled by referenceWidth /
                        // ScreenWidth (or the height pair), and each computed anchor records DP in
                        // ChangedProps. Example: with referenceWidth 360 and ScreenWidth 720,
                        // leftNew 100 becomes left 50.
                        if (newParentWidget != null)
                        {
                            var leftNew = dataWidget.Left;
                            if (codeWidget.NewParent != null)
                            {
                                var jp = codeWidget;
                                while (jp.Parent != codeWidget.NewParent)
                                {
                                    jp = jp.Parent;
                                    if (jp.MatchedData == null)
                                        break;
                                    leftNew += jp.MatchedData.Left;
                                }
                            }
                            var topNew = dataWidget.Top;
                            if (codeWidget.NewParent != null)
                            {
                                var jp = codeWidget;
                                while (jp.Parent != codeWidget.NewParent)
                                {
                                    jp = jp.Parent;
                                    if (jp.MatchedData == null)
                                        break;
                                    topNew += jp.MatchedData.Top;
                                }
                            }
                            switch (orientX)
                            {
                                case XType.CenterX:
                                    centerx = (AppSettings.Settings.referenceWidth * (leftNew + dataWidget.Width / 2)) / ScreenWidth;
                                    if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                    {
                                        codeWidget.ChangedProps.Add("Center X", DefaultUnit.DP);
                                    }
                                    break;
                                case XType.Right:
                                    right = (AppSettings.Settings.referenceWidth * (newParentWidget.Width - leftNew - dataWidget.Width)) / ScreenWidth;
                                    if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                    {
                                        codeWidget.ChangedProps.Add("Right", DefaultUnit.DP);
                                    }
                                    break;
                                case XType.Left:
                                default:
                                    left = (AppSettings.Settings.referenceWidth * leftNew) / ScreenWidth;
                                    if (!codeWidget.ChangedProps.ContainsKey("Left"))
                                    {
                                        codeWidget.ChangedProps.Add("Left", DefaultUnit.DP);
                                    }
                                    break;
                            }
                            switch (orientY)
                            {
                                case YType.CenterY:
                                    centery = (AppSettings.Settings.referenceHeight * (topNew + dataWidget.Height / 2)) / ScreenHeight;
                                    if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                    {
                                        codeWidget.ChangedProps.Add("Center Y", DefaultUnit.DP);
                                    }
                                    break;
                                case YType.Bottom:
                                    bottom = (AppSettings.Settings.referenceHeight * (newParentWidget.Height - topNew - dataWidget.Height)) / ScreenHeight;
                                    if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                    {
                                        codeWidget.ChangedProps.Add("Bottom", DefaultUnit.DP);
                                    }
                                    break;
                                case YType.Top:
                                default:
                                    top = (AppSettings.Settings.referenceHeight * topNew) / ScreenHeight;
                                    if (!codeWidget.ChangedProps.ContainsKey("Top"))
                                    {
                                        codeWidget.ChangedProps.Add("Top", DefaultUnit.DP);
                                    }
                                    break;
                            }
                        }
                        else if (parent != null)
                        {
                            switch (orientX)
                            {
                                case XType.CenterX:
                                    // Precedence for centre X: an auto-growing parent gives DP;
                                    // then the widget's VaryingLefts give a percentage; then the
                                    // parent's VaryingLefts do. Otherwise a DP-scaled value is set
                                    // without recording a unit.
                                    if (isParentAutoGrow)
                                    {
                                        centerx = (AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width / 2)) / ScreenWidth;
                                        if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                        {
                                            codeWidget.ChangedProps.Add("Center X", DefaultUnit.DP);
                                        }
                                    }
                                    else if (dataWidget.VaryingLefts.Count > 0 && parent.MatchedData != null)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                        {
                                            codeWidget.ChangedProps.Add("Center X", DefaultUnit.PERCENTAGE);
                                        }
                                        centerx = (100 * (dataWidget.Left + dataWidget.Width / 2)) / parent.MatchedData.Width;
                                    }
                                    else
                                    {
                                        if (parent.MatchedData != null && parent.MatchedData.VaryingLefts.Count > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                            {
                                                codeWidget.ChangedProps.Add("Center X", DefaultUnit.PERCENTAGE);
                                            }
                                            centerx = (100 * (dataWidget.Left + dataWidget.Width / 2)) / parent.MatchedData.Width;
                                        }
                                        else
                                        {
                                            centerx = (AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width / 2)) / ScreenWidth;
                                        }
                                    }
                                    break;
                                case XType.Right:
                                    // Right needs the parent's width, so it is skipped when the
                                    // parent has no matched data. The same precedence as centre X
                                    // then picks DP or percentage.
                                    if (parent.MatchedData == null)
                                        break;
                                    if (isParentAutoGrow)
                                    {
                                        right = (AppSettings.Settings.referenceWidth * (parent.MatchedData.Width - dataWidget.Left - dataWidget.Width)) / ScreenWidth;
                                        if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                        {
                                            codeWidget.ChangedProps.Add("Right", DefaultUnit.DP);
                                        }
                                    }
                                    else if (dataWidget.VaryingLefts.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                        {
                                            codeWidget.ChangedProps.Add("Right", DefaultUnit.PERCENTAGE);
                                        }
                                        right = (100 * (parent.MatchedData.Width - dataWidget.Left - dataWidget.Width)) / parent.MatchedData.Width;
                                    }
                                    else
                                    {
                                        if (parent.MatchedData.VaryingLefts.Count > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                            {
                                                codeWidget.ChangedProps.Add("Right", DefaultUnit.PERCENTAGE);
                                            }
                                            right = (100 * (parent.MatchedData.Width - dataWidget.Left - dataWidget.Width)) / parent.MatchedData.Width;
                                        }
                                        else
                                        {
                                            right = (AppSettings.Settings.referenceWidth * (parent.MatchedData.Width - dataWidget.Left - dataWidget.Width)) / ScreenWidth;
                                        }
                                    }
                                    break;
                                case XType.Left:
                                default:
                                    // Left is always scaled to DP here, whatever the varying lists
                                    // hold.
                                    left = (AppSettings.Settings.referenceWidth * dataWidget.Left) / ScreenWidth;
                                    if (!codeWidget.ChangedProps.ContainsKey("Left"))
                                    {
                                        codeWidget.ChangedProps.Add("Left", DefaultUnit.DP);
                                    }
                                    break;
                            }
                            switch (orientY)
                            {
                                // Vertical anchors follow the horizontal precedence but test
                                // VaryingHeights rather than a list of varying tops.
                                case YType.CenterY:
                                    if (isParentAutoGrow)
                                    {
                                        centery = (AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height / 2)) / ScreenHeight;
                                        if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                        {
                                            codeWidget.ChangedProps.Add("Center Y", DefaultUnit.DP);
                                        }
                                    }
                                    else if (dataWidget.VaryingHeights.Count > 0 && parent.MatchedData != null)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                        {
                                            codeWidget.ChangedProps.Add("Center Y", DefaultUnit.PERCENTAGE);
                                        }
                                        centery = (100 * (dataWidget.Top + dataWidget.Height / 2)) / parent.MatchedData.Height;
                                    }
                                    else
                                    {
                                        if (parent.MatchedData != null && parent.MatchedData.VaryingHeights.Count > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                            {
                                                codeWidget.ChangedProps.Add("Center Y", DefaultUnit.PERCENTAGE);
                                            }
                                            centery = (100 * (dataWidget.Top + dataWidget.Height / 2)) / parent.MatchedData.Height;
                                        }
                                        else
                                        {
                                            centery = (AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height / 2)) / ScreenHeight;
                                        }
                                    }
                                    break;
                                case YType.Bottom:
                                    // Bottom likewise needs the parent's height and is skipped
                                    // when the parent has no matched data.
                                    if (parent.MatchedData == null)
                                        break;
                                    if (isParentAutoGrow)
                                    {
                                        bottom = (AppSettings.Settings.referenceHeight * (parent.MatchedData.Height - dataWidget.Top - dataWidget.Height)) / ScreenHeight;
                                        if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                        {
                                            codeWidget.ChangedProps.Add("Bottom", DefaultUnit.DP);
                                        }
                                    }
                                    else if (dataWidget.VaryingHeights.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                        {
                                            codeWidget.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);
                                        }
                                        bottom = (100 * (parent.MatchedData.Height - dataWidget.Top - dataWidget.Height)) / parent.MatchedData.Height;
                                    }
                                    else
                                    {
                                        if (parent.MatchedData.VaryingHeights.Count > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                            {
                                                codeWidget.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);
                                            }
                                            bottom = (100 * (parent.MatchedData.Height - dataWidget.Top - dataWidget.Height)) / parent.MatchedData.Height;
                                        }
                                        else
                                        {
                                            bottom = (AppSettings.Settings.referenceHeight * (parent.MatchedData.Height - dataWidget.Top - dataWidget.Height)) / ScreenHeight;
                                        }
                                    }
                                    break;
                                case YType.Top:
                                default:
                                    // Top is always scaled to DP here, whatever the varying lists
                                    // hold.
                                    top = (AppSettings.Settings.referenceHeight * dataWidget.Top) / ScreenHeight;
                                    if (!codeWidget.ChangedProps.ContainsKey("Top"))
                                    {
                                        codeWidget.ChangedProps.Add("Top", DefaultUnit.DP);
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Flow branch. The parent is non-null here, because a null parent takes the
                    // free-form branch. Positions are offsets inside a vertical or horizontal
                    // container, where one axis comes from order among siblings. Percentage mode
                    // applies unless the parent auto-grows.
                    if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                    {
                        // In this mode, a parent with matched data that is neither a vertical nor
                        // a horizontal container gets no position.
                        if (parent != null && parent.MatchedData != null)
                        {
                            if (parent.IsVerticalContainer)
                            {
                                // On the cross axis of a vertical container, centre X is stored as
                                // 50 plus the percentage offset from the centred position.
                                // Example: parent width 400 and widget width 100 at Left 190 give
                                // a centred left of 150, an offset of 40, and centerx 50 + 10 =
                                // 60. A result of zero or below becomes NaN so it is not written.
                                switch (orientX)
                                {
                                    case XType.CenterX:
                                        var cx = (parent.MatchedData.Width - dataWidget.Width) / 2;
                                        cx = dataWidget.Left - cx;
                                        centerx = 50 + (100 * cx) / parent.MatchedData.Width;// here centerX will be in relative percent
                                        if (centerx <= 0)
                                        {
                                            centerx = double.NaN;
                                        }
                                        break;
                                    case XType.Right:
                                        // Right is the distance from the widget's far edge to the
                                        // parent's right edge, as a percentage of the parent
                                        // width.
                                        right = parent.MatchedData.Width - (dataWidget.Left + dataWidget.Width);
                                        right = (100 * right) / parent.MatchedData.Width;
                                        break;
                                    case XType.Left:
                                    default:
                                        left = (100 * dataWidget.Left) / parent.MatchedData.Width;
                                        break;
                                }
                                // Margins give top and bottom as percentages of the parent height.
                                // A nonzero Top then replaces the margin-based top with the gap
                                // after the previous sibling. Example: siblings ending at 120,
                                // widget Top 150 and parent height 600 give 5 percent.
                                if (dataWidget.Margin.Top != 0) top = (100 * dataWidget.Margin.Top) / parent.MatchedData.Height;
                                if (dataWidget.Margin.Bottom != 0) bottom = (100 * dataWidget.Margin.Bottom) / parent.MatchedData.Height;
                                if (dataWidget.Top != 0)
                                {
                                    var totalTop = getPreviousChildHeight(dataWidget);
                                    top = (100 * (dataWidget.Top - totalTop)) / parent.MatchedData.Height;
                                }
                            }
                            else if (parent.IsHorizontalContainer)
                            {
                                // The horizontal container mirrors the vertical case: margins and
                                // the gap after the previous sibling set left and right, and the
                                // free vertical axis is anchored from the alignment.
                                if (dataWidget.Margin.Left != 0) left = (100 * dataWidget.Margin.Left) / parent.MatchedData.Width;
                                if (dataWidget.Margin.Right != 0) right = (100 * dataWidget.Margin.Right) / parent.MatchedData.Width;
                                if (dataWidget.Left != 0)
                                {
                                    var totalLeft = getPreviousChildWidth(dataWidget);
                                    left = (100 * (dataWidget.Left - totalLeft)) / parent.MatchedData.Width;
                                }
                                switch (orientY)
                                {
                                    case YType.CenterY:
                                        var cy = (parent.MatchedData.Height - dataWidget.Height) / 2;
                                        cy = dataWidget.Top - cy;
                                        // Centre Y is 50 plus the percentage offset from the
                                        // vertically centred position; zero or below becomes NaN.
                                        centery = 50 + (100 * cy) / parent.MatchedData.Height;// here centerY will be in relative percent
                                        if (centery <= 0)
                                        {
                                            centery = double.NaN;
                                        }
                                        break;
                                    case YType.Bottom:
                                        // Bottom is the distance from the widget's lower edge to
                                        // the parent's, as a percentage. Example: parent 600, Top
                                        // 400 and height 100 give 100 * 100 / 600, about 16.7.
                                        bottom = parent.MatchedData.Height - (dataWidget.Top + dataWidget.Height);
                                        bottom = (100 * bottom) / parent.MatchedData.Height;
                                        break;
                                    case YType.Top:
                                    default:
                                        top = (100 * dataWidget.Top) / parent.MatchedData.Height;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Reached when the parent has no matched data. Data coordinates are
                            // used unscaled: centre is the midpoint, while right and bottom take
                            // the far edge (Left + Width, Top + Height).
                            switch (orientX)
                            {
                                case XType.CenterX:
                                    centerx = dataWidget.Left + dataWidget.Width / 2;
                                    if (centerx <= 0)
                                    {
                                        centerx = double.NaN;
                                    }
                                    break;
                                case XType.Right:
                                    right = dataWidget.Left + dataWidget.Width;
                                    break;
                                case XType.Left:
                                default:
                                    left = dataWidget.Left;
                                    break;
                            }
                            switch (orientY)
                            {
                                case YType.CenterY:
                                    centery = dataWidget.Top + dataWidget.Height / 2;
                                    if (centery <= 0)
                                    {
                                        centery = double.NaN;
                                    }
                                    break;
                                case YType.Bottom:
                                    bottom = dataWidget.Top + dataWidget.Height;
                                    break;
                                case YType.Top:
                                default:
                                    top = dataWidget.Top;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // DP mode, used either because percentages are off or because the parent
                        // auto-grows.
                        if (parent != null)
                        {
                            if (parent.IsVerticalContainer)
                            {
                                switch (orientX)
                                {
                                    // Centre X here is half the parent width plus the offset from
                                    // the centred position, in unscaled data units. Example:
                                    // parent 400 and widget 100 at Left 190 give 200 + 40 = 240.
                                    // DP is recorded only when the result is positive; otherwise
                                    // it becomes NaN.
                                    case XType.CenterX:
                                        if (parent.MatchedData == null)
                                            break;
                                        var cx = (parent.MatchedData.Width - dataWidget.Width) / 2;
                                        cx = dataWidget.Left - cx;
                                        centerx = ((parent.MatchedData.Width * 50) / 100) + cx; // here centerX will be in relative percent
                                        if (centerx > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                            {
                                                codeWidget.ChangedProps.Add("Center X", DefaultUnit.DP);
                                            }
                                        }
                                        else
                                        {
                                            centerx = double.NaN;
                                        }
                                        break;
                                    case XType.Right:
                                        if (parent.MatchedData == null)
                                            break;
                                        // Right is the unscaled distance from the widget's far
                                        // edge to the parent's right edge. Example: 400 - (250 +
                                        // 100) = 50.
                                        right = parent.MatchedData.Width - (dataWidget.Left + dataWidget.Width);
                                        if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                        {
                                            codeWidget.ChangedProps.Add("Right", DefaultUnit.DP);
                                        }
                                        break;
                                    case XType.Left:
                                    default:
                                        left = dataWidget.Left;
                                        if (!codeWidget.ChangedProps.ContainsKey("Left"))
                                        {
                                            codeWidget.ChangedProps.Add("Left", DefaultUnit.DP);
                                        }
                                        break;
                                }
                                // Margins are scaled to DP. A nonzero Top then replaces top with
                                // the unscaled gap after the previous sibling and records DP.
                                if (dataWidget.Margin.Top != 0) top = (AppSettings.Settings.referenceHeight * dataWidget.Margin.Top) / ScreenHeight;
                                if (dataWidget.Margin.Bottom != 0) bottom = (AppSettings.Settings.referenceHeight * dataWidget.Margin.Bottom) / ScreenHeight;
                                if (dataWidget.Top != 0)
                                {
                                    var totalTop = getPreviousChildHeight(dataWidget);
                                    top = dataWidget.Top - totalTop;
                                    if (!codeWidget.ChangedProps.ContainsKey("Top"))
                                    {
                                        codeWidget.ChangedProps.Add("Top", DefaultUnit.DP);
                                    }
                                }
                            }
                            else if (parent.IsHorizontalContainer)
                            {
                                // Chooses between margin placement and weight placement. Segments
                                // and percent boxes use the widget's containerWeight unless the
                                // widget expands horizontally. Every other horizontal container
                                // places by margins.
                                var horizontalContainerBetweenMargins = false;
                                if (parent.IsSegment || (parent.IsPercentBox.HasValue && parent.IsPercentBox.Value)) {
                                    if (codeWidget.hExpand.HasValue && codeWidget.hExpand.Value) {
                                        horizontalContainerBetweenMargins = true;
                                    }
                                    else {
                                        horizontalContainerBetweenMargins = false;
                                    }
                                }
                                else {
                                    horizontalContainerBetweenMargins = true;
                                }

                                if (horizontalContainerBetweenMargins) { 
                                    // Margins are scaled to DP. A nonzero Left then replaces left
                                    // with the unscaled gap after the previous sibling.
                                    if (dataWidget.Margin.Left != 0) left = (AppSettings.Settings.referenceWidth * dataWidget.Margin.Left) / ScreenWidth;
                                    if (dataWidget.Margin.Right != 0) right = (AppSettings.Settings.referenceWidth * dataWidget.Margin.Right) / ScreenWidth;
                                    if (dataWidget.Left != 0)
                                    {
                                        var totalLeft = getPreviousChildWidth(dataWidget);
                                        left = dataWidget.Left - totalLeft;
                                        if (!codeWidget.ChangedProps.ContainsKey("Left"))
                                        {
                                            codeWidget.ChangedProps.Add("Left", DefaultUnit.DP);
                                        }
                                    }
                                }
                                else
                                {
                                    // Weight placement needs both a containerWeight and parent
                                    // matched data. Otherwise only a warning is logged and no
                                    // horizontal position is set.
                                    if (codeWidget.containerWeight!=null)
                                    {
                                        
                                        if (parent.MatchedData != null)
                                        {
                                            // The slot width is the weight taken as a percentage
                                            // of the parent width: weight 25 in a 400-wide parent
                                            // gives 100. For centre, right is what remains of the
                                            // slot after the left margin and the widget, e.g. 100
                                            // - 10 - 60 = 30 before scaling. For right, left is
                                            // the remainder after the right margin. When the
                                            // widget does not fit, that side stays unset and a
                                            // warning is logged.
                                            double containerWidth = codeWidget.containerWeight.Value * parent.MatchedData.Width / 100;
                                            switch (orientX)
                                            {
                                                case XType.CenterX:
                                                    centerx = (AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width / 2)) / ScreenWidth;
                                                    if (containerWidth > dataWidget.Margin.Left + dataWidget.Width)
                                                    {
                                                        right = (AppSettings.Settings.referenceWidth * (containerWidth - dataWidget.Margin.Left - dataWidget.Width)) / ScreenWidth;
                                                    }
                                                    else
                                                    {
                                                        Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set right since allocated width is less than the widget width.");
                                                    }
                                                    break;
                                                case XType.Right:
                                                    right = (AppSettings.Settings.referenceWidth * dataWidget.Margin.Right) / ScreenWidth;
                                                    if (containerWidth > dataWidget.Margin.Right + dataWidget.Width)
                                                    {
                                                        left = (AppSettings.Settings.referenceWidth * (containerWidth - dataWidget.Margin.Right - dataWidget.Width)) / ScreenWidth;
                                                    }
                                                    else
                                                    {
                                                        Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set left since allocated width is less than the widget width.");
                                                    }
                                                    break;
                                                case XType.Left:
                                                default:
                                                    // A left anchor sets only left, from the scaled left
                                                    // margin. The fit check here only logs a warning and
                                                    // sets nothing.
                                                    left = (AppSettings.Settings.referenceWidth * dataWidget.Margin.Left) / ScreenWidth;
                                                    if (!(containerWidth > dataWidget.Margin.Left + dataWidget.Width))
                                                    {
                                                        Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set right since allocated width is less than the widget width.");
                                                    }
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Parent widget do not have matched data widget. Hence left and right are not set.");
                                        }
                                    }
                                    else
                                    {
                                        Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Code widget must have some containerWeight when placed in % HBOX or scrollbox.");
                                        
                                    }
                                }
                                // The free vertical axis in a horizontal container uses the same
                                // unscaled centre and bottom rules as the horizontal axis of a
                                // vertical container.
                                switch (orientY)
                                {
                                    case YType.CenterY:
                                        if (parent.MatchedData == null)
                                            break;
                                        var cy = (parent.MatchedData.Height - dataWidget.Height) / 2;
                                        cy = dataWidget.Top - cy;
                                        centery = ((parent.MatchedData.Height * 50) / 100) + cy; // here centerY will be in relative percent
                                        if (centery > 0)
                                        {
                                            if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                            {
                                                codeWidget.ChangedProps.Add("Center Y", DefaultUnit.DP);
                                            }
                                        }
                                        else
                                        {
                                            centery = double.NaN;
                                        }
                                        break;
                                    case YType.Bottom:
                                        if (parent.MatchedData == null)
                                            break;
                                        bottom = parent.MatchedData.Height - (dataWidget.Top + dataWidget.Height);
                                        if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                        {
                                            codeWidget.ChangedProps.Add("Bottom", DefaultUnit.DP);
                                        }
                                        break;
                                    case YType.Top:
                                    default:
                                        top = dataWidget.Top;
                                        if (!codeWidget.ChangedProps.ContainsKey("Top"))
                                        {
                                            codeWidget.ChangedProps.Add("Top", DefaultUnit.DP);
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Without a parent, data coordinates are scaled to DP; right and
                            // bottom take the far edge of the widget.
                            switch (orientX)
                            {
                                case XType.CenterX:
                                    centerx = (AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width / 2)) / ScreenWidth;
                                    break;
                                case XType.Right:
                                    right = (AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width)) / ScreenWidth;
                                    break;
                                case XType.Left:
                                default:
                                    left = (AppSettings.Settings.referenceWidth * dataWidget.Left) / ScreenWidth;
                                    break;
                            }
                            switch (orientY)
                            {
                                case YType.CenterY:
                                    centery = (AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height / 2)) / ScreenHeight;
                                    break;
                                case YType.Bottom:
                                    bottom = (AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height)) / ScreenHeight;
                                    break;
                                case YType.Top:
                                default:
                                    top = (AppSettings.Settings.referenceHeight * dataWidget.Top) / ScreenHeight;
                                    break;
                            }
                        }
                    }
                    // Negative flow positions are raised to zero; they arise, for example, when a
                    // widget starts before the previous sibling ends. NaN marks an unset value and
                    // is left alone.
                    if (!double.IsNaN(top) && top < 0)
                    {
                        top = 0;
                    }
                    if (!double.IsNaN(centery) && centery < 0)
                    {
                        centery = 0;
                    }
                    if (!double.IsNaN(bottom) && bottom < 0)
                    {
                        bottom = 0;
                    }
                    if (!double.IsNaN(left) && left < 0)
                    {
                        left = 0;
                    }
                    if (!double.IsNaN(centerx) && centerx < 0)
                    {
                        centerx = 0;
                    }
                    if (!double.IsNaN(right) && right < 0)
                    {
                        right = 0;
                    }
                }
                // Each non-NaN anchor is written only if codeWidget does not already hold a value,
                // so values set earlier win. Positions use the default ToString, unlike the
                // two-decimal format used for sizes.
                if (!double.IsNaN(top))
                {
                    if (String.IsNullOrEmpty(codeWidget.Top))
                        codeWidget.Top = top.ToString();
                }
                if (!double.IsNaN(centery))
                {
                    if (String.IsNullOrEmpty(codeWidget.CenterY))
                        codeWidget.CenterY = centery.ToString();
                }
                if (!double.IsNaN(bottom))
                {
                    if (String.IsNullOrEmpty(codeWidget.Bottom))
                        codeWidget.Bottom = bottom.ToString();
                }
                if (!double.IsNaN(left))
                {
                    if (String.IsNullOrEmpty(codeWidget.Left))
                        codeWidget.Left = left.ToString();
                }
                if (!double.IsNaN(centerx))
                {
                    if (String.IsNullOrEmpty(codeWidget.CenterX))
                        codeWidget.CenterX = centerx.ToString();
                }
                if (!double.IsNaN(right))
                {
                    if (String.IsNullOrEmpty(codeWidget.Right))
                        codeWidget.Right = right.ToString();
                }
            }
        }
        /// <summary>
        /// Sets codeWidget's width and height, and for segment XML widgets the row size. The
        /// reference parent is the new parent if set, else parentJSWidget, else one found through
        /// the form lookup. Fixed sizes become percentages of that parent or DP-scaled values, and
        /// widgets whose data varies in size become preferred.
        /// </summary>
        void SetDimensionalProperties()
        {
            CodeWidget parent = null;
            bool checkIsVerticalContainer = false;
            // The new-parent path never sets checkIsVerticalContainer. It is set only when a flex
            // sits in a non-flex parentJSWidget, and then height is taken as a percentage of the
            // parent's width.
            if (newParentCodeWidget != null)
            {
                parent = newParentCodeWidget;
                checkIsVerticalContainer = false;
            }
            else if (parentJSWidget != null)
            {
                parent = parentJSWidget;
                checkIsVerticalContainer = (codeWidget.IsFlex && parent != null && !parent.IsFlex);
            }
            else {
                try
                {
                    /* Hack for header footer templates - start */
                    var formID = dataWidget.Parent.ID;
                    if (!String.IsNullOrEmpty(dataWidget.Path) && dataWidget.Path.Contains("-"))
                        formID = dataWidget.Path.Split('-')[0];
                    var formWidget = AppSharedData.applicationWidgets.File2Widgets.Where(d => d.Key.Contains(formID)).FirstOrDefault();
                    // With no matching file, the parent saved when a template was detached is
                    // restored. With a matching file, the ctor whose ID equals the data parent's
                    // ID is used, which may be null.
                    if(formWidget.Value==null)
                    {
                        parentJSWidget = previousParentJSWidget;
                    }
                    if(formWidget.Value!=null)
                        parentJSWidget = formWidget.Value.AllWidgetCtors.Where(d => d.ID == dataWidget.Parent.ID).FirstOrDefault();
                    /* Hack for header footer templates - end */
                    if (parentJSWidget != null)
                    {
                        // The found parent is linked to codeWidget and given a target box type:
                        // Auto becomes EachBoxAsHVFlex, and other settings are copied as they are.
                        codeWidget.Parent = parentJSWidget;

                        if (AppSettings.Settings.BoxConvertionType == BoxType.Auto)
                        {
                            parentJSWidget.TargetBoxType = BoxType.EachBoxAsHVFlex;
                        }
                        else
                        {
                            parentJSWidget.TargetBoxType = AppSettings.Settings.BoxConvertionType;
                        }
                        // Auto-grow is determined as in CalculateFrame: by the nearest segment
                        // ancestor for templates, or by checkIsParentAutogrow for box, tab and
                        // tab-pane parents.
                        if (dataWidget.IsTemplate() && AppSettings.Settings.segUIAsAutoGrowSegUI)
                        {
                            var segmentParent = parentJSWidget;
                            while(!segmentParent.IsSegment)
                            {
                                var id = segmentParent.ID;
                                segmentParent = segmentParent.Parent;
                                if(segmentParent==null || segmentParent.ID == id)
                                {
                                    break;
                                }
                            }
                            if (segmentParent!=null && segmentParent.IsSegment && (segmentParent.Height == "preferred" || (segmentParent.MatchedData!=null && segmentParent.MatchedData.VaryingHeights.Count>0)))
                            {
                                codeWidget.ResetValues();
                                isParentAutoGrow = true;
                            }
                        }
                        else if (parentJSWidget!=null && (parentJSWidget.IsBoxOrTab || parentJSWidget.IsTabPane) && AppSettings.Settings.boxAsAutoGrowFlex)
                        {
                            isParentAutoGrow = checkIsParentAutogrow(parentJSWidget);
                            if (isParentAutoGrow)
                                codeWidget.ResetValues();
                        }
                        parent = parentJSWidget;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Fixed-height path, taken when the data height does not vary. Boxes and tabs with
            // boxAsAutoGrowFlex off, and segments with segUIAsAutoGrowSegUI off, also take it even
            // if their height varies. Otherwise the height becomes preferred.
            if (dataWidget.VaryingHeights == null || dataWidget.VaryingHeights.Count <= 0 || ((codeWidget.IsBoxOrTab || codeWidget.IsTab) && !AppSettings.Settings.boxAsAutoGrowFlex) || (codeWidget.IsSegment && !AppSettings.Settings.segUIAsAutoGrowSegUI))
            {
                // Percentage mode: height is a share of the parent's height, or of its width when
                // checkIsVerticalContainer is set. Example: data height 150 in a parent 600 high
                // gives 25.
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parent != null && parent.MatchedData != null)
                    {
                        if (checkIsVerticalContainer)
                        {
                            height = (100 * dataWidget.Height) / parent.MatchedData.Width;
                        }
                        else
                        {
                            // When the parent's height varies, DP is recorded first and the value
                            // is DP-scaled. The later PERCENTAGE add is then skipped because the
                            // key already exists.
                            if (parent.MatchedData.VaryingHeights.Count <= 0)
                            {
                                height = (100 * dataWidget.Height) / parent.MatchedData.Height;
                            }
                            else
                            {
                                if (!codeWidget.ChangedProps.ContainsKey("Height"))
                                {
                                    codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);
                                }
                                height = (AppSettings.Settings.referenceHeight * dataWidget.Height) / ScreenHeight;
                            }
                        }
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.PERCENTAGE);
                        }
                    }
                    else
                    {
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);
                        }
                        height = (AppSettings.Settings.referenceHeight * dataWidget.Height) / ScreenHeight;
                    }
                }
                else
                {
                    // Auto-growing parents with setChildHeightToPreferred make the child
                    // preferred. Any other case scales the data height to DP; e.g. height 200 with
                    // referenceHeight 640 and ScreenHeight 1280 gives 100.
                    if(AppSettings.Settings.setChildHeightToPreferred && isParentAutoGrow)
                    {
                        codeWidget.Height = "preferred";
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                        }
                    }
                    else
                    {
                        height = (AppSettings.Settings.referenceHeight * dataWidget.Height) / ScreenHeight;
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);
                        }
                    }
                }
                // The computed height is written with two decimals only if none is set. A segment
                // in percentage mode whose computed height exceeds 100 becomes preferred instead,
                // and that unit overrides whatever was recorded.
                if (String.IsNullOrEmpty(codeWidget.Height))
                {
                    if (codeWidget.IsSegment && AppSettings.Settings.convert2Percentages)
                    {
                        if (height > 100)
                        {
                            codeWidget.Height = "preferred";
                            if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            {
                                codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                            }
                            else
                            {
                                codeWidget.ChangedProps["Height"] = DefaultUnit.PREFERRED;
                            }

                        }
                        else
                            codeWidget.Height = height.ToString("0.00");
                    }
                    else
                        codeWidget.Height = height.ToString("0.00");
                }
            }
            else
            {
                // Varying data heights make the height preferred.
                if (dataWidget.VaryingHeights != null && dataWidget.VaryingHeights.Count > 0)
                {
                    codeWidget.Height = "preferred";
                    if (!codeWidget.ChangedProps.ContainsKey("Height"))
                    {
                        codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                    }
                }
                if (String.IsNullOrEmpty(codeWidget.Height))
                {
                    codeWidget.Height = dataWidget.Height.ToString();
                    if (!codeWidget.ChangedProps.ContainsKey("Height"))
                    {
                        codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                    }
                }
            }
            // Width follows the height rules without the box and segment exceptions or the
            // auto-grow test. It is a percentage of the parent width when percentages are on and
            // the parent width does not vary, and DP otherwise. Example: width 120 in a 480-wide
            // parent gives 25 percent.
            if (dataWidget.VaryingWidths == null || dataWidget.VaryingWidths.Count <= 0)
            {
                if (AppSettings.Settings.convert2Percentages)
                {
                    if (parent != null && parent.MatchedData != null)
                    {
                        if (parent.MatchedData.VaryingWidths.Count > 0)
                        {
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                            {
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                            }
                            width = (AppSettings.Settings.referenceWidth * dataWidget.Width) / ScreenWidth;
                        }
                        else
                        {
                            width = (100 * dataWidget.Width) / parent.MatchedData.Width;
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                            {
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.PERCENTAGE);
                            }
                        }
                    }
                    else
                    {
                        if (!codeWidget.ChangedProps.ContainsKey("Width"))
                        {
                            codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                        }
                        width = (AppSettings.Settings.referenceWidth * dataWidget.Width) / ScreenWidth;
                    }
                }
                else
                {
                    width = (AppSettings.Settings.referenceWidth * dataWidget.Width) / ScreenWidth;
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                    {
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                    }
                }
                if (String.IsNullOrEmpty(codeWidget.Width))
                {
                    codeWidget.Width = width.ToString("0.00");
                }
            }
            else
            {
                // Varying data widths make the width preferred.
                if (dataWidget.VaryingWidths != null && dataWidget.VaryingWidths.Count > 0)
                {
                    codeWidget.Width = "preferred";
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                    {
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.PREFERRED);
                    }
                }
                if (String.IsNullOrEmpty(codeWidget.Width))
                {
                    codeWidget.Width = dataWidget.Width.ToString();
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                    {
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                    }
                }
            }
            // Segment XML widgets derive a row size from the row template child and mark that
            // child as matched. The child is found by an ID equal to the segment ID followed by
            // "box", or equal to RowTemplate.
            if (codeWidget is XmlWidget && codeWidget.IsSegment && dataWidget != null)
            {
                if (dataWidget.Children != null && dataWidget.Children.Count > 0)
                {
                    foreach (var child in dataWidget.Children)
                    {
                        // A preferred segment height turns off percentage rows, so the row size
                        // falls back to DP.
                        var allowAutogrow = true;
                        if(codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            DefaultUnit unitType = codeWidget.ChangedProps["Height"];
                            if(unitType==DefaultUnit.PREFERRED)
                            {
                                allowAutogrow = false;
                            }
                        }
                        if (child.ID == codeWidget.ID + "box" || child.ID == codeWidget.RowTemplate)
                        {
                            child.IsMatched = true;
                            var rowHeight = Double.NaN;
                            var rowWidth = Double.NaN;
                            var calRowHeight = child.Height;
                            var calRowWidth = child.Width;
                            // The row size is the larger of the child's size and the last entry of
                            // its varying list. Example: Height 80 with VaryingHeights ending in
                            // 120 gives 120.
                            if(child.VaryingHeights.Count>0)
                            {
                                if (child.VaryingHeights[child.VaryingHeights.Count - 1] > calRowHeight)
                                {
                                    calRowHeight = child.VaryingHeights[child.VaryingHeights.Count - 1];
                                }
                            }
                            if (child.VaryingWidths.Count > 0)
                            {
                                if (child.VaryingWidths[child.VaryingWidths.Count - 1] > calRowWidth)
                                {
                                    calRowWidth = child.VaryingWidths[child.VaryingWidths.Count - 1];
                                }
                            }
                            // Rows are percentages of the segment's own data size when that size
                            // does not vary, and DP with a recorded unit otherwise. Example: a row
                            // 120 high in a segment 600 high gives 20.
                            if (AppSettings.Settings.convert2Percentages && allowAutogrow)
                            {
                                if (dataWidget.VaryingHeights.Count <= 0)
                                {
                                    rowHeight = (100 * calRowHeight) / dataWidget.Height;
                                }
                                else
                                {
                                    codeWidget.ChangedProps.Add("rowHeight", DefaultUnit.DP);
                                    rowHeight = (AppSettings.Settings.referenceHeight * calRowHeight) / ScreenHeight;
                                }
                                if (dataWidget.VaryingWidths.Count <= 0)
                                {
                                    rowWidth = (100 * calRowWidth) / dataWidget.Width;
                                }
                                else
                                {
                                    codeWidget.ChangedProps.Add("rowWidth", DefaultUnit.DP);
                                    rowWidth = (AppSettings.Settings.referenceWidth * calRowWidth) / ScreenWidth;
                                }
                            }
                            else
                            {
                                rowHeight = (AppSettings.Settings.referenceHeight * calRowHeight) / ScreenHeight;
                                rowWidth = (AppSettings.Settings.referenceWidth * calRowWidth) / ScreenWidth;
                            }
                            // Row values are written without checking for an existing value,
                            // replacing any earlier RowHeight or RowWidth.
                            if (!Double.IsNaN(rowHeight))
                            {
                                codeWidget.RowHeight = rowHeight.ToString();
                            }
                            if (!Double.IsNaN(rowWidth))
                            {
                                codeWidget.RowWidth = rowWidth.ToString();
                            }
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Returns the right edge (Left + Width) of the last earlier sibling with a nonzero width,
        /// walking the parent's Children in order up to this widget. Example: siblings ending at
        /// 100, plus a zero-width one, before a widget at Left 130 give 100, so the gap is 30.
        /// Returns 0 with no parent, a parent of the same ID, or no earlier sized sibling.
        /// </summary>
        double getPreviousChildWidth(Framework.WidgetData dataWidget)
        {
            var widthC = 0.0;
            var parent = dataWidget.Parent;
            if (parent != null && parent.ID != dataWidget.ID)
            {
                foreach (var child in parent.Children)
                {
                    // Reaching this widget, or a null child, ends the walk with whatever edge was
                    // recorded so far; zero-width siblings do not move it.
                    if (child == null || child.ID == dataWidget.ID)
                        return widthC;
                    if (child.Width != 0)
                        widthC = child.Left + child.Width;
                }
            }
            return widthC;
        }
        /// <summary>
        /// Vertical counterpart: the bottom edge (Top + Height) of the last earlier sibling with a
        /// nonzero height, with the same stopping rules.
        /// </summary>
        double getPreviousChildHeight(Framework.WidgetData dataWidget)
        {
            var heightC = 0.0;
            var parent = dataWidget.Parent;
            if (parent != null && parent.ID != dataWidget.ID)
            {
                foreach (var child in parent.Children)
                {
                    if (child == null || child.ID == dataWidget.ID)
                        return heightC;
                    if (child.Height != 0)
                        heightC = child.Top + child.Height;
                }
            }
            return heightC;
        }
    }
}

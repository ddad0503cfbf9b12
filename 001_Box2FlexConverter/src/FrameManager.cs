/*
 * Converts one widget's measured layout data into the size and position strings of its code
 * widget. For each property it chooses between a percentage of a parent, a dp value scaled from
 * screen size to a reference size, or "preferred". CalculateFrame is the entry point: it resolves
 * the new parent, falls back to SetDefaultFrame when there is no data widget, and decides whether
 * an ancestor grows with its content. It then calls SetDimensionalProperties for height, width and
 * segment row sizes before computing position anchors. Both methods share the NaN-initialised
 * fields and record each chosen unit in the code widget's ChangedProps, where the first unit
 * stored for a key is normally kept.
 */
using System;
using System.Linq;
using Framework;

namespace Box2FlexConverter
{
    /// <summary>
    /// Holds one data widget and code widget pair, plus their parent links, for frame calculation.
    /// Callers fill the public fields and the screen size, then call CalculateFrame. Dispose clears
    /// the widget references but leaves the computed numbers.
    /// </summary>
    public class FrameManager : IDisposable
    {
        /// <summary>
        /// The measured source for this widget: its sizes, offsets, margins, varying ranges,
        /// parent, path and children. When it is null, CalculateFrame only applies the default
        /// frame.
        /// </summary>
        public WidgetData dataWidget = null;
        /// <summary>
        /// The code-side parent. If it is null when sizing starts and no new parent is set,
        /// SetDimensionalProperties looks it up and stores it here, so the positioning step that
        /// follows sees the parent that was found.
        /// </summary>
        public CodeWidget parentJSWidget = null;
        public WidgetData parentDataWidget = null;
        /// <summary>
        /// When set, it outranks parentJSWidget as the sizing parent. Its MatchedData becomes
        /// newParentWidget, which free-form placement uses as the base for offsets after summing
        /// the offsets of intermediate ancestors.
        /// </summary>
        public CodeWidget newParentCodeWidget = null;
        /// <summary>
        /// Measured data of the new parent. It is taken from newParentCodeWidget at the start of
        /// CalculateFrame and stays null when there is no new parent.
        /// </summary>
        protected WidgetData newParentWidget = null;
        public CodeWidget codeWidget = null;
        /// <summary>
        /// True when some ancestor grows with its content. It turns off percentage conversion in
        /// favour of dp or "preferred" values. It is written by checkIsParentAutogrow, which clears
        /// it first, and by the segment-ancestor check in CalculateFrame.
        /// </summary>
        protected bool isParentAutoGrow = false;

        public FrameManager()
        {
        }

        /// <summary>
        /// Divisors for every dp conversion: value * reference / screen. Both start as NaN, so they
        /// need real values before CalculateFrame; otherwise every dp result is NaN. Example: with
        /// referenceHeight 1000 and ScreenHeight 800, a widget 200 high becomes 250.
        /// </summary>
        public double ScreenHeight = double.NaN;
        public double ScreenWidth  = double.NaN;
        /// <summary>
        /// Working results for the fixed-size case, holding either a percentage or a dp value. NaN
        /// means the value was not computed on that path.
        /// </summary>
        protected double height    = double.NaN;
        protected double width     = double.NaN;
        /// <summary>
        /// Bounds for widgets with varying sizes. Each field first holds a raw measured size and is
        /// then overwritten by its converted value.
        /// </summary>
        private double minHeight   = double.NaN;
        private double minWidth    = double.NaN;
        private double maxHeight   = double.NaN;
        private double maxWidth    = double.NaN;

        /// <summary>
        /// Anchor results of CalculateFrame. On an axis usually only the field picked by the anchor
        /// type is set, although the flex branch can set both margins of an axis. NaN marks an
        /// anchor that will not be written to the code widget.
        /// </summary>
        protected double top    = double.NaN;
        protected double left   = double.NaN;
        protected double centerx = double.NaN;
        protected double centery = double.NaN;
        protected double right  = double.NaN;
        protected double bottom = double.NaN;

        /// <summary>
        /// Drops the widget references so this manager no longer keeps the widget graph alive.
        /// Numeric results and isParentAutoGrow are left unchanged.
        /// </summary>
        public void Dispose()
        {
            // To remove unwanted reference
            dataWidget = null;
            parentJSWidget = null;
            parentDataWidget = null;
            newParentCodeWidget = null;
            newParentWidget = null;
            codeWidget = null; 
        }

        /// <summary>
        /// Writes Height, Width, their min and max bounds and, for segments, row sizes into
        /// codeWidget. It first chooses the parent whose measured data acts as the percentage base,
        /// then takes a fixed path or a range path for each axis. Empty string properties are
        /// filled only once, so values already present, including the segment default set below,
        /// are kept.
        /// </summary>
        private void SetDimensionalProperties()
        {        
            CodeWidget parentWidget = null;
            bool checkIsVerticalContainer = false;
            // A new parent outranks the existing parent. checkIsVerticalContainer becomes true
            // only for a flex child of a non-flex parent. In that case heights become a percentage
            // of the parent's width rather than its height.
            if(newParentCodeWidget != null)
            {
                parentWidget = newParentCodeWidget;
                checkIsVerticalContainer = false;
            }
            else if (parentJSWidget != null)
            {
                parentWidget = parentJSWidget;
                checkIsVerticalContainer = codeWidget.IsFlex && parentWidget != null  && !parentWidget.IsFlex;
            }
            else // container widget Id is not available !            
            {
                // search in all framf for widget
                try
                {
                    // The form id defaults to the parent's ID. A Path containing '-' overrides it
                    // with the text before the first '-'; for example, "a-b-c" gives "a". Any
                    // exception in this lookup is caught and discarded, so sizing continues with
                    // whatever parentWidget has been reached.
                    string formID = dataWidget.Parent.ID;
                    if (!string.IsNullOrEmpty(dataWidget.Path) && dataWidget.Path.Contains("-"))
                        formID = dataWidget.Path.Split('-')[0];
                    
                    // Uses the first File2Widgets entry whose key contains the form id as a
                    // substring, then the first constructed widget in it whose ID equals the data
                    // parent's ID.
                    var jsInFormlist = AppSharedData.applicationWidgets.File2Widgets
                                                        .Where(d => d.Key.Contains(formID)).FirstOrDefault();
                    if (jsInFormlist.Value != null)
                    {
                        parentJSWidget = jsInFormlist.Value.AllWidgetCtors.Where(d => d.ID == dataWidget.Parent.ID).FirstOrDefault();

                        if (parentJSWidget != null)
                        {
                            // Links the found parent into the code tree and sets its box type from
                            // settings, turning Auto into EachBoxAsHVFlex. The positioning step
                            // therefore sees a concrete box type when it chooses between free-form
                            // and flex placement.
                            codeWidget.Parent = parentJSWidget;
                            parentJSWidget.TargetBoxType = AppSettings.Settings.BoxConvertionType;

                            if (AppSettings.Settings.BoxConvertionType == BoxType.Auto)
                            {
                                parentJSWidget.TargetBoxType = BoxType.EachBoxAsHVFlex;
                            }
                            // The same auto-grow test that CalculateFrame runs for a known box
                            // parent. When it holds, ResetValues runs before any size is written
                            // to the code widget.
                            if (parentJSWidget.IsBox && AppSettings.Settings.boxAsAutoGrowFlex)
                            {
                                isParentAutoGrow = checkIsParentAutogrow(parentJSWidget);
                                if (isParentAutoGrow)
                                    codeWidget.ResetValues();
                            }
                        }
                        // Assigned even when the form matched but no parent did. parentWidget is
                        // then null, and every later conversion takes its no-parent dp path.
                        parentWidget = parentJSWidget;
                    }
                }
                catch (Exception ex)
                {
                    
                }
            }
            // A segment that auto-grows and is known not to be screen level gets a provisional
            // Height of "90" with unit PREFERRED. Because Height is then non-empty, the fixed path
            // below does not replace it; the range path still sets "preferred".
            if(codeWidget.IsSegment && AppSettings.Settings.segUIAsAutoGrowSegUI)
            {
                if(codeWidget.IsScreenLevelWidget.HasValue && !codeWidget.IsScreenLevelWidget.Value)
                {
                    codeWidget.Height = "90";
                    if(!codeWidget.ChangedProps.ContainsKey("Height"))
                    {
                        codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                    }
                }
            }

            // Fixed-height path. Since && binds tighter than ||, it is taken for tab panes, for
            // widgets without varying heights, for boxes and tabs unless boxes auto-grow, and for
            // segments unless segments auto-grow. Every other widget has its height range
            // expressed as min and max bounds.
            if (codeWidget.IsTabPane || dataWidget.VaryingHeights == null || !(dataWidget.VaryingHeights.Count > 0)
                || (codeWidget.IsBoxOrTab  || codeWidget.IsTab) && !AppSettings.Settings.boxAsAutoGrowFlex 
                || ( codeWidget.IsSegment && !AppSettings.Settings.segUIAsAutoGrowSegUI) )
            {
                maxHeight = dataWidget.Height;
                // For these container kinds the fixed height is raised to the last varying height
                // when that one is larger. Example: Height 120 with VaryingHeights [100, 150]
                // gives maxHeight 150.
                if (codeWidget.IsTabPane || (codeWidget.IsBoxOrTab && !AppSettings.Settings.boxAsAutoGrowFlex) || (codeWidget.IsSegment && !AppSettings.Settings.segUIAsAutoGrowSegUI))
                {
                    if (dataWidget.VaryingHeights != null && dataWidget.VaryingHeights.Count > 0)
                    {
                        maxHeight = dataWidget.Height < dataWidget.VaryingHeights[dataWidget.VaryingHeights.Count - 1] ? dataWidget.VaryingHeights[dataWidget.VaryingHeights.Count - 1] : dataWidget.Height;
                    }
                }
                // Percentages apply only when they are enabled and no ancestor auto-grows. In the
                // varying-parent case DP is recorded before the PERCENTAGE fallback further down.
                // Existing keys are never replaced there, so the first unit recorded for Height is
                // the one that stays.
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parentWidget != null && parentWidget.MatchedData != null)
                    {
                        if (checkIsVerticalContainer)
                        {
                            // Example: maxHeight 60 in a parent 300 wide gives 20, which is a
                            // percentage of the parent's width, not its height.
                            height = 100 * maxHeight / parentWidget.MatchedData.Width;
                        }
                        else
                        {
                            // A parent with a fixed height is the percentage base: 50 in a parent
                            // 200 high gives 25. A parent whose height varies gives no stable
                            // base, so the value falls back to dp and the unit is recorded as DP.
                            if (!(parentWidget.MatchedData.VaryingHeights.Count > 0))
                            {
                                height = 100 * maxHeight / parentWidget.MatchedData.Height;
                            }
                            else
                            {
                                if (!codeWidget.ChangedProps.ContainsKey("Height"))
                                    codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);

                                height = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                            }
                        }
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.PERCENTAGE);
                    }
                    else
                    {
                        // Without a parent that has measured data there is no percentage base, so
                        // the height is scaled to dp.
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);

                        height = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                    }
                }
                else
                {
                    // Inside an auto-growing parent with setChildHeightToPreferred on, the child
                    // follows its content. height stays NaN, and the non-empty Height string stops
                    // the fallback below from overwriting "preferred".
                    if(AppSettings.Settings.setChildHeightToPreferred && isParentAutoGrow)
                    {
                        codeWidget.Height = "preferred";
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                    }
                    else
                    {
                        // Percentages are off, or the parent auto-grows without the preferred
                        // setting, so the height is plain dp.
                        height = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);

                    }
                }
                // The computed height is written only when nothing has been set. A segment whose
                // percentage exceeds 100 would be taller than its base, so it becomes "preferred":
                // for example, 250 in a parent 200 high gives 125. This is the one place where an
                // existing Height unit is replaced. Other results are written with two decimals.
                if (string.IsNullOrEmpty(codeWidget.Height))
                {
                    if(codeWidget.IsSegment && AppSettings.Settings.convert2Percentages && height > 100)
                    {
                        codeWidget.Height = "preferred";
                        if (!codeWidget.ChangedProps.ContainsKey("Height"))
                            codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                        else
                            codeWidget.ChangedProps["Height"] = DefaultUnit.PREFERRED;
                    }
                    else
                        codeWidget.Height = height.ToString("0.00");
                }
            }
            else
            {
                // Every widget reaching this branch has a non-empty VaryingHeights, so its Height
                // becomes "preferred" and the range is carried by MinHeight and MaxHeight.
                if (dataWidget.VaryingHeights != null && dataWidget.VaryingHeights.Count > 0)
                {
                    codeWidget.Height = "preferred";
                    if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
                }
                if (string.IsNullOrEmpty(codeWidget.Height))
                {
                    codeWidget.Height = dataWidget.Height.ToString();
                    if (!codeWidget.ChangedProps.ContainsKey("Height"))
                        codeWidget.ChangedProps.Add("Height", DefaultUnit.DP);
                }

                // The lower bound is the smaller of the measured height and the first varying
                // height. Example: Height 120 with VaryingHeights [90, 180] gives 90.
                minHeight = dataWidget.Height > dataWidget.VaryingHeights[0] ? dataWidget.VaryingHeights[0] : dataWidget.Height;

                // Converted like the fixed height, with the same percentage bases. The percentage
                // cases record no Min Height unit, while the dp cases add DP when it is absent.
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parentWidget != null && parentWidget.MatchedData != null)
                    {
                        if (checkIsVerticalContainer)
                        {
                            minHeight = 100 * minHeight / parentWidget.MatchedData.Width;
                        }
                        else
                        {
                            if (!(parentWidget.MatchedData.VaryingHeights.Count > 0))
                            {
                                minHeight = 100 * minHeight / parentWidget.MatchedData.Height;
                            }
                            else
                            {
                                if (!codeWidget.ChangedProps.ContainsKey("Min Height"))
                                    codeWidget.ChangedProps.Add("Min Height", DefaultUnit.DP);

                                minHeight = (AppSettings.Settings.referenceHeight * minHeight / ScreenHeight);
                            }
                        }
                    }
                    else
                    {
                        if (!codeWidget.ChangedProps.ContainsKey("Min Height"))
                            codeWidget.ChangedProps.Add("Min Height", DefaultUnit.DP);

                        minHeight = (AppSettings.Settings.referenceHeight * minHeight / ScreenHeight);
                    }
                }
                else
                {
                    // With percentages off or an auto-growing ancestor, the lower bound is always
                    // dp.
                    minHeight = (AppSettings.Settings.referenceHeight * minHeight / ScreenHeight);
                }

                // Written with default double formatting, not the two decimals used for fixed
                // sizes.
                codeWidget.MinHeight = minHeight.ToString();
                // The upper bound is the larger of the measured height and the last varying
                // height; with [90, 180] and Height 120 it is 180. It is converted only when it
                // differs from the already converted minHeight; otherwise the raw number is
                // written as it is.
                maxHeight = dataWidget.Height < dataWidget.VaryingHeights[dataWidget.VaryingHeights.Count - 1] ? dataWidget.VaryingHeights[dataWidget.VaryingHeights.Count - 1] : dataWidget.Height;
                if (minHeight != maxHeight)
                {
                    if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                    {
                        if (parentWidget != null && parentWidget.MatchedData != null)
                        {
                            if (checkIsVerticalContainer)
                            {
                                maxHeight = 100 * maxHeight / parentWidget.MatchedData.Width;
                            }
                            else
                            {
                                if (!(parentWidget.MatchedData.VaryingHeights.Count > 0))
                                {
                                    maxHeight = 100 * maxHeight / parentWidget.MatchedData.Height;
                                }
                                else
                                {
                                    if (!codeWidget.ChangedProps.ContainsKey("Max Height"))
                                        codeWidget.ChangedProps.Add("Max Height", DefaultUnit.DP);

                                    maxHeight = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                                }
                            }
                        }
                        else
                        {
                            if (!codeWidget.ChangedProps.ContainsKey("Max Height"))
                                codeWidget.ChangedProps.Add("Max Height", DefaultUnit.DP);

                            maxHeight = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                        }
                    }
                    else
                    {
                        maxHeight = (AppSettings.Settings.referenceHeight * maxHeight / ScreenHeight);
                    }
                }
                codeWidget.MaxHeight = maxHeight.ToString(); ;
            }

            // Normal width calculations
            if (dataWidget.VaryingWidths == null || !(dataWidget.VaryingWidths.Count > 0))
            {
                // Fixed-width path for widgets without varying widths. Unlike height, it checks
                // only convert2Percentages, so an auto-growing parent does not switch width to dp
                // here. There is no vertical-container case, because the base is always the
                // parent's width. Example: 80 in a parent 320 wide gives 25.
                if (AppSettings.Settings.convert2Percentages)
                {
                    if (parentWidget != null && parentWidget.MatchedData != null)
                    {
                        if (!(parentWidget.MatchedData.VaryingWidths.Count > 0))
                        {
                            width = 100 * dataWidget.Width / parentWidget.MatchedData.Width;
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.PERCENTAGE);
                        }
                        else
                        {
                            // A parent whose width varies has no fixed base, so width falls back
                            // to dp and records DP.
                            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                                codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);

                            width = (AppSettings.Settings.referenceWidth * dataWidget.Width / ScreenWidth);
                        }
                    }
                    else
                    {
                        if (!codeWidget.ChangedProps.ContainsKey("Width"))
                            codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);

                        width = (AppSettings.Settings.referenceWidth * dataWidget.Width / ScreenWidth);
                    }
                }
                else
                {
                    width = (AppSettings.Settings.referenceWidth * dataWidget.Width / ScreenWidth);
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                }
                // Width is filled only when empty, using two decimals, so a value set before this
                // point is kept.
                if (string.IsNullOrEmpty(codeWidget.Width))
                {
                    codeWidget.Width = width.ToString("0.00");
                }
            }
            else
            {
                // As with heights, this branch is reached only when VaryingWidths is non-empty, so
                // Width becomes "preferred" and the bounds carry the range.
                if (dataWidget.VaryingWidths != null && dataWidget.VaryingWidths.Count > 0)
                {
                    codeWidget.Width = "preferred";
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.PREFERRED);
                }
                if (string.IsNullOrEmpty(codeWidget.Width))
                {
                    codeWidget.Width = dataWidget.Width.ToString();
                    if (!codeWidget.ChangedProps.ContainsKey("Width"))
                        codeWidget.ChangedProps.Add("Width", DefaultUnit.DP);
                }

                // The lower bound is the smaller of the measured width and the first varying
                // width. Example: Width 200 with VaryingWidths [150, 260] gives 150. This range
                // path does respect isParentAutoGrow, unlike the fixed-width path.
                minWidth = dataWidget.Width > dataWidget.VaryingWidths[0] ? dataWidget.VaryingWidths[0] : dataWidget.Width;
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parentWidget != null && parentWidget.MatchedData != null)
                    {
                        if (!(parentWidget.MatchedData.VaryingWidths.Count > 0))
                        {
                            // Percentage of the parent's fixed width; the Min Width unit is left
                            // unrecorded in this case.
                            minWidth = 100 * minWidth / parentWidget.MatchedData.Width;
                        }
                        else
                        {
                            if (!codeWidget.ChangedProps.ContainsKey("Min Width"))
                                codeWidget.ChangedProps.Add("Min Width", DefaultUnit.DP);

                            minWidth = (AppSettings.Settings.referenceWidth * minWidth / ScreenWidth);
                        }
                    }
                    else
                    {
                        if (!codeWidget.ChangedProps.ContainsKey("Min Width"))
                            codeWidget.ChangedProps.Add("Min Width", DefaultUnit.DP);

                        minWidth = (AppSettings.Settings.referenceWidth * minWidth / ScreenWidth);
                    }
                }
                else
                {
                    minWidth = (AppSettings.Settings.referenceWidth * minWidth / ScreenWidth);
                }

                codeWidget.MinWidth = minWidth.ToString();
                // The upper bound is the larger of the width and the last varying width, 260 in
                // the example above. It is converted only when it differs from the converted
                // minWidth.
                maxWidth = dataWidget.Width < dataWidget.VaryingWidths[dataWidget.VaryingWidths.Count - 1] ? dataWidget.VaryingWidths[dataWidget.VaryingWidths.Count - 1] : dataWidget.Width;
                if (minWidth != maxWidth)
                {
                    if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                    {
                        if (parentWidget != null && parentWidget.MatchedData != null)
                        {
                            if (!(parentWidget.MatchedData.VaryingWidths.Count > 0))
                            {
                                maxWidth = 100 * maxWidth / parentWidget.MatchedData.Width;
                            }
                            else
                            {
                                if (!codeWidget.ChangedProps.ContainsKey("Max Width"))
                                    codeWidget.ChangedProps.Add("Max Width", DefaultUnit.DP);

                                maxWidth = (AppSettings.Settings.referenceWidth * maxWidth / ScreenWidth);
                            }
                        }
                        else
                        {
                            if (!codeWidget.ChangedProps.ContainsKey("Max Width"))
                                codeWidget.ChangedProps.Add("Max Width", DefaultUnit.DP);

                            maxWidth = (AppSettings.Settings.referenceWidth * maxWidth / ScreenWidth);
                        }
                    }
                    else
                    {
                        maxWidth = (AppSettings.Settings.referenceWidth * maxWidth / ScreenWidth);
                    }
                }

                // Written with default formatting, like the other bounds.
                codeWidget.MaxWidth = maxWidth.ToString(); ;
            }

            // box segment calculation
            if (codeWidget is XmlWidget && codeWidget.IsSegment && dataWidget != null)
            {
                // Computes row sizes for segments of type XmlWidget. Each child whose ID is the
                // segment ID plus "box", or equals RowTemplate, is treated as the row. Each match
                // rewrites RowHeight and RowWidth, so the last matching child decides the result.
                if (dataWidget.Children != null && dataWidget.Children.Count > 0)
                {
                    foreach (WidgetData childWidget in dataWidget.Children)
                    {
                        // When the segment's own Height unit is PREFERRED, its height is not a
                        // fixed base, so row percentages are skipped and rows are sized in dp.
                        var allowAutogrow = true;
                        if (codeWidget.ChangedProps.ContainsKey("Height"))
                        {
                            var unitType = codeWidget.ChangedProps["Height"];

                            if (unitType == DefaultUnit.PREFERRED)
                            {
                                allowAutogrow = false;
                            }
                        }
                        if (childWidget.ID == codeWidget.ID + "box" || childWidget.ID == codeWidget.RowTemplate)
                        {
                            // Marks the child as consumed by the segment.
                            childWidget.IsMatched = true;
                            double rowHeight = double.NaN;
                            double rowWidth = double.NaN;

                            // The row size uses the larger of the child's size and its last
                            // varying value. Example: child Height 40 with VaryingHeights [40, 64]
                            // gives 64.
                            var calRowHeight = childWidget.Height;
                            var calRowWidth = childWidget.Width;

                            if (childWidget.VaryingHeights.Count > 0)
                            {
                                if (childWidget.VaryingHeights[childWidget.VaryingHeights.Count - 1] > calRowHeight)
                                {
                                    calRowHeight = childWidget.VaryingHeights[childWidget.VaryingHeights.Count - 1];
                                }
                            }

                            if (childWidget.VaryingWidths.Count > 0)
                            {
                                if (childWidget.VaryingWidths[childWidget.VaryingWidths.Count - 1] > calRowWidth)
                                {
                                    calRowWidth = childWidget.VaryingWidths[childWidget.VaryingWidths.Count - 1];
                                }

                            }


                            // A row is a percentage of the segment's own measured size when that
                            // size is fixed: 64 in a segment 320 high gives 20. A varying segment
                            // dimension has no fixed base, so that axis uses dp and records a
                            // rowHeight or rowWidth unit.
                            if (AppSettings.Settings.convert2Percentages && allowAutogrow)
                            {
                                if (!(dataWidget.VaryingHeights.Count > 0))
                                {
                                    rowHeight = 100 * calRowHeight / dataWidget.Height;

                                }
                                else
                                {
                                    codeWidget.ChangedProps.Add("rowHeight", DefaultUnit.DP);
                                    rowHeight = (AppSettings.Settings.referenceHeight * calRowHeight / ScreenHeight);

                                }
                                if (!(dataWidget.VaryingWidths.Count > 0))
                                {
                                    rowWidth = 100 * calRowWidth / dataWidget.Width;

                                }
                                else
                                {
                                    codeWidget.ChangedProps.Add("rowWidth", DefaultUnit.DP);
                                    rowWidth = (AppSettings.Settings.referenceWidth * calRowWidth / ScreenWidth);

                                }
                            }
                            else
                            {
                                // Percentages are off or the segment height is preferred, so both
                                // row sizes are plain dp.
                                rowHeight = (AppSettings.Settings.referenceHeight * calRowHeight / ScreenHeight);
                                rowWidth = (AppSettings.Settings.referenceWidth * calRowWidth / ScreenWidth);
                            }

                            // NaN results, such as those produced by an unset ScreenHeight, are
                            // not written.
                            if (!double.IsNaN(rowHeight))
                            {
                                codeWidget.RowHeight = rowHeight.ToString();
                            }

                            if (!double.IsNaN(rowWidth))
                            {
                                codeWidget.RowWidth = rowWidth.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fallback frame used when there is no data widget. Empty Top and Left become "0", empty
        /// Width and Height become "10", and the Height and Width units default to PREFERRED unless
        /// already recorded. Values that are already present are kept.
        /// </summary>
        protected void SetDefaultFrame()
        {
            if (string.IsNullOrEmpty(codeWidget.Top))
            {
                codeWidget.Top = "0";
            }
            if (string.IsNullOrEmpty(codeWidget.Left))
            {
                codeWidget.Left = "0";

            }
            if (string.IsNullOrEmpty(codeWidget.Width))
            {
                codeWidget.Width = "10";
            }
            if (string.IsNullOrEmpty(codeWidget.Height))
            {
                codeWidget.Height = "10";
            }

            if (!codeWidget.ChangedProps.ContainsKey("Height"))
                codeWidget.ChangedProps.Add("Height", DefaultUnit.PREFERRED);
            if (!codeWidget.ChangedProps.ContainsKey("Width"))
                codeWidget.ChangedProps.Add("Width", DefaultUnit.PREFERRED);

        }
        
        /// <summary>
        /// This method sets code widget's top, right, left, centerY
        /// from data widget widget's calculated x & y data.
        /// </summary>
        public virtual void CalculateFrame()
        {
            // The new parent's measured data is fetched before the data-widget check, so every
            // free-form branch below can use it as the base for offsets and percentages.
            if (newParentCodeWidget != null)
            {
                newParentWidget = newParentCodeWidget.MatchedData;
            }

            // With no data widget there is nothing to measure, so defaults are applied and no
            // sizing or anchoring runs.
            if (dataWidget == null)
            {
                SetDefaultFrame();
                return;
            }
            
            // For a segment child, climbs parentJSWidget's chain to the nearest segment. The loop
            // stops at a null parent or at a parent with the same ID as the widget just left,
            // which ends self-referencing chains. If that segment grows (preferred height or
            // varying heights), the code widget is reset and the parent counts as auto-growing.
            if (dataWidget.IsSegmentChild() && AppSettings.Settings.segUIAsAutoGrowSegUI)
            {
                var tempParent = this.parentJSWidget;
                while(tempParent != null && !tempParent.IsSegment)
                {
                    var tempId = tempParent.ID;
                    
                    tempParent = tempParent.Parent;
                    if(tempParent == null || tempParent.ID == tempId)
                    {
                        break;
                    }
                     
                }
                if(tempParent != null && tempParent.IsSegment && (tempParent.Height == "preferred" || (tempParent.MatchedData != null && tempParent.MatchedData.VaryingHeights.Count > 0)))
                {
                    codeWidget.ResetValues();
                    isParentAutoGrow = true;
                }
            }
            else if (this.parentJSWidget != null && this.parentJSWidget.IsBox && AppSettings.Settings.boxAsAutoGrowFlex)
            {
                    // Other children of a box parent use the recursive ancestor test, but only
                    // when boxes are set to auto-grow.
                    isParentAutoGrow = checkIsParentAutogrow(this.parentJSWidget);
                    if (isParentAutoGrow)
                        codeWidget.ResetValues();
            }

            //Calculates Height Width values
            SetDimensionalProperties();

            // Read from the field after sizing, because SetDimensionalProperties may have looked
            // up and stored the parent. From here on this local shadows the field.
            CodeWidget parentJSWidget = this.parentJSWidget;

            // Tabs receive only their size; no position anchor is computed for them.
            if (codeWidget.IsTab)
            {
                return;
            }

            // Anchors default to Left and Top. With an alignment set, expanding along an axis
            // keeps the start anchor; otherwise centre or end alignment picks CenterX or CenterY,
            // or Right or Bottom.
            XType xType = XType.Left;
            YType yType = YType.Top;

            if (!string.IsNullOrWhiteSpace(codeWidget.WidgetAlignment))
            {
                if (codeWidget.vExpand.HasValue && codeWidget.vExpand.Value)
                {
                    yType = YType.Top;
                }
                else if (codeWidget.IsVerticallyCenterAligned)
                {
                    yType = YType.CenterY;
                }
                else if (codeWidget.IsBottomAligned)
                {
                    yType = YType.Bottom;
                }

                if (codeWidget.hExpand.HasValue && codeWidget.hExpand.Value)
                {
                    xType = XType.Left;
                }
                else if (codeWidget.IsHorizontallyCenterAligned)
                {
                    xType = XType.CenterX;
                }
                else if (codeWidget.IsRightAligned)
                {
                    xType = XType.Right;
                }

            }

            // In a vertical container the vertical position always uses Top, whatever the
            // alignment says.
            if (parentJSWidget != null)
            {
                if (parentJSWidget.IsVerticalContainer)
                {
                    yType = YType.Top;
                }
            }

            // Two strategies: absolute offsets when there is no parent or the parent is a
            // free-form flex, otherwise margin-based placement inside a flex box.
            if (parentJSWidget == null || parentJSWidget.TargetBoxType == BoxType.EachBoxAsFreeFormFlex)
            {
                // Percentage placement needs percentages enabled and no auto-growing ancestor.
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parentJSWidget != null)
                    {
                        if (newParentWidget != null)
                        {
                            // Offsets are summed up the code tree until reaching the widget whose
                            // parent is NewParent, so the position becomes relative to the new
                            // parent. Example: Left 10 inside a box at Left 30 directly under
                            // NewParent gives 40. The walk stops early at an ancestor without
                            // matched data and is skipped when NewParent is null.
                            double newParentLeft = dataWidget.Left;
                            if (codeWidget.NewParent != null)
                            {
                                CodeWidget tempWidget = codeWidget;
                                while (tempWidget.Parent != codeWidget.NewParent)
                                {
                                    tempWidget = tempWidget.Parent;
                                    if(tempWidget.MatchedData == null)
                                    {
                                        break;
                                    }
                                    newParentLeft += tempWidget.MatchedData.Left;
                                }
                            }
                            
                            double newParentTop = dataWidget.Top;
                            if (codeWidget.NewParent != null)
                            {
                                CodeWidget tempWidget = codeWidget;
                                while (tempWidget.Parent != codeWidget.NewParent)
                                {
                                    tempWidget = tempWidget.Parent;
                                    if (tempWidget.MatchedData == null)
                                    {
                                        break;
                                    }
                                    newParentTop += tempWidget.MatchedData.Top;
                                }

                             }

                            // Percentages of the new parent's size. Example: new parent width 400,
                            // summed left 40, widget width 100 gives Left 10, CenterX 22.5 and
                            // Right 65, the gap to the right edge.
                            switch (xType)
                            {
                                case XType.CenterX:
                                    centerx = 100 * (newParentLeft + (dataWidget.Width / 2)) / newParentWidget.Width;
                                    break;
                                case XType.Right:
                                    right = 100 * (newParentWidget.Width - newParentLeft - dataWidget.Width) / newParentWidget.Width;
                                    break;
                                case XType.Left:
                                default:
                                    left = 100 * (newParentLeft) / newParentWidget.Width;
                                    break;
                            }
                            switch (yType)
                            {
                                case YType.CenterY:
                                    centery = 100 * (newParentTop + (dataWidget.Height / 2)) / newParentWidget.Height;
                                    break;
                                case YType.Bottom:
                                    bottom = 100 * (newParentWidget.Height - newParentTop - dataWidget.Height) / newParentWidget.Height;
                                    break;
                                case YType.Top:
                                default:
                                    top = 100 * (newParentTop) / newParentWidget.Height;
                                    break;
                            }
                        }
                        else
                        {
                            // Without a new parent, offsets are percentages of the direct parent's
                            // measured size. If the parent has no matched data, no anchor is set
                            // and nothing is written.
                            if (parentJSWidget.MatchedData != null)
                            {
                                switch (xType)
                                {
                                    case XType.CenterX:
                                        centerx = 100 * (dataWidget.Left + (dataWidget.Width / 2)) / parentJSWidget.MatchedData.Width;
                                        break;
                                    case XType.Right:
                                        right = 100 * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / parentJSWidget.MatchedData.Width;
                                        break;
                                    case XType.Left:
                                    default:
                                        left = 100 * (dataWidget.Left - 0) / parentJSWidget.MatchedData.Width;
                                        break;
                                }
                                switch (yType)
                                {
                                    case YType.CenterY:
                                        centery = 100 * (dataWidget.Top + (dataWidget.Height / 2)) / parentJSWidget.MatchedData.Height;
                                        break;
                                    case YType.Bottom:
                                        bottom = 100 * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / parentJSWidget.MatchedData.Height;
                                        break;
                                    case YType.Top:
                                    default:
                                        top = 100 * (dataWidget.Top - 0) / parentJSWidget.MatchedData.Height;
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No parent at all: raw data-widget coordinates are used unscaled. Right
                        // and Bottom are the far edges here, Left + Width and Top + Height, not
                        // gaps to a parent edge.
                        switch (xType)
                        {
                            case XType.CenterX:
                                centerx = dataWidget.Left + (dataWidget.Width / 2);
                                break;
                            case XType.Right:
                                right = dataWidget.Left + dataWidget.Width;
                                break;
                            case XType.Left:
                            default:
                                left = dataWidget.Left - 0;
                                break;
                        }


                        switch (yType)
                        {
                            case YType.CenterY:
                                centery = dataWidget.Top + (dataWidget.Height / 2);
                                break;
                            case YType.Bottom:
                                bottom = dataWidget.Top + dataWidget.Height;
                                break;
                            case YType.Top:
                            default:
                                top = dataWidget.Top - 0;
                                break;
                        }
                    }
                }
                else
                {
                    // Non-percentage mode with a new parent: offsets are summed the same way and
                    // then scaled to dp by reference size over screen size.
                    if (newParentWidget != null)
                    {
                        double newParentLeft = dataWidget.Left;
                        if (codeWidget.NewParent != null)
                        {
                            CodeWidget tempWidget = codeWidget;
                            while (tempWidget.Parent != codeWidget.NewParent)
                            {
                                tempWidget = tempWidget.Parent;
                                if (tempWidget.MatchedData == null)
                                {
                                    break;
                                }
                                newParentLeft += tempWidget.MatchedData.Left;
                            }
                        }

                        double newParentTop = dataWidget.Top;
                        if (codeWidget.NewParent != null)
                        {
                            CodeWidget tempWidget = codeWidget;
                            while (tempWidget.Parent != codeWidget.NewParent)
                            {
                                tempWidget = tempWidget.Parent;
                                if (tempWidget.MatchedData == null)
                                {
                                    break;
                                }
                                newParentTop += tempWidget.MatchedData.Top;
                            }

                        }

                        // Example: referenceWidth 360, ScreenWidth 720 and a summed left of 40
                        // give Left 20. Right uses the new parent's measured width minus offset
                        // and widget width before scaling.
                        switch (xType)
                        {
                            case XType.CenterX:
                                centerx = AppSettings.Settings.referenceWidth * (newParentLeft + (dataWidget.Width / 2)) / ScreenWidth;
                                break;
                            case XType.Right:
                                right = AppSettings.Settings.referenceWidth * (newParentWidget.Width - newParentLeft - dataWidget.Width) / ScreenWidth;
                                break;
                            case XType.Left:
                            default:
                                left = AppSettings.Settings.referenceWidth * (newParentLeft) / ScreenWidth;
                                break;
                        }
                        switch (yType)
                        {
                            case YType.CenterY:
                                centery = AppSettings.Settings.referenceHeight * (newParentTop + (dataWidget.Height / 2)) / ScreenHeight;
                                break;
                            case YType.Bottom:
                                bottom = AppSettings.Settings.referenceHeight * (newParentWidget.Height - newParentTop - dataWidget.Height) / ScreenHeight;
                                break;
                            case YType.Top:
                            default:
                                top = AppSettings.Settings.referenceHeight * (newParentTop) / ScreenHeight;
                                break;
                        }
                    }
                    else
                    {
                        // Direct parent in dp mode. CenterX is chosen in this order: an
                        // auto-growing parent gives dp; a widget with varying lefts and a measured
                        // parent gives a percentage; a parent with varying lefts also gives a
                        // percentage; anything else gives dp. Each percentage choice records its
                        // unit.
                        switch (xType)
                        {
                            case XType.CenterX:
                                if (isParentAutoGrow)
                                {
                                    centerx = AppSettings.Settings.referenceWidth * (dataWidget.Left + (dataWidget.Width / 2)) / ScreenWidth;
                                }
                                else if (dataWidget.VaryingLefts.Count > 0 && parentJSWidget != null && parentJSWidget.MatchedData != null)
                                {
                                    if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                        codeWidget.ChangedProps.Add("Center X", DefaultUnit.PERCENTAGE);

                                    centerx = 100 * (dataWidget.Left + (dataWidget.Width / 2)) / parentJSWidget.MatchedData.Width;
                                }
                                else
                                {
                                    if (parentJSWidget != null && parentJSWidget.MatchedData != null && parentJSWidget.MatchedData.VaryingLefts.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Center X"))
                                            codeWidget.ChangedProps.Add("Center X", DefaultUnit.PERCENTAGE);

                                        centerx = 100 * (dataWidget.Left + (dataWidget.Width / 2)) / parentJSWidget.MatchedData.Width;
                                    }
                                    else
                                        centerx = AppSettings.Settings.referenceWidth * (dataWidget.Left + (dataWidget.Width / 2)) / ScreenWidth;
                                }
                                break;
                            case XType.Right:
                                // Right needs the parent's measured width as the edge to measure
                                // from. Without it, right stays NaN and is not written.
                                if (parentJSWidget == null || parentJSWidget.MatchedData == null)
                                    break;
                                if (isParentAutoGrow)
                                {
                                    right = AppSettings.Settings.referenceWidth * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / ScreenWidth;
                                }
                                else if (dataWidget.VaryingLefts.Count > 0)
                                {
                                    if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                        codeWidget.ChangedProps.Add("Right", DefaultUnit.PERCENTAGE);

                                    right = 100 * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / parentJSWidget.MatchedData.Width;
                                }
                                else
                                {
                                    if (parentJSWidget.MatchedData.VaryingLefts.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Right"))
                                            codeWidget.ChangedProps.Add("Right", DefaultUnit.PERCENTAGE);

                                        right = 100 * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / parentJSWidget.MatchedData.Width;
                                    }
                                    else
                                        right = AppSettings.Settings.referenceWidth * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / ScreenWidth;
                                }
                                break;
                            // Left is always dp in this branch, whatever varies.
                            case XType.Left:
                            default:
                                left = AppSettings.Settings.referenceWidth * (dataWidget.Left) / ScreenWidth;
                                break;
                        }
                        // Vertical anchors follow the same rules as horizontal ones, keyed on
                        // VaryingHeights instead of VaryingLefts.
                        switch (yType)
                        {
                            case YType.CenterY:
                                if (isParentAutoGrow)
                                {
                                    centery = AppSettings.Settings.referenceHeight * (dataWidget.Top + (dataWidget.Height / 2)) / ScreenHeight;
                                }
                                else if (dataWidget.VaryingHeights.Count > 0 && parentJSWidget != null && parentJSWidget.MatchedData != null)
                                {
                                    if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                        codeWidget.ChangedProps.Add("Center Y", DefaultUnit.PERCENTAGE);

                                    centery = 100 * (dataWidget.Top + (dataWidget.Height / 2)) / parentJSWidget.MatchedData.Height;
                                }
                                else
                                {
                                    if (parentJSWidget != null && parentJSWidget.MatchedData != null && parentJSWidget.MatchedData.VaryingHeights.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Center Y"))
                                            codeWidget.ChangedProps.Add("Center Y", DefaultUnit.PERCENTAGE);

                                        centery = 100 * (dataWidget.Top + (dataWidget.Height / 2)) / parentJSWidget.MatchedData.Height;
                                    }
                                    else
                                        centery = AppSettings.Settings.referenceHeight * (dataWidget.Top + (dataWidget.Height / 2)) / ScreenHeight;
                                }
                                break;
                            case YType.Bottom:
                                if (parentJSWidget == null || parentJSWidget.MatchedData == null)
                                    break;
                                if (isParentAutoGrow)
                                {
                                    bottom = AppSettings.Settings.referenceHeight * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / ScreenHeight;
                                }
                                else if (dataWidget.VaryingHeights.Count > 0)
                                {
                                    if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                        codeWidget.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);

                                    bottom = 100 * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / parentJSWidget.MatchedData.Height;
                                }
                                else
                                {
                                    if (parentJSWidget.MatchedData.VaryingHeights.Count > 0)
                                    {
                                        if (!codeWidget.ChangedProps.ContainsKey("Bottom"))
                                            codeWidget.ChangedProps.Add("Bottom", DefaultUnit.PERCENTAGE);

                                        bottom = 100 * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / parentJSWidget.MatchedData.Height;
                                    }
                                    else
                                        bottom = AppSettings.Settings.referenceHeight * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / ScreenHeight;
                                }
                                break;
                            case YType.Top:
                            default:
                                top = AppSettings.Settings.referenceHeight * (dataWidget.Top) / ScreenHeight;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Flex branch. Along the stacking axis only margins are written, while the other
                // axis uses the chosen anchor.
                if (AppSettings.Settings.convert2Percentages && !isParentAutoGrow)
                {
                    if (parentJSWidget != null && parentJSWidget.MatchedData != null)
                    {
                        // In a vertical container, nonzero top and bottom margins become
                        // percentages of the parent's height, and a zero margin leaves that anchor
                        // unset. A parent that is neither vertical nor horizontal gets no anchors
                        // here.
                        if (parentJSWidget.IsVerticalContainer)
                        {
                            switch (xType)
                            {
                                case XType.CenterX:
                                    centerx = 100 * (dataWidget.Left + (dataWidget.Width / 2)) / parentJSWidget.MatchedData.Width;
                                    break;
                                case XType.Right:
                                    right = 100 * (parentJSWidget.MatchedData.Width - dataWidget.Left - dataWidget.Width) / parentJSWidget.MatchedData.Width;
                                    break;
                                case XType.Left:
                                default:
                                    left = 100 * (dataWidget.Left - 0) / parentJSWidget.MatchedData.Width;
                                    break;
                            }

                            if (dataWidget.Margin.Top != 0)
                                top = 100 * (dataWidget.Margin.Top) / parentJSWidget.MatchedData.Height;
                            if (dataWidget.Margin.Bottom != 0)
                                bottom = 100 * (dataWidget.Margin.Bottom) / parentJSWidget.MatchedData.Height;
                        }
                        else if (parentJSWidget.IsHorizontalContainer)
                        {
                            // Horizontal container: nonzero left and right margins become
                            // percentages of the parent's width, and the vertical anchor comes
                            // from the offset.
                            if (dataWidget.Margin.Left != 0)
                                left =  100 * (dataWidget.Margin.Left) / parentJSWidget.MatchedData.Width;
                            if (dataWidget.Margin.Right != 0)
                                right =  100 * (dataWidget.Margin.Right) / parentJSWidget.MatchedData.Width;

                            switch (yType)
                            {
                                case YType.CenterY:
                                    centery = 100 * (dataWidget.Top + (dataWidget.Height / 2)) / parentJSWidget.MatchedData.Height;
                                    break;
                                case YType.Bottom:
                                    bottom = 100 * (parentJSWidget.MatchedData.Height - dataWidget.Top - dataWidget.Height) / parentJSWidget.MatchedData.Height;
                                    break;
                                case YType.Top:
                                default:
                                    top = 100 * (dataWidget.Top - 0) / parentJSWidget.MatchedData.Height;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // A parent without measured data gives raw, unscaled coordinates, with far
                        // edges for Right and Bottom.
                        switch (xType)
                        {
                            case XType.CenterX:
                                centerx = dataWidget.Left + (dataWidget.Width / 2);
                                break;
                            case XType.Right:
                                right = dataWidget.Left + dataWidget.Width;
                                break;
                            case XType.Left:
                            default:
                                left = dataWidget.Left - 0;
                                break;
                        }


                        switch (yType)
                        {
                            case YType.CenterY:
                                centery = dataWidget.Top + (dataWidget.Height / 2);
                                break;
                            case YType.Bottom:
                                bottom = dataWidget.Top + dataWidget.Height;
                                break;
                            case YType.Top:
                            default:
                                top = dataWidget.Top - 0;
                                break;
                        }
                    }
                }
                
                else {
                    // Dp mode. A null parent falls through to the last block, which scales raw
                    // offsets.
                    if (parentJSWidget != null)
                    {
                        if (parentJSWidget.IsVerticalContainer)
                        {
                            // Vertical container in dp: the horizontal anchor comes from offsets,
                            // with Right as the far edge Left + Width. Nonzero top and bottom
                            // margins set the vertical anchors.
                            switch (xType)
                            {
                                case XType.CenterX:
                                    centerx = AppSettings.Settings.referenceWidth * (dataWidget.Left + (dataWidget.Width / 2)) / ScreenWidth;
                                    break;
                                case XType.Right:
                                    right = AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width) / ScreenWidth;
                                    break;
                                case XType.Left:
                                default:
                                    left = AppSettings.Settings.referenceWidth * (dataWidget.Left - 0) / ScreenWidth;
                                    break;
                            }

                            if (dataWidget.Margin.Top != 0)
                                top = AppSettings.Settings.referenceHeight * (dataWidget.Margin.Top) / ScreenHeight;
                            if (dataWidget.Margin.Bottom != 0)
                                bottom = AppSettings.Settings.referenceHeight * (dataWidget.Margin.Bottom) / ScreenHeight;
                        }
                        else if (parentJSWidget.IsHorizontalContainer)
                        {
                            // Margins alone place the child, unless the parent is a segment or
                            // percent box and the child does not expand horizontally. In that case
                            // the child's share of the parent's width, taken from containerWeight,
                            // decides the opposite margin.
                            bool horizontalContainerBetweenMargins = false;
                            if (parentJSWidget.IsSegment || (parentJSWidget.IsPercentBox.HasValue && parentJSWidget.IsPercentBox.Value))
                            {
                                if (codeWidget.hExpand.HasValue && codeWidget.hExpand.Value)
                                {
                                    horizontalContainerBetweenMargins = true;
                                }
                                else
                                {
                                    horizontalContainerBetweenMargins = false;
                                }
                            }
                            else
                            {
                                horizontalContainerBetweenMargins = true;
                            }

                            if (horizontalContainerBetweenMargins)
                            {
                                if (dataWidget.Margin.Left != 0)
                                    left =  AppSettings.Settings.referenceWidth * (dataWidget.Margin.Left) / ScreenWidth;
                                if (dataWidget.Margin.Right != 0)
                                    right = AppSettings.Settings.referenceWidth * (dataWidget.Margin.Right) / ScreenWidth;
                            }
                            else
                            {
                                if (codeWidget.containerWeight.HasValue)
                                {
                                    if (parentJSWidget.MatchedData != null)
                                    {
                                        // Example: containerWeight 50 in a parent 400 wide gives a
                                        // share of 200. With a Left anchor, margin left 10 and
                                        // width 120, Left is 10 and Right is 200 - 10 - 120 = 70,
                                        // each then scaled to dp. If the widget does not fit in
                                        // its share, the opposite side stays unset and a warning
                                        // is logged.
                                        double calculatedWidth = codeWidget.containerWeight.Value * parentJSWidget.MatchedData.Width / 100;
                                        switch (xType)
                                        {
                                            case XType.CenterX:
                                                // Centres by offset, then sets Right from the rest
                                                // of the share, as the Left case does.
                                                centerx = AppSettings.Settings.referenceWidth * (dataWidget.Left + (dataWidget.Width / 2)) / ScreenWidth;
                                                if (calculatedWidth > dataWidget.Margin.Left + dataWidget.Width)
                                                    right = AppSettings.Settings.referenceWidth * (calculatedWidth - dataWidget.Margin.Left - dataWidget.Width) / ScreenWidth;
                                                else
                                                    Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set right since allocated width is less than the widget width.");
                                                break;
                                            case XType.Right:
                                                // With a Right anchor, Right comes from the right
                                                // margin and Left from the space left over in the
                                                // share.
                                                right = AppSettings.Settings.referenceWidth * (dataWidget.Margin.Right) / ScreenWidth;
                                                if (calculatedWidth > dataWidget.Margin.Right + dataWidget.Width)
                                                    left = AppSettings.Settings.referenceWidth * (calculatedWidth - dataWidget.Margin.Right - dataWidget.Width) / ScreenWidth;
                                                else
                                                    Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set left since allocated width is less than the widget width.");
                                                break;
                                            case XType.Left:
                                            default:
                                                left = AppSettings.Settings.referenceWidth * (dataWidget.Margin.Left - 0) / ScreenWidth;
                                                if (calculatedWidth > dataWidget.Margin.Left + dataWidget.Width)
                                                    right = AppSettings.Settings.referenceWidth * (calculatedWidth - dataWidget.Margin.Left - dataWidget.Width) / ScreenWidth;
                                                else
                                                    Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Unable to set right since allocated width is less than the widget width.");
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
                                    // Without containerWeight no share can be computed, so neither
                                    // horizontal anchor is set and only a warning remains.
                                    Logger.Log(MessageSourceType.Conversion, MessageType.Warning, "Code widget must have some containerWeight when placed in % HBOX or scrollbox.");
                                }
                            }
                            // The vertical anchor uses offsets, with Bottom as the far edge Top +
                            // Height rather than a gap.
                            switch (yType)
                            {
                                case YType.CenterY:
                                    centery = AppSettings.Settings.referenceHeight * (dataWidget.Top + (dataWidget.Height / 2)) / ScreenHeight;
                                    break;
                                case YType.Bottom:
                                    bottom = AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height) / ScreenHeight;
                                    break;
                                case YType.Top:
                                default:
                                    top = AppSettings.Settings.referenceHeight * (dataWidget.Top - 0) / ScreenHeight;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // No parent in dp mode: raw offsets scaled by reference over screen size,
                        // with far edges for Right and Bottom.
                        switch (xType)
                        {
                            case XType.CenterX:
                                centerx = AppSettings.Settings.referenceWidth * (dataWidget.Left + (dataWidget.Width / 2)) / ScreenWidth;
                                break;
                            case XType.Right:
                                right = AppSettings.Settings.referenceWidth * (dataWidget.Left + dataWidget.Width) / ScreenWidth;
                                break;
                            case XType.Left:
                            default:
                                left = AppSettings.Settings.referenceWidth * (dataWidget.Left - 0) / ScreenWidth;
                                break;
                        }


                        switch (yType)
                        {
                            case YType.CenterY:
                                centery = AppSettings.Settings.referenceHeight * (dataWidget.Top + (dataWidget.Height / 2)) / ScreenHeight;
                                break;
                            case YType.Bottom:
                                bottom = AppSettings.Settings.referenceHeight * (dataWidget.Top + dataWidget.Height) / ScreenHeight;
                                break;
                            case YType.Top:
                            default:
                                top = AppSettings.Settings.referenceHeight * (dataWidget.Top - 0) / ScreenHeight;
                                break;
                        }
                    }
                    
                }
                // Only this flex branch clamps negative anchors to 0; free-form results pass
                // through unchanged, negative or not.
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
            // Each anchor is written only when it was computed and the code widget has no value
            // for it yet, so earlier values take precedence. Default double formatting is used.
            if (!double.IsNaN(top))
            {
                if (string.IsNullOrEmpty(codeWidget.Top))
                {
                    codeWidget.Top = top.ToString();
                }
            }


            if (!double.IsNaN(centery))
            {
                if (string.IsNullOrEmpty(codeWidget.CenterY))
                {
                    codeWidget.CenterY = centery.ToString();
                }
            }

            if (!double.IsNaN(bottom))
            {
                if (string.IsNullOrEmpty(codeWidget.Bottom))
                {
                    codeWidget.Bottom = bottom.ToString();
                }
            }

            if (!double.IsNaN(left))
            {
                if (string.IsNullOrEmpty(codeWidget.Left))
                {
                    codeWidget.Left = left.ToString();
                }
            }

            if (!double.IsNaN(centerx))
            {
                if (string.IsNullOrEmpty(codeWidget.CenterX))
                {
                    codeWidget.CenterX = centerx.ToString();
                }
            }
            if (!double.IsNaN(right))
            {
                if (string.IsNullOrEmpty(codeWidget.Right))
                {
                    codeWidget.Right = right.ToString();
                }
            }
        }

        /// <summary>
        /// Reports whether the given parent grows with its content, meaning it has varying measured
        /// heights or Height "preferred". With setChildHeightToPreferred on it also checks further
        /// ancestors. The recursion stops at a null parent, which returns false, or at a parent
        /// that is its own Parent. Example: a fixed parent under a "preferred" grandparent gives
        /// true when the setting is on.
        /// </summary>
        protected bool checkIsParentAutogrow(CodeWidget parentJSWidget)
        {
            isParentAutoGrow = false;
            if (parentJSWidget != null)
            {
                if ((parentJSWidget.MatchedData != null && parentJSWidget.MatchedData.VaryingHeights.Count > 0) ||
                    parentJSWidget.Height == "preferred")
                {
                    isParentAutoGrow = true;
                }
                else if (AppSettings.Settings.setChildHeightToPreferred && parentJSWidget != parentJSWidget.Parent)
                {
                    // Climbs one level. Each call first clears the field, so the value left in it
                    // is the one from the deepest call, which is also the value returned.
                    return checkIsParentAutogrow(parentJSWidget.Parent);
                }
            }

            return isParentAutoGrow;
        }
    }
}

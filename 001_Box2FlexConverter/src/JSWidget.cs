/*
 * Reads one widget's JavaScript constructor call, made of up to three object-literal buckets,
 * pulls out the layout properties that matter for conversion, and then writes a rewritten
 * constructor for the flex layout system. Initialize runs first. It splits CtorDeclaration into
 * the basic, layout and psp buckets and fills fields such as padding, margin, orientation, scroll
 * direction, position and ID, using one regular expression per property. Prepare2Save then
 * rewrites the basic and layout buckets using those fields, the size and position values and units
 * kept by the base class, and the application settings. The finished text ends up in
 * NewCtorDeclaration, with the original CtorDeclaration left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace Box2FlexConverter
{
    /// <summary>
    /// A widget built from JavaScript source text. Its Is* overrides sort it by its old type,
    /// orientation and scroll direction, and the rest of the converter reads these to pick the flex
    /// equivalent.
    /// </summary>
    public class JSWidget : CodeWidget, System.ComponentModel.INotifyPropertyChanged, System.Collections.Specialized.INotifyCollectionChanged
    {
        /// <summary>
        /// Initialize sets this to true when no basic bucket could be found. This class only ever
        /// sets it to true, so a widget stays flagged once it fails to parse.
        /// </summary>
        public bool invalidWidget;

        /// <summary>
        /// Stays -1 until the loader assigns the widget's position among the widgets of its source
        /// file.
        /// </summary>
        private int indexInFile = -1;
        public int IndexInFile
        {
            get { return indexInFile; }
            set
            {
                if (indexInFile != value)
                {
                    indexInFile = value;
                }
            }
        }


        /// <summary>
        /// The constructor call exactly as it was read. Initialize parses it, and Prepare2Save uses
        /// the bucket text cut from it as the search keys for Replace, so it has to stay unchanged
        /// once it is set.
        /// </summary>
        private string ctorDeclaration = string.Empty;
        public string CtorDeclaration
        {
            get { return ctorDeclaration; }
            set
            {
                if (ctorDeclaration != value)
                {
                    ctorDeclaration = value;
                }
            }
        }

        /// <summary>
        /// The output text. Initialize seeds it with a copy of CtorDeclaration, and Prepare2Save
        /// then adds setter lines and swaps the rewritten buckets into it.
        /// </summary>
        private string newCtorDeclaration = string.Empty;
        public string NewCtorDeclaration
        {
            get { return newCtorDeclaration; }
            set
            {
                if (newCtorDeclaration != value)
                {
                    newCtorDeclaration = value;
                }
            }
        }

        /// <summary>
        /// Set from a "paddingInPixel": true|false entry in Initialize. It keeps its default of
        /// false when the entry is missing or appears more than once.
        /// </summary>
        bool isPaddingInPixel = false;

        /// <summary>
        /// Returns true if the 'paddingInPixel' property is set to true in the 
        /// old ctor configuration.
        /// </summary>
        public bool IsPaddingInPixel { get { return isPaddingInPixel; } }

        /// <summary>
        /// Each of these holds the whole matched key-and-value text from the constructor, not a
        /// parsed value, so Prepare2Save can find that exact text and replace it.
        /// </summary>
        string padding = null;
        string margin = null;
        string direction = null;

        /// <summary>
        /// This member should not be used in logic.   
        /// This returns the full snippet of string  
        /// of the padding property found in old ctor configuration. 
        /// This will be null if the old style padding is not available in old ctor configuration. 
        /// </summary>
        public string OldPaddingString
        {
            get
            {
                return padding;
            }
        }

        /// <summary>
        /// This member should not be used in logic.     
        /// Full string of margin as found in old ctor configuration of the 
        /// widget. This will be null if the old style margin is not available. 
        /// </summary>
        public string OldMarginString { get { return margin; } }

        /// <summary>
        /// This member should not be used in logic.     
        /// Full string of direction as found in old ctor configuration of the 
        /// widget. 
        /// This will be null if the direction attribute is not available in old ctor 
        /// configuration.
        /// </summary>
        public string Direction
        {
            get { return direction; }
        }

        /// <summary>
        /// Does nothing. All parsing waits until CtorDeclaration is set and Initialize is called.
        /// </summary>
        public JSWidget()
        {
        }

        /// <summary>
        /// The inner text of the three top-level object literals, without their outer braces. They
        /// are filled either by evaluate3BucketConstructor or by the regex fallback in Initialize.
        /// </summary>
        string basicConfig = string.Empty;
        string layoutConfig = string.Empty;
        string pspConfig = string.Empty;

        /// <summary>
        /// Working copies of the basic and layout buckets. Prepare2Save appends to them and edits
        /// them, then swaps them into NewCtorDeclaration in place of basicConfig and layoutConfig.
        /// </summary>
        string newLayoutConfig = string.Empty;
        string newBasicConfig = string.Empty;

        /// <summary>
        /// Splits the constructor into buckets and records each supported property. An empty
        /// CtorDeclaration skips everything, so no fields are filled and invalidWidget stays false.
        /// Each property is read only when its pattern matches exactly once. A key that appears
        /// zero times, or in more than one bucket, leaves the field at its previous value.
        /// </summary>
        public override void Initialize()
        {
            if (!string.IsNullOrEmpty(ctorDeclaration))
            {
                // Starts the output from the original text, so that setters and Replace calls in
                // Prepare2Save work on the copy while ctorDeclaration keeps the original bucket
                // text they search for.
                NewCtorDeclaration = ctorDeclaration;

                // The brace scanner fills basicConfig, layoutConfig and pspConfig as a side effect
                // and returns true once a basic bucket has been stored. A declaration that already
                // contains kony.ui.Flex returns true without filling anything, so basicConfig
                // stays empty and the widget is flagged invalid below.
                bool is3Bucket = evaluate3BucketConstructor(ctorDeclaration);

                if (!is3Bucket)
                {
                    // The fallback is used only when the brace scan stored no basic bucket. It
                    // expects three brace groups split by commas, with optional spaces, newlines,
                    // carriage returns or question marks between them, and a closing parenthesis
                    // after the third group. Singleline lets . match newlines, and the greedy
                    // groups span as much of the text as they can.
                    string pattern = @"{(.*)}[\r?\n ]*,[\r?\n ]*{(.*)}[\r?\n ]*,[\r?\n ]*{(.*)}\)";

                    Regex detect3BucketsPattern = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    MatchCollection detect3BucketsMatches = detect3BucketsPattern.Matches(ctorDeclaration);

                    // A successful match always has four groups here: the whole match plus three
                    // captures. Any other result, including no match at all, logs a parse error
                    // and leaves the buckets empty.
                    if (detect3BucketsMatches.Count == 1)
                    {
                        if (detect3BucketsMatches[0].Groups.Count == 4)
                        {
                            Group basicPartGroup = detect3BucketsMatches[0].Groups[1];
                            Group layoutPartGroup = detect3BucketsMatches[0].Groups[2];
                            Group pspPartGroup = detect3BucketsMatches[0].Groups[3];
                            basicConfig = basicPartGroup.Value;
                            layoutConfig = layoutPartGroup.Value;
                            pspConfig = pspPartGroup.Value;
                        }
                        else
                        {
                            Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Parsing the Constructor is failed for " + ID);
                        }
                    }
                    else
                    {
                        Logger.Log(MessageSourceType.Conversion, MessageType.Error, "Parsing the Constructor is failed for " + ID);
                    }
                }

                // An empty basic bucket means the constructor could not be used. The widget is
                // marked invalid, and none of the property fields below are read.
                if (string.IsNullOrEmpty(basicConfig))
                {
                    invalidWidget = true;
                }
                else
                {
                    newLayoutConfig = layoutConfig;
                    // Trailing whitespace is removed so that the ", \n" separators Prepare2Save
                    // adds come right after the last entry.
                    newBasicConfig = basicConfig.TrimEnd();
                    #region HandlePadding
                    // The named group is the only capture, so Groups holds the whole match plus
                    // this value, which makes a count of two. Groups[1] refers to the named group.
                    string padPattern = @"\""paddingInPixel\""[ ]*:[ ]*(?<padvalue>true|false)";
                    Regex paddingPattern = new Regex(padPattern,RegexOptions.Multiline|RegexOptions.IgnoreCase);
                    MatchCollection paddingMatches = paddingPattern.Matches(ctorDeclaration);
                    if(paddingMatches.Count == 1)
                    {
                        Match m = paddingMatches[0];
                        if(m.Success)
                        {
                            // Groups[0] is the entire matched pattern (e.g. "paddingInPixel" : false) also .Value 
                            // Group[1] is the value (true or false). 

                            if (m.Groups.Count == 2)
                            {
                                string pValue = m.Groups[1].Value;
                                isPaddingInPixel = (pValue == "true");
                            }
                        }
                    }

                    // Lazy .*? stops at the first closing bracket, so the stored snippet covers
                    // exactly one array, e.g. "padding" : [5,5,5,5]. Without Singleline an array
                    // split across lines does not match.
                    string paddingInPattern = @"\""padding\""[ ]*:[ ]*\[.*?\]";
                    Regex paddingInBoxPattern = new Regex(paddingInPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection paddingInBoxMatchs = paddingInBoxPattern.Matches(ctorDeclaration);
                    if (paddingInBoxMatchs.Count == 1)
                    {
                        Match m = paddingInBoxMatchs[0];
                        if (m.Success)
                        {
                            padding = m.Value;
                        }
                    }
                    #endregion
                    #region handleMargin
                    // Captures the whole margin entry for later replacement and also loads its
                    // four numbers into the Margin object the base class exposes.
                    String marginPattern = @"(\""margin\""[ ]*:[ ]*\[.*?\])";
                    Regex marginInBoxPattern = new Regex(marginPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection marginInBoxMatchs = marginInBoxPattern.Matches(ctorDeclaration);
                    if (marginInBoxMatchs.Count == 1)
                    {
                        Match m = marginInBoxMatchs[0];
                        if (m.Success)
                        {
                            margin = m.Value;
                            if (margin.IndexOf('[') >= 0 && margin.IndexOf(']') >= 0)
                            {
                                // Strips bracket and comma characters from both ends, then
                                // everything up to and including the first '['. For
                                // "margin":[1,2,3,4] the steps give "margin":[1,2,3,4, then
                                // 1,2,3,4.
                                string marginList = margin.Trim("[,]".ToCharArray());
                                marginList = marginList.Remove(0, marginList.IndexOf('[') + 1);
                                if (marginList.IndexOf(']') >= 0)
                                {
                                    marginList = marginList.Remove(marginList.IndexOf(']'));
                                }
                                // Exactly four entries are needed, in the order left, top, right,
                                // bottom, so [1,2,3,4] sets Left=1, Top=2, Right=3, Bottom=4. Each
                                // entry is parsed separately, so a value that fails TryParse
                                // leaves only that side unchanged. Any other count leaves Margin
                                // untouched.
                                string[] marginValues = marginList.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (marginValues.Length == 4)
                                {
                                    double marginValue = Double.NaN;
                                    if (Double.TryParse(marginValues[0], out marginValue))
                                        this.Margin.Left = marginValue;
                                    if (Double.TryParse(marginValues[1], out marginValue))
                                        this.Margin.Top = marginValue;
                                    if (Double.TryParse(marginValues[2], out marginValue))
                                        this.Margin.Right = marginValue;
                                    if (Double.TryParse(marginValues[3], out marginValue))
                                        this.Margin.Bottom = marginValue;
                                }
                            }
                        }
                    }
                    #endregion
                    #region marginpixelpara

                    // Same true/false capture as paddingInPixel. The result goes into the
                    // marginInPixel field inherited from the base class.
                    String marginPixelPattern = @"\""marginInPixel\""[ ]*:[ ]*(?<padvalue>true|false)";
                    Regex marginInPixelPattern = new Regex(marginPixelPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);

                    MatchCollection marginInPixelMatches = marginInPixelPattern.Matches(ctorDeclaration);
                    if (marginInPixelMatches.Count == 1)
                    {
                        Match m = marginInPixelMatches[0];
                        if (m.Success)
                        {
                            // Groups[0] is the entire matched pattern (e.g. "marginInPixel" : false) also .Value 
                            // Group[1] is the value (true or false). 

                            if (m.Groups.Count == 2)
                            {
                                string pValue = m.Groups[1].Value;
                                marginInPixel = (pValue == "true");
                            }
                        }
                    }
                    #endregion
                    #region handleLayoutType
                    // The value has to be a constants.* identifier. Quoted strings or other
                    // expressions do not match and leave oldLayoutType unchanged.
                    string layoutTypePattern = @"\""layoutType\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex layoutTypeRex = new Regex(layoutTypePattern, RegexOptions.Multiline|RegexOptions.IgnoreCase);
                    MatchCollection layoutTypeMatches = layoutTypeRex.Matches(ctorDeclaration);
                    if (layoutTypeMatches.Count == 1)
                    {
                        Match m = layoutTypeMatches[0];
                        if (m.Success)
                        {
                            // Keeps the text after the colon, trimmed. For "layoutType" :
                            // constants.X the result is constants.X.
                            if (m.Value != null && m.Value.Contains(":"))
                                oldLayoutType = m.Value.Substring(m.Value.IndexOf(":") + 1).Trim();
                        }
                    }
                    #endregion HandleLayouttype
                    #region Scrolldirection
                    // The full match goes into direction, which Prepare2Save later uses as the
                    // exact text to replace with the new flex scrollDirection entry.
                    String scrollDirectionPattern = @"\""scrollDirection\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex scrollDirPattern = new Regex(scrollDirectionPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection scrollDirectionMatches = scrollDirPattern.Matches(ctorDeclaration);
                    if (scrollDirectionMatches.Count == 1)
                    {
                        Match m = scrollDirectionMatches[0];
                        if (m.Success)
                        {
                            direction = m.Value;
                            // Drops everything up to and including the first dot. For
                            // "scrollDirection":constants.SCROLLBOX_SCROLL_BOTH this leaves
                            // SCROLLBOX_SCROLL_BOTH, the form the IsSCROLLBOX_* properties compare
                            // against.
                            oldScrollDirection = direction.Remove(0, direction.IndexOf(".") + 1).Trim();
                        }
                    }
                    #endregion Scrolldirection
                    #region OnClick
                    // Only checks that an onClick key appears exactly once. The stored value is
                    // just the quoted key, which Prepare2Save tests for being non-empty before it
                    // renames the key.
                    string onClickPattern = @"\""onClick\""";
                    Regex onClickRex = new Regex(onClickPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection onClickMatch =onClickRex.Matches(ctorDeclaration);
                    if (onClickMatch.Count == 1)
                    {
                        Match m = onClickMatch[0];
                        if (m.Success)
                        {
                            onClick = m.Value;
                        }
                    }
                    #endregion OnClick
                    #region Orientation
                    String orientationPattern = @"\""orientation\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex orientationRex = new Regex(orientationPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection orientationMatch = orientationRex.Matches(ctorDeclaration);
                    if (orientationMatch.Count == 1)
                    {
                        Match m = orientationMatch[0];
                        if (m.Success)
                        {
                            orientation = m.Value;
                            // Reduces the match to one of two constants. Any value other than
                            // constants.BOX_LAYOUT_HORIZONTAL becomes vertical, and IsHBox and
                            // IsVBox compare against exactly these strings.
                            if (!string.IsNullOrEmpty(orientation))
                            {
                                if (orientation.Contains("constants.BOX_LAYOUT_HORIZONTAL"))
                                    orientation = "constants.BOX_LAYOUT_HORIZONTAL";
                                else
                                    orientation = "constants.BOX_LAYOUT_VERTICAL";
                            }
                        }
                    }
                    #endregion Orientation
                    #region WidgetAlignment
                    // Stores the whole key-and-value match, not just the constant name.
                    String widgetAlignmentPattern = @"\""widgetAlignment\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex widgetAlignRex = new Regex(widgetAlignmentPattern,RegexOptions.Multiline|RegexOptions.IgnoreCase);
                    MatchCollection widgetAlignMatch = widgetAlignRex.Matches(ctorDeclaration);
                    if (widgetAlignMatch.Count == 1)
                    {
                        Match m = widgetAlignMatch[0];
                        if (m.Success)
                        {
                            widgetAlignment = m.Value;
                        }
                    }
                    #endregion
                    #region RowTemplate
                    // Captures a bare identifier only. A quoted template name does not match,
                    // because the character class excludes the quote, and rowTemplate then stays
                    // unchanged.
                    String rowTemplatePattern = @"\""rowTemplate\""[ ]*:[ ]*([a-zA-Z0-9_]+)";
                    Regex rowTemplateRex = new Regex(rowTemplatePattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection rowTemplateMatchs = rowTemplateRex.Matches(ctorDeclaration);
                    if (rowTemplateMatchs.Count == 1)
                    {
                        Match m = rowTemplateMatchs[0];
                        if (m.Success)
                        {
                            rowTemplate = m.Groups[1].Value;
                        }
                    }
                    #endregion
                    #region handlecontainerWeight
                    // Only the leading digits are captured, so a value of 50.5 is read as 50.
                    // Negative or quoted values do not match.
                    String containerWeightPattern = @"\""containerWeight\""[ ]*:[ ]*([0-9]+)";
                    Regex containerWeightRex = new Regex(containerWeightPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection containerWeightMatch = containerWeightRex.Matches(ctorDeclaration);
                    if (containerWeightMatch.Count == 1)
                    {
                        Match m = containerWeightMatch[0];
                        if (m.Success)
                        {
                            Double contWeight = Double.NaN;
                            if (Double.TryParse(m.Groups[1].Value, out contWeight))
                            {
                                containerWeight = contWeight;
                            }
                        }
                    }
                    #endregion
                    #region Percent
                    // Same true/false capture as the padding flag, stored in the inherited
                    // IsPercentBox.
                    String percentPattern = @"\""percent\""[ ]*:[ ]*(?<padvalue>true|false)";
                    Regex percentRex = new Regex(percentPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection percentMatch = percentRex.Matches(ctorDeclaration);
                    if (percentMatch.Count == 1)
                    {
                        Match m = percentMatch[0];
                        if (m.Success)
                        {
                            // Groups[0] is the entire matched pattern (e.g. "percent" : false) also .Value 
                            // Group[1] is the value (true or false). 

                            if (m.Groups.Count == 2)
                            {
                                string pValue = m.Groups[1].Value;
                                IsPercentBox = (pValue == "true");
                            }
                        }
                    }
                    #endregion
                    #region Layoutalignment
                    String layoutAlignementPattern = @"\""layoutAlignment\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex layoutAligneRex = new Regex(layoutAlignementPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection layoutAlignementMatch = layoutAligneRex.Matches(ctorDeclaration);
                    if (layoutAlignementMatch.Count == 1)
                    {
                        Match m = layoutAlignementMatch[0];
                        if (m.Success)
                        {
                            autoBoxLayoutDirection = m.Value;
                            // Keeps the text after the first dot. Unlike scroll direction it is
                            // not trimmed, so trailing spaces the pattern allowed stay in the
                            // value.
                            autoBoxLayoutDirection = autoBoxLayoutDirection.Remove(0, autoBoxLayoutDirection.IndexOf(".") + 1);
                        }
                    }
                    #endregion
                    #region Boxposition
                    // Turns a position constant into a numeric string from "0" to "4". A
                    // constants.* value that is not one of the five listed keeps the full matched
                    // text instead.
                    String boxPositionPattern = @"\""position\""[ ]*:[ ]*constants\.[a-zA-Z0-9_]+[ ]*";
                    Regex boxPositonRex = new Regex(boxPositionPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection boxPositionMatch = boxPositonRex.Matches(ctorDeclaration);
                    if (boxPositionMatch.Count == 1)
                    {
                        Match m = boxPositionMatch[0];
                        if (m.Success)
                        {
                            boxPosition = m.Value;
                            if (m.Value.Contains("BOX_POSITION_AS_NORMAL"))
                                boxPosition = "0";
                            else if (m.Value.Contains("BOX_POSITION_AS_HEADER"))
                                boxPosition = "1";
                            else if (m.Value.Contains("BOX_POSITION_AS_FOOTER"))
                                boxPosition = "2";
                            else if (m.Value.Contains("BOX_POSITION_AS_SEGUI_HEADER"))
                                boxPosition = "3";
                            else if (m.Value.Contains("BOX_POSITION_AS_SEGUI_FOOTER"))
                                boxPosition = "4";
                        }
                    }
                    #endregion
                    #region handleascreenlevelwidget
                    // Same true/false capture, stored in the inherited IsScreenLevelWidget.
                    String screenWidgetPattern = @"\""screenLevelWidget\""[ ]*:[ ]*(?<padvalue>true|false)";
                    Regex screenWidgetRex = new Regex(screenWidgetPattern,RegexOptions.Multiline|RegexOptions.IgnoreCase);
                    MatchCollection screenWidgetMatch = screenWidgetRex.Matches(ctorDeclaration);
                    if (screenWidgetMatch.Count == 1)
                    {
                        Match m = screenWidgetMatch[0];
                        if (m.Success)
                        {
                            // Groups[0] is the entire matched pattern (e.g. "screenLevelWidget" : false) also .Value 
                            // Group[1] is the value (true or false). 

                            if (m.Groups.Count == 2)
                            {
                                string pValue = m.Groups[1].Value;
                                IsScreenLevelWidget = (pValue == "true");
                            }
                        }
                    }
                    #endregion
                    #region ID
                    // Looked up in basicConfig only, not the whole constructor. The quoted form
                    // "id": "name" is tried first and has its quotes removed. The bare form "id":
                    // name is the fallback, since its character class cannot match a quote.
                    String idPattern = @"\""id\""[ ]*:[ ]*(\""[a-zA-Z0-9_]+\"")";
                    String NidPattern = "\"id\"[ ]*:[ ]*([a-zA-Z0-9_]+)";
                    Regex idrex = new Regex(idPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    MatchCollection idMatchs = idrex.Matches(basicConfig);
                    if (idMatchs.Count == 1)
                    {
                        Match m = idMatchs[0];
                        if (m.Success)
                        {
                            if (m.Groups.Count == 2)
                            {
                                ID = m.Groups[1].Value.Replace("\"","");
                            }
                        }
                    }
                    else
                    {
                        // Reached when the quoted form matched zero times or more than once. If
                        // the bare form also fails to match exactly once, ID keeps its earlier
                        // value and an error is logged.
                        Regex Nidrex = new Regex(NidPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
                        MatchCollection NidMatchs = Nidrex.Matches(basicConfig);
                        if (NidMatchs.Count == 1)
                        {
                            Match m = NidMatchs[0];
                            if (m.Success)
                            {
                                if (m.Groups.Count == 2)
                                {
                                    ID = m.Groups[1].Value;
                                }
                            }
                        }
                        else
                        {
                            Logger.Log(MessageSourceType.KLorJSLoad, MessageType.Error, "No id found in ctor in module file for widget :  " + ctorDeclaration);
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Walks the text counting braces. Each time the depth returns to zero, one top-level {...}
        /// block has closed, and its inner text goes into the first empty bucket: basic, then
        /// layout, then psp. A fourth or later block overwrites pspConfig. The return value is true
        /// only after basicConfig has been filled from a block. Because buckets are filled only
        /// when empty, values left over from an earlier call are kept. Also, an empty first block
        /// {} leaves basicConfig empty, so the next block is stored as the basic bucket instead.
        /// </summary>
        private bool evaluate3BucketConstructor(string ctorDeclaration)
        {
            // Text that already uses a kony.ui.Flex type counts as handled and is not scanned.
            if (ctorDeclaration.Contains("kony.ui.Flex"))
            {
                return true;
            }
            else
            {
                bool is3Bucket = false;
                try
                {
                    int curlyOpenCount = 0;
                    int firstStartPos = 0;

                    for (int i = 0; i < ctorDeclaration.Length; i++)
                    {
                        char ch = ctorDeclaration[i];
                        if (ch == '{')
                        {
                            // Records where the outermost block opens. Nested braces raise the
                            // depth without moving this position.
                            if (curlyOpenCount == 0)
                            {
                                firstStartPos = i;
                            }
                            curlyOpenCount++;

                        }
                        else if (ch == '}')
                        {
                            curlyOpenCount--;
                            if (curlyOpenCount == 0)
                            {
                                // Substring takes the text strictly between the braces. For
                                // "({a:1},{b:2})" the first block gives a:1 and the second gives
                                // b:2.
                                if (string.IsNullOrEmpty(basicConfig))
                                {
                                    basicConfig = ctorDeclaration.Substring(firstStartPos + 1, i - firstStartPos - 1);
                                    is3Bucket = true;
                                }
                                else if (string.IsNullOrEmpty(layoutConfig))
                                {
                                    layoutConfig = ctorDeclaration.Substring(firstStartPos + 1, i - firstStartPos - 1);
                                }
                                else
                                {
                                    pspConfig = ctorDeclaration.Substring(firstStartPos + 1, i - firstStartPos - 1);
                                }
                            }
                        }
                    }
                }
                catch { is3Bucket = false; }
                // The catch covers any exception thrown during the scan and reports the
                // constructor as not split.
                return is3Bucket;
            }
        }

        /// <summary>
        /// Builds the new constructor text from the state Initialize parsed. It adds size and
        /// position entries, a layout type, a scroll direction, a type rename, padding and margin
        /// resets, the onClick rename and a default unit, then swaps the rewritten buckets into
        /// NewCtorDeclaration. It only appends, so calling it twice adds every entry again.
        /// Initialize must run first so that basicConfig, layoutConfig and direction hold the text
        /// to search for.
        /// </summary>
        public override void Prepare2Save()
        {
            if (newBasicConfig != null)
            {
                // Each size or position value works the same way. Its unit comes from ChangedProps
                // under that property's key, or from the widget's default unit. A dp, px or %
                // suffix is added and the result is quoted, or it is replaced by the unquoted
                // USE_PREFERRED_SIZE. For example, height 50 in DP becomes "50dp".
                if (!string.IsNullOrEmpty(height))
                {
                    string ht = height;
                    DefaultUnit uni = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("Height"))
                    { uni = ChangedProps["Height"]; }
                    if (uni == DefaultUnit.DP)
                    {
                        ht += "dp";
                    }
                    else if (uni == DefaultUnit.PX)
                    {
                        ht += "px";
                    }
                    else if (uni == DefaultUnit.PERCENTAGE)
                    {
                        ht += "%";
                    }
                    else if (uni == DefaultUnit.PREFERRED)
                    {
                        // A preferred height on an old Box or segment also needs autogrowMode, so
                        // that the flex container grows to fit its content.
                        ht = "kony.flex.USE_PREFERRED_SIZE";
                        if (IsBox || IsSegment)
                        {
                            // A double quote in newBasicConfig means it already has at least one
                            // key. The separator is added only then, so an empty bucket does not
                            // start with a comma.
                            if (newBasicConfig.IndexOf('"') >= 0)
                            {
                                newBasicConfig += ", \n";
                            }
                            newBasicConfig += "\"autogrowMode\": kony.flex.AUTOGROW_HEIGHT";
                        }
                    }
                    // Any unit other than the four handled here leaves the value with no suffix,
                    // and it is still quoted.
                    if (uni != DefaultUnit.PREFERRED) ht = "\"" + ht + "\"";
                    // Either writes the size into the basic bucket as "height": value, or adds a
                    // setter after the constructor. With ID hbox1 and 100 percent, the setter line
                    // is hbox1.height = "100%";.
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }
                        newBasicConfig = newBasicConfig + "\"height\": " + ht;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; height = " + ht);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".height = " + ht + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; height = " + ht);
                    }
                }
                // Unlike height and width, the unit suffix and quotes are added only when
                // ChangedProps has a minHeight entry. Otherwise the raw value is written as it is,
                // with no unit and no quotes.
                if (!string.IsNullOrEmpty(minHeight))
                {
                    string miht = minHeight;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("minHeight"))
                    {
                        DefaultUnit uni = this.unit;
                        uni = ChangedProps["minHeight"];
                        if (uni == DefaultUnit.DP)
                        {
                            miht += "dp";
                        }
                        else if (uni == DefaultUnit.PX)
                        {
                            miht += "px";
                        }
                        else if (uni == DefaultUnit.PERCENTAGE)
                        {
                            miht += "%";
                        }
                        else if (uni == DefaultUnit.PREFERRED)
                        {
                            miht = "kony.flex.USE_PREFERRED_SIZE";
                        }
                        if (uni != DefaultUnit.PREFERRED) miht = "\"" + miht + "\"";
                    }
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }
                        newBasicConfig = newBasicConfig + "\"minHeight\": " + miht;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; minHeight = " + minHeight);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".minHeight = " + miht + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; minHeight = " + minHeight);
                    }
                }
                // Same handling as minHeight: a suffix and quotes are added only when ChangedProps
                // has a maxHeight entry.
                if (!string.IsNullOrEmpty(maxHeight))
                {
                    string maht = maxHeight;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("maxHeight"))
                    {
                        DefaultUnit uni = this.unit;
                        uni = ChangedProps["maxHeight"];
                        if (uni == DefaultUnit.DP)
                        {
                            maht += "dp";
                        }
                        else if (uni == DefaultUnit.PX)
                        {
                            maht += "px";
                        }
                        else if (uni == DefaultUnit.PERCENTAGE)
                        {
                            maht += "%";
                        }
                        else if (uni == DefaultUnit.PREFERRED)
                        {
                            maht = "kony.flex.USE_PREFERRED_SIZE";
                        }
                        if (uni != DefaultUnit.PREFERRED) maht = "\"" + maht + "\"";
                    }
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }
                        newBasicConfig = newBasicConfig + "\"maxHeight\": " + maht;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; maxHeight = " + maxHeight);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".maxHeight = " + maht + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; maxHeight = " + maxHeight);
                    }
                }
                // Width works like height: its unit comes from ChangedProps["Width"] or the
                // default unit. It never adds autogrowMode.
                if (!string.IsNullOrEmpty(width))
                {
                    string wdth = width;
                    DefaultUnit colWidthUnit = this.unit;

                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("Width"))
                    { colWidthUnit = ChangedProps["Width"]; }
                    if (colWidthUnit == DefaultUnit.DP)
                    {
                        wdth += "dp";
                    }
                    else if (colWidthUnit == DefaultUnit.PX)
                    {
                        wdth += "px";
                    }
                    else if (colWidthUnit == DefaultUnit.PERCENTAGE)
                    {
                        wdth += "%";
                    }
                    else if (colWidthUnit == DefaultUnit.PREFERRED)
                    {
                        wdth = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colWidthUnit != DefaultUnit.PREFERRED) wdth = "\"" + wdth + "\"";
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }
                        newBasicConfig = newBasicConfig + "\"width\": " + wdth;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; width=" + wdth);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".width = " + wdth + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; width=" + wdth);
                    }
                }
                // minWidth gets a suffix and quotes only when ChangedProps has a minWidth entry.
                // Otherwise the raw value is written.
                if (!string.IsNullOrEmpty(minWidth))
                {
                    string minwdth = minWidth;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("minWidth"))
                    {
                        DefaultUnit uni = this.unit;
                        uni = ChangedProps["minWidth"];
                        if (uni == DefaultUnit.DP)
                        {
                            minwdth += "dp";
                        }
                        else if (uni == DefaultUnit.PX)
                        {
                            minwdth += "px";
                        }
                        else if (uni == DefaultUnit.PERCENTAGE)
                        {
                            minwdth += "%";
                        }
                        else if (uni == DefaultUnit.PREFERRED)
                        {
                            minwdth = "kony.flex.USE_PREFERRED_SIZE";
                        }
                        if (uni != DefaultUnit.PREFERRED) minwdth = "\"" + minwdth + "\"";
                    }
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"minWidth\": " + minwdth;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; minWidth=" + minWidth);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".minWidth = " + minwdth + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; minWidth=" + minWidth);
                    }
                }
                // maxWidth follows the same rule as minWidth.
                if (!string.IsNullOrEmpty(maxWidth))
                {
                    string maxwdth = maxWidth;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("maxWidth"))
                    {
                        DefaultUnit uni = this.unit;
                        uni = ChangedProps["maxWidth"];
                        if (uni == DefaultUnit.DP)
                        {
                            maxwdth += "dp";
                        }

                        else if (uni == DefaultUnit.PX)
                        {
                            maxwdth += "px";
                        }
                        else if (uni == DefaultUnit.PERCENTAGE)
                        {
                            maxwdth += "%";
                        }
                        else if (uni == DefaultUnit.PREFERRED)
                        {
                            maxwdth = "kony.flex.USE_PREFERRED_SIZE";
                        }
                        if (uni != DefaultUnit.PREFERRED) maxwdth = "\"" + maxwdth + "\"";
                    }
                    if (AppSettings.Settings.setSizeInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"maxWidth\": " + maxwdth;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width in constructor " + ID + "; maxWidth=" + maxWidth);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".maxWidth = " + maxwdth + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting height and width as setter " + ID + "; maxWidth=" + maxWidth);
                    }
                }
                // Position values use the same unit resolution as height and width, keyed by their
                // lowercase names. They go into the constructor or become setters according to
                // setPositionInCtor rather than setSizeInCtor.
                if (!string.IsNullOrEmpty(top))
                {
                    string post = top;
                    DefaultUnit colPosUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("top"))
                    {
                        colPosUnit = ChangedProps["top"];
                    }
                    if (colPosUnit == DefaultUnit.DP)
                    {
                        post += "dp";

                    }
                    else if (colPosUnit == DefaultUnit.PX)
                    {
                        post += "px";
                    }
                    else if (colPosUnit == DefaultUnit.PERCENTAGE)
                    {
                        post += "%";
                    }
                    else if (colPosUnit == DefaultUnit.PREFERRED)
                    {
                        post = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colPosUnit != DefaultUnit.PREFERRED) post = "\"" + post + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"top\": " + post;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; top = " + top);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".top = " + post + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; top = " + top);
                    }
                }
                // bottom follows the same unit and placement rules as top.
                if (!string.IsNullOrEmpty(bottom))
                {
                    string posbot = bottom;
                    DefaultUnit colbottUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("bottom"))
                    {
                        colbottUnit = ChangedProps["bottom"];
                    }
                    if (colbottUnit == DefaultUnit.DP)
                    {
                        posbot += "dp";

                    }
                    else if (colbottUnit == DefaultUnit.PX)
                    {
                        posbot += "px";
                    }
                    else if (colbottUnit == DefaultUnit.PERCENTAGE)
                    {
                        posbot += "%";
                    }
                    else if (colbottUnit == DefaultUnit.PREFERRED)
                    {
                        posbot = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colbottUnit != DefaultUnit.PREFERRED) posbot = "\"" + posbot + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"bottom\": " + posbot;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; bottom=" + bottom);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".bottom = " + posbot + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; bottom=" + bottom);
                    }
                }
                // left follows the same unit and placement rules as top.
                if (!string.IsNullOrEmpty(left))
                {
                    string posleft = left;
                    DefaultUnit colleftUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("left"))
                    {
                        colleftUnit = ChangedProps["left"];
                    }
                    if (colleftUnit == DefaultUnit.DP)
                    {
                        posleft += "dp";
                    }
                    else if (colleftUnit == DefaultUnit.PX)
                    {
                        posleft += "px";
                    }
                    else if (colleftUnit == DefaultUnit.PERCENTAGE)
                    {
                        posleft += "%";
                    }
                    else if (colleftUnit == DefaultUnit.PREFERRED)
                    {
                        posleft = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colleftUnit != DefaultUnit.PREFERRED) posleft = "\"" + posleft + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }


                        newBasicConfig = newBasicConfig + "\"left\": " + posleft;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; left=" + left);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".left = " + posleft + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; left=" + left);
                    }
                }
                // right follows the same unit and placement rules as top.
                if (!string.IsNullOrEmpty(right))
                {
                    string posright = right;
                    DefaultUnit colRightUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("right"))
                    {
                        colRightUnit = ChangedProps["right"];
                    }
                    if (colRightUnit == DefaultUnit.DP)
                    {
                        posright += "dp";
                    }
                    else if (colRightUnit == DefaultUnit.PX)
                    {
                        posright += "px";
                    }
                    else if (colRightUnit == DefaultUnit.PERCENTAGE)
                    {
                        posright += "%";
                    }
                    else if (colRightUnit == DefaultUnit.PREFERRED)
                    {
                        posright = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colRightUnit != DefaultUnit.PREFERRED) posright = "\"" + posright + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }


                        newBasicConfig = newBasicConfig + "\"right\": " + posright;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; right = " + right);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".right = " + posright + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; right = " + right);
                    }
                }
                // centerX follows the same unit and placement rules as top, including the
                // preferred-size constant when the unit is PREFERRED.
                if (!string.IsNullOrEmpty(centerX))
                {
                    string posX = centerX;
                    DefaultUnit colCenterXUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("centerX"))
                    {
                        colCenterXUnit = ChangedProps["centerX"];
                    }
                    if (colCenterXUnit == DefaultUnit.DP)
                    {
                        posX += "dp";
                    }
                    else if (colCenterXUnit == DefaultUnit.PX)
                    {
                        posX += "px";
                    }
                    else if (colCenterXUnit == DefaultUnit.PERCENTAGE)
                    {
                        posX += "%";
                    }
                    else if (colCenterXUnit == DefaultUnit.PREFERRED)
                    {
                        posX = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colCenterXUnit != DefaultUnit.PREFERRED) posX = "\"" + posX + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"centerX\": " + posX;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; centerX=" + centerX);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".centerX = " + posX + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; centerX=" + centerX);
                    }
                }
                // centerY is the last position value handled, with the same rules as centerX.
                if (!string.IsNullOrEmpty(centerY))
                {
                    string posY = centerY;
                    DefaultUnit colCenterYUnit = this.unit;
                    if (ChangedProps.Count > 0 && ChangedProps.ContainsKey("centerY"))
                    {
                        colCenterYUnit = ChangedProps["centerY"];
                    }
                    if (colCenterYUnit == DefaultUnit.DP)
                    {
                        posY += "dp";
                    }
                    else if (colCenterYUnit == DefaultUnit.PX)
                    {
                        posY += "px";
                    }
                    else if (colCenterYUnit == DefaultUnit.PERCENTAGE)
                    {
                        posY += "%";
                    }
                    else if (colCenterYUnit == DefaultUnit.PREFERRED)
                    {
                        posY = "kony.flex.USE_PREFERRED_SIZE";
                    }
                    if (colCenterYUnit != DefaultUnit.PREFERRED) posY = "\"" + posY + "\"";
                    if (AppSettings.Settings.setPositionInCtor)
                    {
                        if (newBasicConfig.IndexOf('"') >= 0)
                        {
                            newBasicConfig += ", \n";
                        }

                        newBasicConfig = newBasicConfig + "\"centerY\": " + posY;

                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left in constructor " + ID + "; centerY=" + centerY);
                    }
                    else
                    {
                        string strToAdd = "\n" + ID + ".centerY = " + posY + ";";
                        NewCtorDeclaration += strToAdd;
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Setting top and left as setter " + ID + "; centerY=" + centerY);
                    }
                }
            }


            // The separator is added before the layout type is checked. Only the three flex layout
            // constants add a layoutType entry.
            if (!string.IsNullOrEmpty(newLayoutType))
            {
                if (newBasicConfig.IndexOf('"') >= 0)
                {
                    newBasicConfig += ", \n";
                }
                if (newBasicConfig != null)
                {
                    if (newLayoutType == "kony.flex.FREE_FORM")
                    {
                        newBasicConfig += "\"layoutType\": kony.flex.FREE_FORM";
                    }
                    else if (newLayoutType == "kony.flex.FLOW_HORIZONTAL")
                    {
                        newBasicConfig += "\"layoutType\": kony.flex.FLOW_HORIZONTAL";
                    }
                    else if (newLayoutType == "kony.flex.FLOW_VERTICAL")
                    {
                        newBasicConfig += "\"layoutType\": kony.flex.FLOW_VERTICAL";
                    }
                }
            }
            // Swaps the old scroll direction text, as captured in Initialize, for the new flex
            // entry. Replace changes every occurrence but only inside newBasicConfig, so a
            // scrollDirection that sat in another bucket is left alone. Any other
            // newScrollDirection value leaves the bucket unchanged.
            if (newBasicConfig != null )
            {
                if (newScrollDirection == "kony.flex.SCROLL_HORIZONTAL")
                {
                    newBasicConfig = newBasicConfig.Replace(this.Direction, "\"scrollDirection\": kony.flex.SCROLL_HORIZONTAL");
                }
                else if (newScrollDirection == "kony.flex.SCROLL_VERTICAL")
                {
                    newBasicConfig = newBasicConfig.Replace(this.Direction, "\"scrollDirection\": kony.flex.SCROLL_VERTICAL");
                }
                else if (newScrollDirection == "kony.flex.SCROLL_BOTH")
                {
                    newBasicConfig = newBasicConfig.Replace(this.Direction, "\"scrollDirection\": kony.flex.SCROLL_BOTH");
                }
                else if (newScrollDirection == "kony.flex.SCROLL_NONE")
                {
                    newBasicConfig = newBasicConfig.Replace(this.Direction, "\"scrollDirection\": kony.flex.SCROLL_NONE");
                }
            }

            // Renames the widget's type wherever its text appears in the output. A FlexForm target
            // is written as kony.ui.Form, while the two container targets keep their own names.
            if (!string.IsNullOrEmpty(newtype) && !string.IsNullOrEmpty(NewCtorDeclaration))
            {
                if (newtype == "kony.ui.FlexForm")
                {
                    NewCtorDeclaration = NewCtorDeclaration.Replace(this.Type, "kony.ui.Form");
                }
                else if (newtype == "kony.ui.FlexContainer")
                {
                    NewCtorDeclaration = NewCtorDeclaration.Replace(this.Type, "kony.ui.FlexContainer");
                }
                else if (newtype == "kony.ui.FlexScrollContainer")
                {
                    NewCtorDeclaration = NewCtorDeclaration.Replace(this.Type, "kony.ui.FlexScrollContainer");
                }
            }

            // Padding is reset on every platform except the two Android names. The old padding
            // snippet is searched for only in the layout bucket copy.
            if (AppSettings.Settings.PlatformSettings.Name != "android" && AppSettings.Settings.PlatformSettings.Name != "tabRCAndroid")
            {
                if (AppSettings.Settings.resetPadding)
                { 
                    if(!string.IsNullOrEmpty(this.OldPaddingString))
                    {
                        newLayoutConfig = newLayoutConfig.Replace(this.OldPaddingString, "\"padding\":[0,0,0,0]");
                        Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Padding is reset to  [0,0,0,0] for " + ID);
                    }
                }
            }

            // The margin reset has no platform check. It swaps the exact old margin snippet in the
            // layout bucket for zeros.
            if(AppSettings.Settings.resetMargin)
            {
                if (!string.IsNullOrEmpty(this.OldMarginString))
                {
                    newLayoutConfig = newLayoutConfig.Replace(this.OldMarginString, "\"margin\":[0,0,0,0]");
                    Logger.Log(MessageSourceType.Conversion, MessageType.Information, "Padding is margin to  [0,0,0,0] for " + ID);
                }
            }
            if(AppSettings.Settings.mapBoxClick2FlexTap)
            {
                if(!string.IsNullOrWhiteSpace(onClick))
                {
                    // Renames the key in both the layout and basic buckets, so the handler value
                    // is kept but attached to onTouchEnd.
                    newLayoutConfig = newLayoutConfig.Replace("\"onClick\"", "\"onTouchEnd\"");
                    newBasicConfig = newBasicConfig.Replace("\"onClick\"", "\"onTouchEnd\"");
                }
            }
            if (NewCtorDeclaration != null)
            {
                if (IsFlex)
                {
                    // The default unit is added once, after the constructor, for flex widgets
                    // whose type names a Box, Flex or Form. It is skipped if the text already
                    // calls setDefaultUnit or if there is no object name, and a PREFERRED default
                    // unit adds nothing.
                    if (Type.Contains("Box") || Type.Contains("Flex")  || Type.Contains("Form"))
                    {
                        if (!NewCtorDeclaration.Contains("setDefaultUnit") && !string.IsNullOrEmpty(ObjectName))
                        {
                            if (unit == DefaultUnit.DP)
                                NewCtorDeclaration = NewCtorDeclaration + "\n" + ObjectName + ".setDefaultUnit(kony.flex.DP);";
                            else if (unit == DefaultUnit.PX)
                                NewCtorDeclaration = NewCtorDeclaration + "\n" + ObjectName + ".setDefaultUnit(kony.flex.PX);";
                            else if (unit == DefaultUnit.PERCENTAGE)
                                NewCtorDeclaration = NewCtorDeclaration + "\n" + ObjectName + ".setDefaultUnit(kony.flex.PERCENTAGE);";
                        }
                    }
                }

                // Runs last, so that every edit above is already in newBasicConfig and
                // newLayoutConfig. The original bucket text is the search key and must still
                // appear in NewCtorDeclaration as it was read. Replace swaps every occurrence of
                // it.
                if (!string.IsNullOrWhiteSpace(newBasicConfig))
                {
                    if (!string.IsNullOrWhiteSpace(basicConfig))
                        NewCtorDeclaration = NewCtorDeclaration.Replace(basicConfig, newBasicConfig);
                    if (!string.IsNullOrWhiteSpace(layoutConfig))
                        NewCtorDeclaration = NewCtorDeclaration.Replace(layoutConfig, newLayoutConfig);
                }
                else
                {
                    Logger.Log(MessageSourceType.Save, MessageType.Warning, "Old and new constructor should not be empty string for widget " + this.id);
                }

            }
        }

        /// <summary>
        /// Every Is* check below compares oldType, set outside this class, against old type names,
        /// or compares fields that Initialize parsed.
        /// </summary>
        public override bool IsPopup { get { return oldType == "kony.ui.Popup"; } }

        /// <summary>
        /// Both box checks need orientation in the exact normalized form Initialize writes. A Box
        /// with no orientation entry is neither horizontal nor vertical.
        /// </summary>
        public override bool IsHBox { get { return oldType == "kony.ui.Box" && orientation == "constants.BOX_LAYOUT_HORIZONTAL"; } }

        /// <summary>
        /// A Tab counts as a vertical box whatever its orientation.
        /// </summary>
        public override bool IsVBox { get { return (oldType == "kony.ui.Box" && orientation == "constants.BOX_LAYOUT_VERTICAL") || oldType == "kony.ui.Tab"; } }

        public override bool IsScrollBox { get { return oldType == "kony.ui.ScrollBox"; } }

        public override bool IsTabPane { get { return oldType == "kony.ui.TabPane"; } }

        public override bool IsTab { get { return oldType == "kony.ui.Tab"; } }

        /// <summary>
        /// Form and Form2 both count as forms.
        /// </summary>
        public override bool IsForm { get { return oldType == "kony.ui.Form" || oldType == "kony.ui.Form2"; } }

        /// <summary>
        /// Both old segment types count. IsSegment also decides whether a preferred height in
        /// Prepare2Save adds autogrowMode.
        /// </summary>
        public override bool IsSegment { get { return oldType == "kony.ui.SegmentedUI2" || oldType == "kony.ui.SegmentedUI"; } }

        public override bool IsBoxOrTab { get { return oldType == "kony.ui.Box" || oldType == "kony.ui.Tab"; } }

        public override bool IsBox { get { return oldType == "kony.ui.Box"; } }

        /// <summary>
        /// These four compare the scroll direction that Initialize cut down to the text after the
        /// dot, so they work only when that entry matched exactly once.
        /// </summary>
        public override bool IsSCROLLBOX_SCROLL_HORIZONTAL { get { return oldScrollDirection == "SCROLLBOX_SCROLL_HORIZONTAL"; } }

        public override bool IsSCROLLBOX_SCROLL_VERTICAL { get { return oldScrollDirection == "SCROLLBOX_SCROLL_VERTICAL"; } }

        public override bool IsSCROLLBOX_SCROLL_BOTH { get { return oldScrollDirection == "SCROLLBOX_SCROLL_BOTH"; } }

        public override bool IsSCROLLBOX_SCROLL_NONE { get { return oldScrollDirection == "SCROLLBOX_SCROLL_NONE"; } }
    }
}

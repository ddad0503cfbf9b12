/*
 * Models one source widget as a tree node that holds its raw layout text. From that text it
 * derives what the converter asks about: widget kind, orientation, scroll direction, layout flow
 * and alignment. Subclasses fill the protected fields in Initialize. AddChild links the tree and
 * raises one event per child, and setting MatchedData raises a property change.
 * SetIsConversionRequired must start at a root, since each widget reads the flag already set on
 * its parent. Clone returns a detached copy whose collections, margin and location are its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Framework;

namespace Box2FlexConverter
{
    /// <summary>
    /// Left, right, top and bottom margin of a code widget, as its source declares it.
    /// </summary>
    public class WidgetMargin
    {
        public double Left;
        public double Right;
        public double Top;
        public double Bottom;
    }

    /// <summary>
    /// Where a widget stands in its parent, as its .kl or .sm node records it.
    /// </summary>
    public class WidgetLocation
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// A widget found in the source code (.js constructor, .kl node or .sm JSON node).
    /// The subclasses fill its state while they parse; the converter reads it back through
    /// the properties and records the units it changes in ChangedProps, which Prepare2Save
    /// of each subclass writes back into the source.
    /// </summary>
    public abstract class CodeWidget : INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// Orientation is compared with this text exactly, so any other value, null included, makes
        /// a box or scroll box count as vertical.
        /// </summary>
        private const string HORIZONTAL = "constants.BOX_LAYOUT_HORIZONTAL";
        /// <summary>
        /// Index i stands for alignment code i + 1, so TOP_LEFT is 1, CENTER is 5 and BOTTOM_RIGHT
        /// is 9, in rows of three from top to bottom.
        /// </summary>
        private static readonly string[] alignments = { "TOP_LEFT", "TOP_CENTER", "TOP_RIGHT", "MIDDLE_LEFT", "CENTER", "MIDDLE_RIGHT", "BOTTOM_LEFT", "BOTTOM_CENTER", "BOTTOM_RIGHT" };

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #region State filled by the parsers
        protected string oldType;
        protected string newtype;
        protected string orientation;
        protected string id;
        protected string left;
        protected string right;
        protected string top;
        protected string bottom;
        protected string width;
        protected string height;
        protected string centerX;
        protected string centerY;
        protected string minHeight;
        protected string maxHeight;
        protected string minWidth;
        protected string maxWidth;
        protected DefaultUnit unit = DefaultUnit.DP;
        public bool marginInPixel;
        public double? containerWeight;
        public bool? hExpand;
        public bool? vExpand;
        protected string boxPosition;
        protected string widgetAlignment;
        protected string autoBoxLayoutDirection;
        protected string oldLayoutType;
        protected string newLayoutType;
        protected string oldScrollDirection;
        protected string newScrollDirection;
        protected string onClick;
        protected string rowTemplate;
        protected string rowHeight;
        protected string rowWidth;
        protected string skin;
        protected string focusskin;
        protected WidgetLocation location = new WidgetLocation();

        // Template cloning (FlexAppConverter) and saving (ResultsSaveManager, SMDirParser)
        public string formID;
        public string kuid;
        public string rowTemplateKUID;
        public string sectionTemplateKUID;

        /// <summary>
        /// Starts true, and only SetIsConversionRequired changes it, so a widget that is never
        /// walked stays marked for conversion.
        /// </summary>
        private bool isConversionRequired = true;
        private WidgetData matchedData;
        /// <summary>
        /// Only Clone replaces this list, so Children hands out the live list; adding to it
        /// directly skips the Parent link and the event that AddChild raises.
        /// </summary>
        private List<CodeWidget> children = new List<CodeWidget>();
        #endregion

        #region Identity and tree
        public string ID { get { return id; } set { id = value; } }
        public string Type { get { return oldType; } set { oldType = value; } }
        public string NewType { get { return newtype; } set { newtype = value; } }
        // The variable a JS constructor is assigned to
        public string ObjectName { get; set; }
        public CodeWidget Parent { get; set; }
        // The widget that takes the children of a removed box
        public CodeWidget NewParent { get; set; }
        public List<CodeWidget> Children { get { return children; } }
        /// <summary>
        /// JSFile sets OldIndex to the place among the parent's children in the source;
        /// Utils.SetIndexOfCodeWidget sets NewIndex from the matched data, falling back to
        /// OldIndex.
        /// </summary>
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }

        /// <summary>
        /// Appends the child last and leaves OldIndex alone, so the caller sets it first, as JSFile
        /// does with the child count before the add.
        /// </summary>
        public void AddChild(CodeWidget child)
        {
            children.Add(child);
            child.Parent = this;
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, child));
        }

        public WidgetData MatchedData
        {
            get { return matchedData; }
            set
            {
                matchedData = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("MatchedData"));
            }
        }
        #endregion

        #region Conversion state
        public BoxType TargetBoxType { get; set; }
        public bool IsFlex { get; set; }
        public bool IsFlexChild { get; set; }
        public bool IsRemoved { get; set; }
        public bool? IsPercentBox { get; set; }
        public bool? IsScreenLevelWidget { get; set; }
        public bool Renderer { get; set; }
        /// <summary>
        /// Only the constructor and Clone assign this dictionary, so it is never null; ResetValues
        /// empties it.
        /// </summary>
        public Dictionary<string, DefaultUnit> ChangedProps { get; private set; }
        public WidgetMargin Margin { get; private set; }

        public bool IsConversionRequired { get { return isConversionRequired; } }

        /// <summary>
        /// A widget needs converting unless it, or a widget above it, is flex already.
        /// Sets the flag on this widget and on all the widgets below it.
        /// </summary>
        public void SetIsConversionRequired()
        {
            // The test for "Flex" is case-sensitive, and a null type counts as not flex. Example:
            // under a root kvBox, a kony.ui.FlexContainer child gets false, and so does every
            // widget below it, while the root stays true.
            isConversionRequired = (oldType == null || !oldType.Contains("Flex")) && (Parent == null || Parent.IsConversionRequired);
            // Children are visited only after this widget's flag is set, which is the value each
            // child reads from its Parent.
            foreach (CodeWidget child in children)
                child.SetIsConversionRequired();
        }

        /// <summary>
        /// Forgets the positions, sizes and units found so far, so that the frame manager sets them anew.
        /// </summary>
        public void ResetValues()
        {
            // Only the twelve position and size strings go back to null; the unit, margin,
            // location, row sizes and alignment are kept.
            left = right = top = bottom = null;
            width = height = centerX = centerY = null;
            minWidth = maxWidth = minHeight = maxHeight = null;
            // Emptied together with the values, so no unit recorded for a cleared value is left
            // for Prepare2Save.
            ChangedProps.Clear();
        }

        /// <summary>
        /// A copy of this widget without children, match or parent; the caller adds the children.
        /// </summary>
        public CodeWidget Clone()
        {
            // MemberwiseClone copies each field by reference; strings can be shared, but the
            // mutable members that follow get fresh instances.
            CodeWidget clone = (CodeWidget)MemberwiseClone();
            clone.children = new List<CodeWidget>();
            // The units are copied, so units recorded later on the clone do not show up on the
            // original, and the reverse.
            clone.ChangedProps = new Dictionary<string, DefaultUnit>(ChangedProps);
            clone.Margin = new WidgetMargin() { Left = Margin.Left, Right = Margin.Right, Top = Margin.Top, Bottom = Margin.Bottom };
            clone.location = new WidgetLocation() { X = location.X, Y = location.Y };
            clone.matchedData = null;
            clone.Parent = null;
            clone.NewParent = null;
            // Otherwise the clone would share the original's handler lists, and its changes would
            // reach the original's listeners.
            clone.PropertyChanged = null;
            clone.CollectionChanged = null;
            XmlWidget xmlClone = clone as XmlWidget;
            if (xmlClone != null && xmlClone.XmlNode != null)
            {
                // The clone reads its node fields from its own copy of the node
                xmlClone.XmlNode = xmlClone.XmlNode.CloneNode(true);
                xmlClone.Initialize();
            }
            SMXmlWidget smWidget = this as SMXmlWidget;
            // MemberwiseClone keeps the runtime type, so the cast of the clone cannot fail when
            // this widget is an SMXmlWidget.
            if (smWidget != null)
                smWidget.ClonePositionalAndDimensionalProperties((SMXmlWidget)clone);
            return clone;
        }
        #endregion

        #region Positions and sizes
        public string Left { get { return left; } set { left = value; } }
        public string Right { get { return right; } set { right = value; } }
        public string Top { get { return top; } set { top = value; } }
        public string Bottom { get { return bottom; } set { bottom = value; } }
        public string Width { get { return width; } set { width = value; } }
        public string Height { get { return height; } set { height = value; } }
        public string CenterX { get { return centerX; } set { centerX = value; } }
        public string CenterY { get { return centerY; } set { centerY = value; } }
        public string MinWidth { get { return minWidth; } set { minWidth = value; } }
        public string MaxWidth { get { return maxWidth; } set { maxWidth = value; } }
        public string MinHeight { get { return minHeight; } set { minHeight = value; } }
        public string MaxHeight { get { return maxHeight; } set { maxHeight = value; } }
        public string RowHeight { get { return rowHeight; } set { rowHeight = value; } }
        public string RowWidth { get { return rowWidth; } set { rowWidth = value; } }
        public string RowTemplate { get { return rowTemplate; } }
        public DefaultUnit Unit { get { return unit; } set { unit = value; } }
        public bool MarginInPixel { get { return marginInPixel; } }
        public string BoxPosition { get { return boxPosition; } }
        public string WidgetAlignment { get { return widgetAlignment; } }
        #endregion

        #region Layout
        public string OldLayoutType { get { return oldLayoutType; } }
        public string NewLayoutType { get { return newLayoutType; } set { newLayoutType = value; } }
        public string OldScrollDirection { get { return oldScrollDirection; } }
        public string NewScrollDirection { get { return newScrollDirection; } set { newScrollDirection = value; } }
        public string OnClick { get { return onClick; } }
        public string Skin { get { return skin; } }
        public string FocusSkin { get { return focusskin; } }
        #endregion

        protected CodeWidget()
        {
            // ChangedProps and Margin are created here, so the rest of the class, Clone included,
            // uses them without null checks.
            Renderer = true;
            ChangedProps = new Dictionary<string, DefaultUnit>();
            Margin = new WidgetMargin();
        }

        #region Widget kinds (.kl names here; JSWidget and SMXmlWidget override them)
        public virtual bool IsForm { get; set; }
        public virtual bool IsPopup { get; set; }
        public virtual bool IsBox { get { return oldType == "khBox" || oldType == "kvBox"; } }
        public virtual bool IsHBox { get { return IsBox && orientation == HORIZONTAL; } }
        /// <summary>
        /// Every tab counts as vertical, and so does every box whose orientation is not the
        /// horizontal constant.
        /// </summary>
        public virtual bool IsVBox { get { return (IsBox && orientation != HORIZONTAL) || IsTab; } }
        public virtual bool IsScrollBox { get { return oldType == "kScrollBox"; } }
        public virtual bool IsTabPane { get { return oldType == "kTabPane"; } }
        public virtual bool IsTab { get { return oldType == "kTab"; } }
        public virtual bool IsSegment { get { return oldType == "kSegment2"; } }
        public virtual bool IsBoxOrTab { get { return IsBox || IsTab; } }

        // Scroll directions: .sm codes 1-4, .kl names, or the constants' names
        public virtual bool IsSCROLLBOX_SCROLL_HORIZONTAL { get { return IsScrollDirection("1", "HORIZONTAL"); } }
        public virtual bool IsSCROLLBOX_SCROLL_VERTICAL { get { return IsScrollDirection("2", "VERTICAL"); } }
        public virtual bool IsSCROLLBOX_SCROLL_BOTH { get { return IsScrollDirection("3", "BOTH"); } }
        public virtual bool IsSCROLLBOX_SCROLL_NONE { get { return IsScrollDirection("4", "NONE"); } }

        private bool IsScrollDirection(string code, string name)
        {
            // The code must match exactly, while the name is compared upper-cased at the end, so
            // "2", "vertical" and "constants.SCROLLBOX_SCROLL_VERTICAL" all count as vertical.
            return oldScrollDirection != null && (oldScrollDirection == code || oldScrollDirection.ToUpper().EndsWith(name));
        }

        // Boxes, tabs, scroll boxes and segments: the containers inside a form
        public bool IsChildContainer { get { return IsBoxOrTab || IsScrollBox || IsSegment; } }
        // The widgets that become flex containers
        public bool IsContainer { get { return IsBoxOrTab || IsScrollBox || IsForm || IsPopup; } }

        /// <summary>
        /// The layout test does not depend on the box test, so both this and IsVerticalContainer
        /// are true for an hBox whose layout type is "4".
        /// </summary>
        public bool IsHorizontalContainer
        {
            get { return IsHBox || (IsScrollBox && orientation == HORIZONTAL) || IsLayoutType("3", "FLOW_HORIZONTAL"); }
        }

        public bool IsVerticalContainer
        {
            get { return IsVBox || (IsScrollBox && orientation != HORIZONTAL) || IsLayoutType("4", "FLOW_VERTICAL"); }
        }

        private bool IsLayoutType(string code, string name)
        {
            // Unlike the scroll direction test, this name test is case-sensitive.
            return oldLayoutType != null && (oldLayoutType == code || oldLayoutType.EndsWith(name));
        }
        #endregion

        #region Alignment (constants.WIDGET_ALIGN_* or their codes 1 to 9)
        /// <summary>
        /// Yields 1 to 9 for a named alignment, the number itself for numeric text, and 0 for empty
        /// or unreadable text. The full WIDGET_ALIGN_ prefix keeps CENTER from matching TOP_CENTER.
        /// </summary>
        private int AlignmentCode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(widgetAlignment))
                    return 0;
                string value = widgetAlignment.Trim();
                for (int i = 0; i < alignments.Length; i++)
                {
                    if (value.EndsWith("WIDGET_ALIGN_" + alignments[i]))
                        return i + 1;
                }
                int code;
                // A number outside 1 to 9 is returned as it is, and like 0 it makes every
                // alignment test below false.
                return int.TryParse(value, out code) ? code : 0;
            }
        }

        /// <summary>
        /// Example: "constants.WIDGET_ALIGN_MIDDLE_RIGHT" gives code 6, so IsRightAligned and
        /// IsVerticallyCenterAligned are true and the other four are false.
        /// </summary>
        public bool IsLeftAligned { get { int a = AlignmentCode; return a == 1 || a == 4 || a == 7; } }
        public bool IsHorizontallyCenterAligned { get { int a = AlignmentCode; return a == 2 || a == 5 || a == 8; } }
        public bool IsRightAligned { get { int a = AlignmentCode; return a == 3 || a == 6 || a == 9; } }
        public bool IsTopAligned { get { int a = AlignmentCode; return a >= 1 && a <= 3; } }
        public bool IsVerticallyCenterAligned { get { int a = AlignmentCode; return a >= 4 && a <= 6; } }
        public bool IsBottomAligned { get { int a = AlignmentCode; return a >= 7 && a <= 9; } }
        #endregion

        /// <summary>
        /// Subclasses read their source into the fields here; Clone calls it again on an XmlWidget
        /// copy after giving it a copied node.
        /// </summary>
        public abstract void Initialize();

        public abstract void Prepare2Save();

        // Writes the positions and sizes into the source nodes; only .sm widgets keep them apart
        public virtual void UpdatePositionalData()
        {
        }
    }
}

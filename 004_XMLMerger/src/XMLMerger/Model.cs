using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace XMLMerger
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
public partial class WidgetData
{

    [XmlIgnore, IgnoreDataMember]
    public bool IsMatched = false;
    [XmlIgnore, IgnoreDataMember]
    public bool MayBeTemplate = false;
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Type
    {
        get;
        set;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID
    {
        get { return id; }
        set { id = value; }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double Top
    {
        get { return top; }
        set { top = value; }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double Left
    {
        get { return left; }
        set { left = value; }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double Height
    {
        get { return height; }
        set { height = value; }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double Width
    {
        get { return width; }
        set { width = value; }
    }

    public Thickness Margin
    {
        get { return margin; }
        set { margin = value; }
    }

    public Thickness Padding
    {
        get { return padding; }
        set { padding = value; }
    }

    public List<WidgetData> Headers
    {
        get { return HeadersWidgetData; }
        set { HeadersWidgetData = value; }
    }

    public List<WidgetData> Footers
    {
        get { return FootersWidgetData; }
        set { FootersWidgetData = value; }
    }

    public List<WidgetData> Children
    {
        get { return childrenWidgetData; }
        set { childrenWidgetData = value; }
    }

    public List<Property> Properties
    {
        get { return properties; }
        set { properties = value; }
    }

    public List<double> VaryingTops
    {
        get { return varyingTops; }
        set { varyingTops = value; }
    }

    public List<double> VaryingLefts
    {
        get { return varyingLefts; }
        set { varyingLefts = value; }
    }

    public List<double> VaryingHeights
    {
        get { return varyingHeights; }
        set { varyingHeights = value; }
    }

    public List<double> VaryingWidths
    {
        get { return varyingWidths; }
        set { varyingWidths = value; }
    }

    public bool VisibilityChanged
    {
        get { return visibilityChanged; }
        set { visibilityChanged = value; }
    }

    private double top = Double.NaN;
    private double left = Double.NaN;
    private double height = Double.NaN;
    private double width = Double.NaN;
    private List<WidgetData> childrenWidgetData = new List<WidgetData>();
    private List<WidgetData> HeadersWidgetData = new List<WidgetData>();
    private List<WidgetData> FootersWidgetData = new List<WidgetData>();
    private List<Property> properties = new List<Property>();
    private string id = null;
    private Thickness margin = new Thickness();
    private Thickness padding = new Thickness();
    private List<double> varyingTops = new List<double>();
    private List<double> varyingLefts = new List<double>();
    private List<double> varyingHeights = new List<double>();
    private List<double> varyingWidths = new List<double>();
    private bool visibilityChanged = false;

    public WidgetData Clone()
    {
        WidgetData copied = new WidgetData();

        copied.height = height;
        copied.id = id;
        copied.IsMatched = IsMatched;
        copied.left = left;
        copied.margin = margin;
        copied.MayBeTemplate = MayBeTemplate;
        copied.padding = padding;

        if (properties.Count > 0)
        {
            foreach (var prop in properties)
            {
                copied.properties.Add(prop.Clone());
            }
        }

        copied.top = top;
        copied.varyingHeights.AddRange(varyingHeights);
        copied.varyingLefts.AddRange(varyingLefts);
        copied.varyingTops.AddRange(varyingTops);
        copied.varyingWidths.AddRange(varyingWidths);
        copied.visibilityChanged = visibilityChanged;
        copied.width = width;
        copied.Type = Type;
        copied.Path = Path;
        copied.Parent = Parent;

        foreach (var child in childrenWidgetData)
        {
            var childCopied = child.Clone();
            childCopied.Parent = copied;
            copied.childrenWidgetData.Add(childCopied);
        }
        foreach (var header in HeadersWidgetData)
            copied.HeadersWidgetData.Add(header.Clone());
        foreach (var footer in FootersWidgetData)
            copied.FootersWidgetData.Add(footer.Clone());
        return copied;
    }
    [XmlIgnore, IgnoreDataMember]
    public WidgetData Parent { get; set; }
    [XmlIgnore, IgnoreDataMember]
    public string Path { get; set; }
    public override string ToString()
    {
        if (!String.IsNullOrEmpty(id))
        {
            return id;
        }

        return base.ToString();
    }

    public bool IsSegmentChild()
    {
        if (properties != null && properties.Count > 0)
        {
            foreach (var property in properties)
            {
                if (property.Key == "IsSegmentTemplateChild")
                    return true;
            }
        }
        return false;
    }
    public bool IsTemplate()
    {
        if (properties != null && properties.Count > 0)
        {
            foreach (var property in properties)
            {
                if (property.Key == "IsHeader"
                    || property.Key == "IsFooter"
                    || property.Key == "IsSegmentTemplate"
                    || property.Key == "IsTabTemplate"
                    || property.Key == "IsPopup"
                    || property.Key == "IsCalendarTemplate"
                    )
                    return true;
            }
        }
        return false;
    }
    public bool IsCalendarTemplate()
    {
        if (properties != null && properties.Count > 0)
        {
            foreach (var property in properties)
            {
                if (property.Key == "IsCalendarTemplate")
                    return true;
            }
        }
        return false;
    }
    public void SortList(bool isHoriz)
    {
        List<WidgetData> sortedList = Children;
        List<WidgetData> blankItems = new List<WidgetData>();
        if (Children != null && Children.Count > 0)
        {
            //sort this whole list with either left/right
            if (isHoriz)
            {
                sortedList = Children.OrderBy(x => x.Left).ToList();
                blankItems = Children.FindAll(x => double.IsNaN(x.Left));
            }
            else
            {
                sortedList = Children.OrderBy(x => x.Top).ToList();
                blankItems = Children.FindAll(x => double.IsNaN(x.Top));
            }
            if (blankItems.Count > 0)
            {
                foreach (var blank in blankItems)
                {
                    var index = Children.IndexOf(blank);
                    if (sortedList.IndexOf(blank) != index)
                    {
                        sortedList.Remove(blank);
                        if (index == sortedList.Count)
                        {
                            sortedList.Add(blank);
                        }
                        else
                        {
                            sortedList.Insert(index, blank);
                        }
                    }
                }
            }
            blankItems.Clear();
        }
        Children = sortedList;

    }


    public bool? IsHorizontalContainer()
    {

        if (this.Properties.Count > 0)
        {
            foreach (var prop in properties)
            {

                if (prop.Key == "IsHorizontalContainer")
                {
                    return true;
                }
                if (prop.Key == "IsVerticalContainer")
                {
                    return false;
                }
            }
        }
        if (this.Type.ToLower() == "kony.ui.form"
            || this.Type.ToLower() == "kony.ui.form2"
            || this.Type.ToLower() == "kony.ui.popup")
        {
            return false;
        }
        else if (this.Type.ToLower() == "kony.ui.box"
            || this.Type.ToLower() == "kony.ui.scrollbox"
            || this.Type.ToLower() == "kony.ui.segmentedui2"
            || this.Type.ToLower() == "kony.ui.segmentedui")
        {
            var duplicatesTop = Children.GroupBy(x => x.Top).Where(grouping => grouping.Count() > 1).ToList();
            if (duplicatesTop.Count > 0)
            {
                foreach (var groups in duplicatesTop)
                {
                    if (!Double.IsNaN(groups.Key))
                    {
                        return true;
                    }
                }
            }
            var duplicatesLeft = Children.GroupBy(x => x.Left).Where(grouping => grouping.Count() > 1).ToList();
            if (duplicatesLeft.Count > 0)
            {
                foreach (var groups in duplicatesLeft)
                {
                    if (!Double.IsNaN(groups.Key))
                    {
                        return false;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// sort the children as this contianer is either horizontal or vertical and make the blank one as after smaller one and before the larger one.
    /// fill the heigth and width if it is Zero (heigth will be smallest value in heights, width will be smallest value in widths
    /// </summary>
    public void AdjustVaryingData()
    {
        //sort the children
        if (Children != null && Children.Count > 1)
        {
            var isHoriz = IsHorizontalContainer();
            if (isHoriz != null)
            {
                SortList((bool)isHoriz);
            }
        }
        if (VaryingWidths == null) VaryingWidths = new List<double>();
        if (VaryingHeights == null) VaryingHeights = new List<double>();
        if (VaryingLefts == null) VaryingLefts = new List<double>();
        if (VaryingTops == null) VaryingTops = new List<double>();
        if (VaryingHeights.Count > 0)
        {
            this.VaryingHeights = new List<double>(this.VaryingHeights.Distinct());
            if (!Double.IsNaN(Height) && VaryingHeights.Contains(Height))
            {
                VaryingHeights.RemoveAll(val => val == Height);
            }
            VaryingHeights.RemoveAll(val => val == 0);
            VaryingHeights.Sort();
        }
        if (VaryingLefts.Count > 0)
        {
            this.VaryingLefts = new List<double>(this.VaryingLefts.Distinct());
            if (!Double.IsNaN(Left) && VaryingLefts.Contains(Left))
            {
                VaryingLefts.RemoveAll(val => val == Left);
            }
            VaryingLefts.Sort();
        }
        if (VaryingTops.Count > 0)
        {
            this.VaryingTops = new List<double>(this.VaryingTops.Distinct());
            if (!Double.IsNaN(Top) && VaryingTops.Contains(Top))
            {
                VaryingTops.RemoveAll(val => val == Top);
            }
            VaryingTops.Sort();
        }
        if (VaryingWidths.Count > 0)
        {
            this.VaryingWidths = new List<double>(this.VaryingWidths.Distinct());
            if (!Double.IsNaN(Width) && VaryingWidths.Contains(Width))
            {
                VaryingWidths.RemoveAll(val => val == Width);
            }
            VaryingWidths.RemoveAll(val => val == 0);
            VaryingWidths.Sort();
        }
        if (height == 0 && VaryingHeights.Count > 0)
        {
            height = VaryingHeights[0];

            VaryingHeights.Remove(height);
        }
        if (width == 0 && VaryingWidths.Count > 0)
        {
            width = VaryingWidths[0];

            VaryingWidths.Remove(width);
        }
    }
    /// <summary>
    /// This will re adjust the varying lists to a certain point if the difference is meant to be ignored. IF the value is closer to the value
    /// </summary>
    /// <param name="differenceThresholdValue">the difference value which needs to be ignored</param>
    public void ReadjustVaryingData(double differenceThresholdValue)
    {
        if (VaryingHeights.Count > 0)
        {
            this.VaryingHeights = new List<double>(this.VaryingHeights.Distinct());
            VaryingHeights.RemoveAll(val => Math.Abs(val - Height) <= differenceThresholdValue);
        }
        if (VaryingWidths.Count > 0)
        {
            this.VaryingWidths = new List<double>(this.VaryingWidths.Distinct());
            VaryingWidths.RemoveAll(val => Math.Abs(val - width) <= differenceThresholdValue);
        }
        if (VaryingLefts.Count > 0)
        {
            this.VaryingLefts = new List<double>(this.VaryingLefts.Distinct());
            VaryingLefts.RemoveAll(val => Math.Abs(val - left) <= differenceThresholdValue);
        }
        if (VaryingTops.Count > 0)
        {
            this.VaryingTops = new List<double>(this.VaryingTops.Distinct());
            VaryingTops.RemoveAll(val => Math.Abs(val - Top) <= differenceThresholdValue);
        }
    }

}
}

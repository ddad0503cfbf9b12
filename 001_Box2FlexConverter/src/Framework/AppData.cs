using Box2FlexConverter;
using Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Framework
{
    [Serializable]
    [System.Xml.Serialization.XmlType(TypeName="Property")]
    public class Property
    {
        public string Key;
        public object Value;

        public Property()
        { }

        public Property(string key, object value)
        {
            this.Key = key;
            this.Value = value;
        }

        public Property Clone()
        {
            return new Property(this.Key, this.Value);
        }
    }

    public class AppData
    {
        public string AppName = "";
        public double ScreenHeight = double.NaN;
        public double ScreenWidth = double.NaN;
        public List<WidgetData> AllWidgets = new List<WidgetData>();

        public int newCount = 0;
        public int updatedCount = 0;
        public int originalSourceCount = 0;

        public bool Load(string fileName)
        {
            bool data_loaded = false;
            try
            {
                AppData appData;
                appData = Box2FlexConverter.Utils.Load(fileName, this.GetType()) as AppData;
                if (appData != null)
                {
                    this.AllWidgets = appData.AllWidgets;
                    this.AppName = appData.AppName;
                    this.ScreenHeight = appData.ScreenHeight;
                    this.ScreenWidth = appData.ScreenWidth;

                    foreach (var widget in this.AllWidgets)
                    {
                        widget.AdjustVaryingData();
                        widget.Path = widget.ID;
                        widget.Parent = widget;
                        this.SetParent(widget);
                    }

                    List<WidgetData> clonedList = new List<WidgetData>(AllWidgets);
                    //Adding Header And Footer Form Separately
                    foreach (WidgetData form in clonedList)
                    {
                        if (form.Footers.Count != 0)
                        {
                            foreach (WidgetData footer in form.Footers)
                            {
                                footer.isHeaderFooterTemplate = true;
                                footer.parentForm = form.ID;
                                if (!AllWidgets.Select(d => d.ID).ToList().Contains(footer.ID))
                                    AllWidgets.Add(footer);
                            }
                        }
                        if (form.Headers.Count != 0)
                        {
                            foreach (WidgetData header in form.Headers)
                            {
                                header.isHeaderFooterTemplate = true;
                                header.parentForm = form.ID;
                                if (!AllWidgets.Select(d => d.ID).ToList().Contains(header.ID))
                                    AllWidgets.Add(header);
                            }
                        }
                    }
                    data_loaded = true;
                    if (AppSettings.Settings.Is90FlexApp)
                    {
                        Dictionary<string, List<string>> listRowTemplatedIDs = new Dictionary<string, List<string>>();

                        foreach (var formWidget in AllWidgets)
                        { 
                            FindSegmentTemplates(listRowTemplatedIDs,formWidget,formWidget.ID);
                        }

                        if (listRowTemplatedIDs.Count > 0)
                        {
                            var result = listRowTemplatedIDs.Where(d => d.Value.Count > 1).ToList();
                            List<string> listRowToBeCloned = new List<string>(),listForms = new List<string>();
                            foreach (var entry in result)
                            {
                                listRowToBeCloned.Add(entry.Key);
                                foreach (var formID in entry.Value)
                                {
                                if (!listForms.Contains(formID))
                                    listForms.Add(formID);
                                }
                            } 
                            AppSharedData.TemplatesTobeCloned = listRowToBeCloned;
                            AppSharedData.MandatoryFormsTobeUpdate = listForms;                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Unable to load recorded data " + ex.Message);
            }

            return data_loaded;
        }

        private void FindSegmentTemplates(Dictionary<string,List<string>> listRowTemplatedIDs, WidgetData widget, string formID)
        {
            if (widget.Children != null && widget.Children.Count > 0)
            {
                foreach (var child in widget.Children)
                {
                    if (child.Type == "SegmentUI2" && child.Children != null)
                    {
                        foreach (var rowTemplate in child.Children)
                        {
                            List<string> listKeyMappedWidgets;
                            if (!listRowTemplatedIDs.TryGetValue(rowTemplate.ID,out listKeyMappedWidgets))
                            {
                                listKeyMappedWidgets = new List<string>();
                                listRowTemplatedIDs.Add(rowTemplate.ID, listKeyMappedWidgets);
                            }
                            listKeyMappedWidgets.Add(formID);
                        }
                    }
                    else if (child.Children != null && child.Children.Count > 0)
                    {

                        FindSegmentTemplates(listRowTemplatedIDs,child,formID);
                    }                    
                }
            }
        }


        public bool Save(string fileName)
        {
            bool data_save = false;

            try
            {
                data_save = Box2FlexConverter.Utils.Save(fileName, this);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Unable to load recorded data " + ex.Message);
            }

            return data_save;
        }

        public bool Merge(AppData newAppData)
        {
            bool merged = false;

            try {
                if (newAppData != null)
                {
                    //New added items

                    foreach (var widget in newAppData.AllWidgets)
                    {
                        bool isNew = true;
                        foreach (var item in this.AllWidgets)
                        {
                            if (item.ID == widget.ID)
                            {
                                this.MatchWidgetData(item, widget);
                                isNew = false;
                                break;
                            }

                        }

                        if (isNew)
                        {
                            this.newCount++;
                            this.AllWidgets.Add(widget);
                        }

                    }
                    merged = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Unable to load recorded data " + ex.Message);
            }

            return merged;
        }

        public void MatchWidgetData(WidgetData sourceData, WidgetData newData)
        {
            this.originalSourceCount++;
            {
                bool isModified = false;
                if (newData.VisibilityChanged) sourceData.VisibilityChanged = true;
                if (!double.IsNaN(newData.Width))
                {
                    if (double.IsNaN(sourceData.Width))
                    {
                        sourceData.Width = newData.Width;
                        isModified = true;
                    }
                    else if (newData.Width != sourceData.Width)
                    {
                        if (!sourceData.VaryingWidths.Contains(newData.Width))
                        {
                            sourceData.VaryingWidths.Add(newData.Width);
                            isModified = true;
                        }
                    }
                }

                if (newData.VaryingWidths.Count > 0)
                {
                    sourceData.VaryingWidths.AddRange(newData.VaryingWidths);
                    isModified = true;
                }

                if (!double.IsNaN(newData.Height))
                {
                    if (double.IsNaN(sourceData.Height))
                    {
                        sourceData.Height = newData.Height;
                        isModified = true;
                    }
                    else if (newData.Height != sourceData.Height)
                    {
                        if (!sourceData.VaryingHeights.Contains(newData.Height))
                        {
                            sourceData.VaryingHeights.Add(newData.Height);
                            isModified = true;
                        }
                    }
                }

                if (newData.VaryingHeights.Count > 0)
                {
                    sourceData.VaryingHeights.AddRange(newData.VaryingHeights);
                    isModified = true;
                }

                if (!double.IsNaN(newData.Left))
                {
                    if (double.IsNaN(sourceData.Left))
                    {
                        sourceData.Left = newData.Left;
                        isModified = true;
                    }
                    else if (newData.Left != sourceData.Left)
                    {
                        if (!sourceData.VaryingLefts.Contains(newData.Left))
                        {
                            sourceData.VaryingLefts.Add(newData.Left);
                            isModified = true;
                        }
                    }
                }

                if (newData.VaryingLefts.Count > 0)
                {
                    sourceData.VaryingLefts.AddRange(newData.VaryingLefts);
                    isModified = true;
                }

                if (!double.IsNaN(newData.Top))
                {
                    if (double.IsNaN(sourceData.Top))
                    {
                        sourceData.Top = newData.Top;
                        isModified = true;
                    }
                    else if (newData.Top != sourceData.Top)
                    {
                        if (!sourceData.VaryingTops.Contains(newData.Top))
                        {
                            sourceData.VaryingTops.Add(newData.Top);
                            isModified = true;
                        }
                    }
                }

                if (newData.VaryingTops.Count > 0)
                {
                    sourceData.VaryingTops.AddRange(newData.VaryingTops);
                    isModified = true;
                }

                if (isModified) this.updatedCount++;
            }

            foreach (var item in newData.Children)
            {
                bool isNew = true;
                foreach (var mItem in sourceData.Children)
                {
                    if (mItem.ID == item.ID)
                    {
                        this.MatchWidgetData(mItem, item);
                        isNew = false;
                        break;
                    }

                }

                if (isNew)
                {
                    this.newCount++;
                    sourceData.Children.Add(item);
                }

            }
        }

        private void SetParent(WidgetData widget)
        {
            if (widget.Children.Count > 0)
            {
                foreach (WidgetData wd in widget.Children)
                {
                    wd.AdjustVaryingData();
                    wd.Parent = widget;
                    wd.Path = widget.Path + "->" + wd.ID;
                    this.SetParent(wd);
                }
            }

        }

    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class WidgetData
    {
        private string id = null;

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsMatched = false;

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Boolean MayBeTemplate = false;

        internal bool isHeaderFooterTemplate;
        internal string parentForm;

        private double top = Double.NaN;

        private double left = Double.NaN;

        private double height = Double.NaN;

        private double width = Double.NaN;

        private System.Collections.Generic.List<WidgetData> childrenWidgetData = new System.Collections.Generic.List<WidgetData>();

        private List<WidgetData> HeadersWidgetData = new List<WidgetData>();

        private List<WidgetData> FootersWidgetData = new List<WidgetData>();

        private System.Collections.Generic.List<Property> properties = new System.Collections.Generic.List<Property>();

        private System.Windows.Thickness margin = new System.Windows.Thickness();

        private System.Windows.Thickness padding = new System.Windows.Thickness();

        private System.Collections.Generic.List<double> varyingTops = new System.Collections.Generic.List<double>();

        private System.Collections.Generic.List<double> varyingLefts = new System.Collections.Generic.List<double>();

        private System.Collections.Generic.List<double> varyingHeights = new System.Collections.Generic.List<double>();

        private System.Collections.Generic.List<double> varyingWidths = new System.Collections.Generic.List<double>();

        private bool visibilityChanged = false;

        public WidgetData()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Left
        {
            get
            {
                return this.left;
            }
            set
            {
                this.left = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        public System.Windows.Thickness Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                this.margin = value;
            }
        }

        public System.Windows.Thickness Padding
        {
            get
            {
                return this.padding;
            }
            set
            {
                this.padding = value;
            }
        }

        public List<WidgetData> Headers
        {
            get
            {
                return this.HeadersWidgetData;
            }
            set
            {
                this.HeadersWidgetData = value;
            }
        }

        public List<WidgetData> Footers
        {
            get
            {
                return this.FootersWidgetData;
            }
            set
            {
                this.FootersWidgetData = value;
            }
        }

        public System.Collections.Generic.List<WidgetData> Children
        {
            get
            {
                return this.childrenWidgetData;
            }
            set
            {
                this.childrenWidgetData = value;
            }
        }

        public System.Collections.Generic.List<Property> Properties
        {
            get
            {
                return this.properties;
            }
            set
            {
                this.properties = value;
            }
        }

        public System.Collections.Generic.List<double> VaryingTops
        {
            get
            {
                return this.varyingTops;
            }
            set
            {
                this.varyingTops = value;
            }
        }

        public System.Collections.Generic.List<double> VaryingLefts
        {
            get
            {
                return this.varyingLefts;
            }
            set
            {
                this.varyingLefts = value;
            }
        }

        public System.Collections.Generic.List<double> VaryingHeights
        {
            get
            {
                return this.varyingHeights;
            }
            set
            {
                this.varyingHeights = value;
            }
        }

        public System.Collections.Generic.List<double> VaryingWidths
        {
            get
            {
                return this.varyingWidths;
            }
            set
            {
                this.varyingWidths = value;
            }
        }

        public bool VisibilityChanged
        {
            get
            {
                return this.visibilityChanged;
            }
            set
            {
                this.visibilityChanged = value;
            }
        }

        public WidgetData Clone()
        {
            WidgetData widgetData = new WidgetData();
            widgetData.height = this.height;
            widgetData.id = this.id;
            widgetData.IsMatched = this.IsMatched;
            widgetData.left = this.left;
            widgetData.margin = this.margin;
            widgetData.MayBeTemplate = this.MayBeTemplate;
            widgetData.padding = this.padding;
            if (this.properties.Count > 0)
            {
            foreach (Property property in this.properties)
            {
                    widgetData.properties.Add(property.Clone());
                }
            }

            widgetData.top = this.top;

            widgetData.varyingHeights.AddRange(this.varyingHeights);
            widgetData.varyingLefts.AddRange(this.varyingLefts);
            widgetData.varyingTops.AddRange(this.varyingTops);
            widgetData.varyingWidths.AddRange(this.varyingWidths);

            widgetData.visibilityChanged = this.visibilityChanged;

            widgetData.width = this.width;
            widgetData.Type = this.Type;
            widgetData.Path = this.Path;
            widgetData.Parent = this.Parent;


            foreach (WidgetData wData in this.childrenWidgetData)
            {
                WidgetData cloned = wData.Clone();    
                cloned.Parent = widgetData;
                widgetData.childrenWidgetData.Add(cloned);
            }

            foreach (WidgetData header in this.HeadersWidgetData)
                widgetData.HeadersWidgetData.Add(header.Clone());
            foreach (WidgetData footer in this.FootersWidgetData)
                widgetData.FootersWidgetData.Add(footer.Clone());

            return widgetData;
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public WidgetData Parent { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public string Path { get; set; }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.id))
            {
                return this.id;
            }

            return base.ToString();
        }

        public bool IsSegmentChild()
        {
            if (this.properties != null && this.properties.Count > 0)
            {
                foreach (Property item in this.properties)
                {
                    if (item.Key == "IsSegmentTemplateChild")
                        return true;
                }

            }



            return false;
        }

        public bool IsTemplate()
        {
            if (this.properties != null && this.properties.Count > 0)
            {
                foreach (Property item in this.properties)
                {
                    if (item.Key == "IsHeader" || item.Key == "IsFooter" || item.Key == "IsSegmentTemplate" || item.Key == "IsTabTemplate" || item.Key == "IsPopup" || item.Key == "IsCalendarTemplate")
                        return true;
                }

            }



            return false;
        }

        public bool IsCalendarTemplate()
        {
            if (this.properties != null && this.properties.Count > 0)
            {
                foreach (Property item in this.properties)
                {
                    if (item.Key == "IsCalendarTemplate")
                        return true;
                }

            }

            return false;
        }

        public void SortList(bool isHoriz)
        {

            List<WidgetData> sortedChildren  = this.Children;
            List<WidgetData> nanList = new List<WidgetData>();
            if(this.Children != null && this.Children.Count > 0)
            {
                if (isHoriz)
                {
                    sortedChildren = this.Children.OrderBy(x => x.Left).ToList();
                    nanList = this.Children.FindAll(x => double.IsNaN(x.Left));
                }
                else
                {
                    sortedChildren = this.Children.OrderBy(x => x.Top).ToList();
                    nanList = this.Children.FindAll(x => double.IsNaN(x.Top));
                }
                if (nanList.Count > 0)
                {
                    foreach (var item in nanList)
                    {
                        int index = this.Children.IndexOf(item);
                        if (sortedChildren.IndexOf(item) != index)
                        {
                            sortedChildren.Remove(item);
                            if (index == sortedChildren.Count)
                            {
                                sortedChildren.Add(item);
                            }
                            else
                            {
                                sortedChildren.Insert(index, item);
                            }
                        }
                    }
                }
                nanList.Clear();
            }
            this.Children = sortedChildren;
        }

        public Boolean? IsHorizontalContainer()
        {
            if (this.Properties.Count > 0)
            {
                foreach (Property prop in this.properties)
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
            if (this.Type.ToLower() == "kony.ui.form" || this.Type.ToLower() == "kony.ui.form2" || this.Type.ToLower() == "kony.ui.popup")
            {
                return false;
            }

            if (this.Type.ToLower() == "kony.ui.box" || this.Type.ToLower() == "kony.ui.scrollbox" || this.Type.ToLower() == "kony.ui.segmentedui2" || this.Type.ToLower() == "kony.ui.segmentedui")
            {
                var groups = Children.GroupBy(x => x.Top).Where(grouping => grouping.Count() > 1).ToList();
                if (groups.Count > 0)
                {
                    foreach (var item in groups)
                    {
                        if (!double.IsNaN(item.Key))
                        {
                            return true;
                        }
                    }
                }
                groups = Children.GroupBy(x => x.Left).Where(grouping => grouping.Count() > 1).ToList();
                if (groups.Count > 0)
                {
                    foreach (var item in groups)
                    {
                        if (!double.IsNaN(item.Key))
                        {
                            return false;
                        }
                    }
                }
            }
            return null;
        }

        public void AdjustVaryingData()
        {
            if (this.Children != null && this.Children.Count > 1)
            {
                Boolean? containerType = IsHorizontalContainer();
                if(containerType != null)
                {
                    SortList(containerType.Value);
                }

            }
            if (this.varyingWidths == null)
                this.varyingWidths = new List<double>();
            if (this.varyingHeights == null)
                this.varyingHeights = new List<double>();
            if (this.varyingLefts == null)
                this.varyingLefts = new List<double>();
            if (this.varyingTops == null)
                this.varyingTops = new List<double>();

            if (this.VaryingHeights.Count > 0)
            {
                this.VaryingHeights = new List<double>(this.VaryingHeights.Distinct());
                if (!double.IsNaN(this.Height) && this.VaryingHeights.Contains(this.Height))
                {
                    this.VaryingHeights.RemoveAll(val => val == this.Height);
                }
                this.VaryingHeights.RemoveAll(val => val == 0);
                this.VaryingHeights.Sort();
            }

            if (this.VaryingLefts.Count > 0)
            {
                this.VaryingLefts = new List<double>(this.VaryingLefts.Distinct());
                if (!double.IsNaN(this.Left) && this.VaryingLefts.Contains(this.Left))
                {
                    this.VaryingLefts.RemoveAll(val => val == this.Left);
                }
                this.VaryingLefts.Sort();
            }

            if (this.VaryingTops.Count > 0)
            {
                this.VaryingTops = new List<double>(this.VaryingTops.Distinct());
                if (!double.IsNaN(this.Top) && this.VaryingTops.Contains(this.Top))
                {
                    this.VaryingTops.RemoveAll(val => val == this.Top);
                }
                this.VaryingTops.Sort();
            }

            if (this.VaryingWidths.Count > 0)
            {
                this.VaryingWidths = new List<double>(this.VaryingWidths.Distinct());
                if (!double.IsNaN(this.Width) && this.VaryingWidths.Contains(this.Width))
                {
                    this.VaryingWidths.RemoveAll(val => val == this.Width);
                }
                this.VaryingWidths.RemoveAll(val => val == 0);
                this.VaryingWidths.Sort();
            }

            if(height == 0 && VaryingHeights.Count > 0)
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

        public void ReadjustVaryingData(Double differenceThresholdValue)
        {
            if (this.VaryingHeights.Count > 0)
            {
                this.VaryingHeights = new List<double>(this.VaryingHeights.Distinct());
                this.VaryingHeights.RemoveAll(val => Math.Abs(val - this.Height) <= differenceThresholdValue);
            }

            if (this.VaryingWidths.Count > 0)
            {
                this.VaryingWidths = new List<double>(this.VaryingWidths.Distinct());
                this.VaryingWidths.RemoveAll(val => Math.Abs(val - this.width) <= differenceThresholdValue);
            }

            if (this.VaryingLefts.Count > 0)
            {
                this.VaryingLefts = new List<double>(this.VaryingLefts.Distinct());
                this.VaryingLefts.RemoveAll(val => Math.Abs(val - this.left) <= differenceThresholdValue);
            }

            if (this.VaryingTops.Count > 0)
            {
                this.VaryingTops = new List<double>(this.VaryingTops.Distinct());
                this.VaryingTops.RemoveAll(val => Math.Abs(val - this.Top) <= differenceThresholdValue);
            }
        }

    }
}

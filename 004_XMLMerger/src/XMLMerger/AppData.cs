/*
 * Holds one loaded document of widget trees plus an app name and screen size. Load fills this
 * instance from a file and then walks every tree, normalizing measurements and linking each node
 * to its parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace XMLMerger
{
    public class AppData
    {
        public string AppName = "";
        public double ScreenHeight = double.NaN;
        public double ScreenWidth = double.NaN;
        public List<WidgetData> AllWidgets = new List<WidgetData>();
        

        public bool Load(string fileName)
        {

           
            var success = false;
            try
            {
                // Utils.Load returns null for an unknown extension or a read error, which leads to
                // a false result.
                var data = Utils.Load(fileName, this.GetType()) as AppData;

                if (data != null)
                {
                    AllWidgets = data.AllWidgets;
                    this.AppName = data.AppName;
                    this.ScreenHeight = data.ScreenHeight;
                    this.ScreenWidth = data.ScreenWidth;
                    // Each top-level widget is its own Parent and its Path is just its ID.
                    // AdjustVaryingData runs before SetParent because it may replace Children with
                    // a sorted list.
                    foreach (var frm in AllWidgets)
                    {
                        frm.AdjustVaryingData();
                        frm.Path = frm.ID;
                        frm.Parent = frm;

                        SetParent(frm);
                    }
                    success = true;
                }

            }
            catch (Exception e)
            {
                Debug.WriteLine("Unable to load recorded data " + e.Message);
            }

            return success;
        }

        /// <summary>
        /// Recurses depth-first, building paths such as "F1-&gt;B2-&gt;L3" from the IDs of the
        /// ancestors.
        /// </summary>
        private void SetParent(WidgetData widget)
        {
            if (widget.Children.Count > 0)
            {
                foreach (var child in widget.Children)
                {
                    child.AdjustVaryingData();
                    child.Parent = widget;
                    child.Path = widget.Path + "->" + child.ID;
                    SetParent(child);
                }
            }
        }

       
    }
}

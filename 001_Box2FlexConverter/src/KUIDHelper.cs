/*
 * Holds three pieces of static state for the converter: a table of event names per widget type,
 * built on first use; a generator of hyphen-free GUID identifiers; and a map from each newly
 * issued KUID back to the KUID it replaced. SaveFile records template id swaps through
 * addKUIDToDictionary, and getOldKUID reads them back. All state sits in static fields, so it
 * lasts for the whole process and is shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Box2FlexConverter
{
    class KUIDHelper
    {
        /// <summary>
        /// Keyed by the new KUID, with the old KUID it replaced as the value.
        /// </summary>
        private static Dictionary<string, string> KuidDictionary = new Dictionary<string, string>();
        private static Dictionary<string, string> KuidWidgetIDDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Null until LoadWidgetEventsList runs; getEventList triggers the load on first use.
        /// </summary>
        private static Dictionary<string, string[]> WidgetEventsList;

        /// <summary>
        /// Builds a fresh table and replaces the previous one whole. Dictionary.Add throws on a
        /// repeated key, so each type name may appear only once. Types mapped to null, such as
        /// Label, have no events.
        /// </summary>
        public static void LoadWidgetEventsList()
        {
            Dictionary<string, string[]> events = new Dictionary<string, string[]>();
            // The common entry is an ordinary key and is returned only when a caller asks for the
            // type name common.
            events.Add("common", new string[] { "onTouchStart", "onTouchMove", "onTouchEnd" });
            events.Add("Button", new string[] { "onClick" });
            events.Add("HBox", new string[] { "onClick" });
            events.Add("VBox", new string[] { "onClick" });
            events.Add("FlexContainer", new string[] { "onTouchStart", "onTouchMove", "onTouchEnd", "onClick" });
            events.Add("FlexScrollContainer", new string[] { "onScrollStart" , "onScrollTouchReleased" , "onScrolling" , "onDecelerationStart" , "onScrollEnd" , "widgetToZoom" , "onZoomStart" , "onZooming" , "onZoomEnd" , "preShow" , "postShow" , "onHide" , "onDestroy" });
            events.Add("Image2", new string[] { "onDownloadComplete" });
            events.Add("Calendar", new string[] { "onSelection" });
            events.Add("Camera", new string[] { "onCapture" , "onFailure"  });
            events.Add("TextBox2", new string[] { "onTextChange" , "onDone" , "onBeginEditing" , "onEndEditing" , "onKeyUp" , "onKeyDown" });
            events.Add("TextArea2", new string[] { "onTextChange", "onDone", "onBeginEditing", "onEndEditing", "onKeyUp", "onKeyDown" });
            events.Add("Video", new string[] { "onPrepared", "onError", "onCompletion" });
            events.Add("Slider", new string[] { "onSlide", "onSelection", "onValueChange" });
            events.Add("DataGrid", new string[] { "onRowSelected", "columnOnClick" });
            events.Add("CheckBoxGroup", new string[] { "onSelection" });
            events.Add("ListBox", new string[] { "onSelection" });
            events.Add("RadioButtonGroup", new string[] { "onSelection" });
            events.Add("PickerView", new string[] { "onSelection" });
            events.Add("Label", null);
            events.Add("Line", null);
            events.Add("Switch", new string[] { "onSlide", "onStateChange" });
            events.Add("Phone", null);
            events.Add("Form2", new string[] { "preShow" , "postShow" , "onHide" , "onDestroy" , "init" , "onOrientationChange" , "onDeviceBack" , "onDeviceMenu" , "buttonClosureLeftSideView" , "buttonClosureRightSideView" , "titleClosureLeftSideView" , "titleClosureRightSideView" , "annotationId" , "onActionBarBack" , "onInit" , "onWillActivate" , "onDidDeactivate" , "onAwake" , "localNotificationActionHandler" , "remoteNotificationActionHandler" , "onBreakpointChange" });
            events.Add("Browser", new string[] { "onFailure", "onSuccess", "onReceive", "onPageStarted", "onPageFinished" });
            events.Add("RichText", new string[] { "onClick" });
            events.Add("Date", null);
            WidgetEventsList = events;
        }


        /// <summary>
        /// Returns a new list on each call, so callers may change it freely. Unknown types and
        /// types mapped to null both log a line and return null. A null wType makes TryGetValue
        /// throw ArgumentNullException.
        /// </summary>
        public static List<string> getEventList(string wType)
        {
            if (WidgetEventsList == null)
                LoadWidgetEventsList();
            string[] eventNames;
            WidgetEventsList.TryGetValue(wType,out eventNames);
            if(eventNames == null)
            {
                Console.WriteLine("**** getEventList not found for widget " + wType);
                return null;    
            }
            return eventNames.ToList();
        }

        public static string generateKUID()
        {
            System.Guid guid = System.Guid.NewGuid();
            // The default GUID text is 36 characters long with four hyphens; removing the hyphens
            // leaves 32 hex digits.
            string uniqueKUID = guid.ToString().Replace("-", "");
            Console.WriteLine("**** generateKUID *** " + uniqueKUID);
            return uniqueKUID;
        }        

        /// <summary>
        /// Upserts the mapping. The first mapping for a new KUID is logged and added; a later call
        /// with the same new KUID silently replaces the stored old KUID.
        /// </summary>
        public static void addKUIDToDictionary(string oldKUID, string newKUID)
        {
            if(!KuidDictionary.ContainsKey(newKUID))
            {
                Console.WriteLine("**** addKUIDToDictionary of new id is " + newKUID + ", and old oldKUID is" + oldKUID);
                KuidDictionary.Add(newKUID, oldKUID);
            }
            else
            {
                KuidDictionary[newKUID] = oldKUID;
            }
        }

        /// <summary>
        /// Returns null when the new KUID was never recorded.
        /// </summary>
        public static string getOldKUID(string newKUID)
        {
            if(KuidDictionary.ContainsKey(newKUID))
                return KuidDictionary[newKUID];
            return null;
        }
    }
}

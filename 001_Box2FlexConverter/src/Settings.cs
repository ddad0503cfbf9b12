using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Box2FlexConverter
{
    // There will be one PlatformSettings Object for each build type (platform)
    public class PlatformSettings
    {
        /// <summary>
        /// Name of the first "None" entry built in Initialize.
        /// </summary>
        public static string DefaultName = "defaults";
        public static string DefaultOverrideName = "default_override";
        // Name of the Platform
        public string Name { get; set; }
        // Alt display Name of the platform
        public string DisplayName { get; set; }
        // Renderer name of the platform
        public string RendererName { get; set; }
        public string AltRendererName { get; set; }        
        public string OverrideName { get; set; }
        //Channel for renderer.properties file to be read
        public ChannelType Channel { get; set; }

        /// <summary>
        /// Shared list filled by Initialize. Order matters: AppSettings falls back to
        /// AllPlatformSettings[2] (the "android" entry), so inserting or removing entries ahead of
        /// it changes the default platform. Initialize has no guard, so a second call appends a
        /// duplicate set.
        /// </summary>
        public static ObservableCollection<PlatformSettings> AllPlatformSettings = new ObservableCollection<PlatformSettings>();

        // Initialize all Platforms / Build types
        public static void Initialize()
        {
            // Index 0, with an empty RendererName.
            PlatformSettings newItem = new PlatformSettings()
            {
                DisplayName = "None",
                Name = DefaultName,
                OverrideName = DefaultOverrideName,
                Channel = ChannelType.Mobile ,
                RendererName = ""
            };

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "iPhone",
                Name = "iphonerc",
                OverrideName = "iphonerc_override",
                Channel = ChannelType.Mobile ,
                RendererName = "rc_iphone"               
            };

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "Android",
                Name = "android",
                OverrideName = "android_override",
                Channel = ChannelType.Mobile ,
                RendererName = "rc_android"
            };

            AllPlatformSettings.Add(newItem);
            
            // Only this entry sets AltRendererName; for every other entry it stays null.
            newItem = new PlatformSettings()
            {
                DisplayName = "Windows Phone 8/8.1",
                Name = "winphone8",
                OverrideName = "winphone8_override",
                Channel = ChannelType.Mobile ,
                RendererName = "rc_winphone8",
                AltRendererName = "rc_winphone81s"
            };

            AllPlatformSettings.Add(newItem);
            
            newItem = new PlatformSettings()
            {
                DisplayName = "iPad",
                Name = "ipad",
                OverrideName = "ipad_override",
                Channel = ChannelType.Tablet ,
                RendererName = "rc_ipad",                
            };

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "Android Tablet",
                Name = "tabRCAndroid",
                OverrideName = "tablet_rc_android_override",
                Channel = ChannelType.Tablet ,
                RendererName = "rc_android_tab",                
            };            

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "Windows 8.1 Tablet",
                Name = "windows8",
                OverrideName = "windows8_override",
                Channel = ChannelType.Tablet ,
                RendererName = "rc_windows8",                
            };            

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "Windows Desktop / kiosk",
                Name = "desktop_kiosk",
                OverrideName = "desktop_kiosk_override",
                Channel = ChannelType.Desktop,
                RendererName = "desktop_kiosk_channel"               
            };            

            AllPlatformSettings.Add(newItem);

            //////////////////////   SPA //////////////////////////////

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA iPhone",                
                Name = "spaIphone",
                OverrideName = "spaIphone_override",
                Channel = ChannelType.Mobile ,
                RendererName = "tc_spaiphone"               
            };

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA Android",
                Name = "spaAndroid",
                OverrideName = "spaAndroid_override",
                Channel = ChannelType.Mobile ,
                RendererName = "tc_spaandroid"
            };

            AllPlatformSettings.Add(newItem);
            
            newItem = new PlatformSettings()
            {
                DisplayName = "SPA Windows Phone 8",
                Name = "spaWinphone8",
                OverrideName = "spaWinphone8_override",
                Channel = ChannelType.Mobile ,
                RendererName = "tc_spawinphone8"
            };

            AllPlatformSettings.Add(newItem);
            
            newItem = new PlatformSettings()
            {
                DisplayName = "SPA iPad",
                Name = "spaipad",
                OverrideName = "spaipad_override",
                Channel = ChannelType.Tablet ,
                RendererName = "tabspa_ipad",                
            };

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA Android Tablet",
                Name = "tabspaAndroid",
                OverrideName = "spatablet_android_override",
                Channel = ChannelType.Tablet ,
                RendererName = "tabspaspa_android",                
            };            
            
            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA Windows",
                Name = "spaWindows",
                OverrideName = "spaWindows_override",
                Channel = ChannelType.Mobile ,
                RendererName = "tc_spawindows",                
            };            

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA Windows Tablet",
                Name = "tabspaWindows",
                OverrideName = "spatablet_windows_override",
                Channel = ChannelType.Tablet ,
                RendererName = "tabspa_windows",                
            }; 

            AllPlatformSettings.Add(newItem);

            // This entry and the next set no Channel, so it stays at the enum's default value.
            newItem = new PlatformSettings()
            {
                DisplayName = "SPA BBNth",
                Name = "spaBBNth",
                OverrideName = "spaBBNth_override",                
                RendererName = "tc_spabb_nth",                
            };            

            AllPlatformSettings.Add(newItem);

            newItem = new PlatformSettings()
            {
                DisplayName = "SPA BB",
                Name = "spaBB",
                OverrideName = "spaBB_override",                
                RendererName = "tc_spabb",                
            };            

            AllPlatformSettings.Add(newItem);
        }
    }

    public class ApplicationSettings
    {
        /// <summary>
        /// Process-wide static; SetDefaults puts it back to External.
        /// </summary>
        public static LogviewerType LogviewerType = Box2FlexConverter.LogviewerType.External;
        public static void SetDefaults()
        {
            ApplicationSettings.LogviewerType = Box2FlexConverter.LogviewerType.External;
        }
    }

    public class AppSettings
    {
        /// <summary>
        /// Stays null until Initialize runs. SettingsPage reads it directly, so Initialize must run
        /// before that window loads.
        /// </summary>
        public static AppSettings Settings = null;
        public static void Initialize()
        {
            // A second call leaves the existing instance and any changes the user made untouched.
            if (Settings == null)
            {
                Settings = new AppSettings();
                // Defaults to the "android" entry by position in AllPlatformSettings.
                Settings.PlatformSettings = Box2FlexConverter.PlatformSettings.AllPlatformSettings[2];
                // Set defaults
                Settings.SetDefaults();
                // CommandLineArgs must be assigned before the first Initialize call. Args set
                // later are never applied because Settings already exists.
                if (CommandLineArgs != null && CommandLineArgs.Count() > 0)
                {
                    Settings.LoadCommandLineArgs(CommandLineArgs);
                }
            }
        }
        #region Properties
        // parameters passed with command line
        public static string[] CommandLineArgs { get; set; }
        #endregion Properties
        // Platform settings for the current widget data file being used
        public PlatformSettings PlatformSettings = null;
        // Channel type in the platform
        public ChannelType ChannelType = ChannelType.None;
        // Parse file type, NA unless RK project selected
        public ParseFileType ParseFileType = ParseFileType.KL;
        // Project types selected
        public int ProjectType = Box2FlexConverter.ProjectType.HCG;
        // Evaluate whether application should be converted to flexicontent
        public bool Is90FlexApp = false;
        // Goes hand-in -hand with boxConversionType
        public BoxType BoxConvertionType = BoxType.EachBoxAsFreeFormFlex;
        // What is the conversion type of the application
        public FormType FormConvertionType = FormType.FLex_FreeForm;

        // Should we adhere to overall vertical / horizontal percentages in the
        // widgets of the box/grid strictly
        // default to true
        public bool adherePercentageStrictly = true;
        // Should margins be included in widget weight / containerweight calculation
        // default to true
        public bool marginsIncludedInWidgetContainerWeight = true;
        // Should we replace container (box) margin/padding attributes with 
        // sibling left/right/top/bottom properties
        public bool applyMarginPaddingInBCGMode = false;
        // Should we search references in KL files
        // We don't need to do this now, should be already done using NewBoxify tool
        // default to false
        public bool searchReferencesInKLFiles = false;
        // Should we respect box layout when auto converting to FREEFORM / VERTICAL / HORIZONTAL types
        // default to false
        public bool respectBoxLayout = false;
        // Remove unnnecessary boxes , replace inner box widget / remove the box altogether
        // default to false
        public bool removeUnnecessaryBoxes = false;
        // Convert all pixel values to percentages
        // default to false
        public bool convert2Percentages = false;
        // Set child height to preferred
        // default to false
        public bool setChildHeightToPreferred = false;
        // Should we reset margin on the root flex
        // default to trye
        public bool resetMargin = true;
        // Should we reset padding on the root flex
        // default to trye
        public bool resetPadding = true;
        // Padding needs to be explicitly set if its a percent value, otherwise it reverts back to 0 (flex behaviour)
        // default to false;
        public bool setSizeIfPaddingIsPercent = false;
        // application reference width and  height
        public double referenceWidth = 480;
        public double referenceHeight = 800;
        // referencedims changed by user
        public bool referenceDimsChanged = false;
        // Should widget be set position in constructor or not
        // default to true;
        public bool setPositionInCtor = true;
        // Should widget be set size in constructor or not
        // default to true;
        public bool setSizeInCtor = true;
        // Should widget size be set externally
        // default to true;
        public bool setSize = true;
        // Should generate each SegUITemplate of the SegUI as Flex
        // This allows modification to each inner template without modifying the entire SegUI
        public bool segUITemplateAsFlex = true;
        // Should generate each Tab as Flex inside each FrmTabs for modular modifications
        public bool tabTemplateAsFlex = false;
        // Should generate Flex for each header template
        public bool headerTemplateAsFlex = false;
        // Should generate Flex for each footer template
        public bool footerTemplateAsFlex = false;
        // should generate each popup as flex within FrmPopup.js instead of replacing it directly.
        // this is useful for debuggin when FrmPopup does not work on device
        public bool popupTemplateAsFlex = false;
        // Should we map box onclick event info a flex onTap
        // This exists for some apps (usually JS ones) where box onclick is not actually a button click event
        // but just text clicked, mostly this is true for boxes containing just text. May consider making this mandatory
        // default to false;
        public bool mapBoxClick2FlexTap = false;
        // New classes (those without a boxified source folder, like JS apps) are placed in this folder
        public string jsTargetFolder = string.Empty;
        // This applies only to loose files input folder
        public string looseFilesInputFolder = string.Empty;
        public bool looseFilesInputFolderIncludeSubDirs = true;
        // Are logs open
        public bool isLogsOpen = false;
        public string sourceEclipseProjectPath = string.Empty;
        public string newEclipseProjectName = string.Empty;
        // If the input is  Eclipse project type
        public bool isInputEclipseProject = true;
        // Should convert even the application failed conversion or no custom controls found
        public bool convertApplicationEvenWhenFailed = false;
        // Width/Height value difference threshold (within which autowidth/autoheight will be converted)
        // default to 4 i.e., +- 2
        public double differenceThresholdValue = 4;
        public string WidgetDataFilePath = string.Empty;
        // Convert Box to AutoGrow flex behaviour
        public bool boxAsAutoGrowFlex = true;
        // Convert SegUI to AutoGrow SegUI Typebehaviour
        public bool segUIAsAutoGrowSegUI = true;

        /// <summary>
        /// Differs from the field initializers: Box/Form types become Auto, and
        /// convertApplicationEvenWhenFailed, respectBoxLayout, tab/header/footer templates,
        /// mapBoxClick2FlexTap and isLogsOpen become true. It does not touch PlatformSettings,
        /// ProjectType, Is90FlexApp, setChildHeightToPreferred, referenceDimsChanged or
        /// WidgetDataFilePath.
        /// </summary>
        public void SetDefaults()
        {
            this.searchReferencesInKLFiles = false;
            this.boxAsAutoGrowFlex = true;
            this.segUIAsAutoGrowSegUI = true;
            this.adherePercentageStrictly = true;
            this.marginsIncludedInWidgetContainerWeight = true;
            this.applyMarginPaddingInBCGMode = false;
            this.differenceThresholdValue = 4;
            this.ChannelType = ChannelType.None;
            this.ParseFileType = Box2FlexConverter.ParseFileType.KL;
            this.BoxConvertionType = BoxType.Auto;
            this.FormConvertionType = FormType.Auto;
            this.convertApplicationEvenWhenFailed = true;
            this.removeUnnecessaryBoxes = false;
            this.respectBoxLayout = true;
            this.convert2Percentages = false;

            this.resetMargin = true;
            this.resetPadding = true;
            this.setSizeIfPaddingIsPercent = false;
            this.referenceWidth = 480;
            this.referenceHeight = 800;

            this.setPositionInCtor = true;
            this.setSizeInCtor = true;
            this.setSize = true;
            this.segUITemplateAsFlex = true;
            this.tabTemplateAsFlex = true;
            this.headerTemplateAsFlex = true;
            this.footerTemplateAsFlex = true;
            this.popupTemplateAsFlex = false;
            this.mapBoxClick2FlexTap = true;
            this.jsTargetFolder = string.Empty;
            this.looseFilesInputFolder = string.Empty;
            this.looseFilesInputFolderIncludeSubDirs = true;
            this.isLogsOpen = true;
            this.sourceEclipseProjectPath = string.Empty;
            this.newEclipseProjectName = string.Empty;
            this.isInputEclipseProject = true;
        }

        /// <summary>
        /// Reads positional args 4 to 9; indexes 0 to 3 are not read here. Each setting is reset
        /// before its length check, so a missing trailing arg means its default. For example,
        /// {a,b,c,d,"ipad","Form"} gives platform ipad and FormType.Form, leaves BoxType Auto, and
        /// sets both flags and Is90FlexApp to false. Writes go through the static Settings, which
        /// is this same instance when called from Initialize.
        /// </summary>
        private void LoadCommandLineArgs(string[] args)
        {
            // The fallback platform if arg 4 is missing or names no entry.
            Settings.PlatformSettings = Box2FlexConverter.PlatformSettings.AllPlatformSettings[2];
            // platform type
            if (args.Length >= 5)
            {
                var targetPlatForm = args[4];
                // The match is on Name, not DisplayName, and is case-sensitive ordinal. "Android"
                // does not match "android".
                PlatformSettings setting = Box2FlexConverter.PlatformSettings.AllPlatformSettings.Where(d => d.Name.Equals(targetPlatForm)).FirstOrDefault();
                if (setting != null)
                    Settings.PlatformSettings = setting;
            }

            // free form flex or vertical flex or horizontal flex
            Settings.FormConvertionType = FormType.Auto;
            // "FlexForm" and "FreeFlow" both give FLex_FreeForm. Any other string, including
            // "Auto", gives FLex_VerticalForm. Only an absent arg 5 leaves Auto.
            if (args.Length >= 6)
            {
                var conversionType = args[5];
                switch (conversionType)
                {
                    case "FlexForm":
                        Settings.FormConvertionType = FormType.FLex_FreeForm;
                        break;
                    case "FreeFlow":
                        Settings.FormConvertionType = FormType.FLex_FreeForm;
                        break;
                    case "Form":
                        Settings.FormConvertionType = FormType.Form;
                        break;
                    default:
                        Settings.FormConvertionType = FormType.FLex_VerticalForm;
                        break;
                }
            }

            // free form flex or vertical flex or horizontal flex
            Settings.BoxConvertionType = BoxType.Auto;
            // "FlexFreeFlow" and "Box-FreeFlex" give EachBoxAsFreeFormFlex. Any other present
            // value gives EachBoxAsHVFlex.
            if (args.Length >= 7)
            {
                var conversionType = args[6];
                switch (conversionType)
                {
                    case "FlexFreeFlow":
                        Settings.BoxConvertionType = BoxType.EachBoxAsFreeFormFlex;
                        break;
                    case "Box-FreeFlex":
                        Settings.BoxConvertionType = BoxType.EachBoxAsFreeFormFlex;
                        break;
                    default:
                        Settings.BoxConvertionType =  BoxType.EachBoxAsHVFlex;
                        break;
                }
            }

            // convert to percentages
            Settings.convert2Percentages = false;
            if (args.Length >= 8)
            {
                var val = args[7];
                // Only the exact lowercase "true" enables this. "True" or "1" leave it false. Args
                // 8 and 9 follow the same rule.
                if (val.Equals("true"))
                {
                    // convert to percentages
                    Settings.convert2Percentages = true;
                }
            }

            // set height to preferred
            Settings.setChildHeightToPreferred = false;
            if (args.Length >= 9)
            {
                var val = args[8];
                if (val.Equals("true"))
                {
                    // set height to preferred
                    Settings.setChildHeightToPreferred = true;
                }
            }

			// Flex / HYbrid-dualmode app
			Settings.Is90FlexApp = false;
			if (args.Length >= 10)
			{
				var val = args[9];
				if (val.Equals("true"))
				{
					Settings.Is90FlexApp = true;
				}
			}
        }
    }
}

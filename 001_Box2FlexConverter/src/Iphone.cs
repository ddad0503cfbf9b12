/*
 * Holds iPhone form options as plain auto-property classes with no behaviour. Iphone is the root,
 * and its inTransitionConfig, outTransitionConfig and psp point to Intransitionconfig2,
 * Outtransitionconfig1 and Psp1. Psp1 in turn holds a Titlebarconfig, which gives three levels of
 * nesting. Members that are never set keep the C# defaults: null for strings and objects, false
 * for bools and 0 for ints.
 */
namespace Box2FlexConverter
{

    public class Iphone
    {
        public string _class { get; set; }
        public int displayOrientation { get; set; }
        public bool footerOverlap { get; set; }
        public bool headerOverlap { get; set; }
        public Intransitionconfig2 inTransitionConfig { get; set; }
        public bool isModal { get; set; }
        public bool needAppMenu { get; set; }
        public Outtransitionconfig1 outTransitionConfig { get; set; }
        public Psp1 psp { get; set; }
        public bool render { get; set; }
        public bool titleBar { get; set; }
    }

    /// <summary>
    /// This has the same two string members as Outtransitionconfig1, but the two are distinct
    /// types, so a value of one cannot be assigned to the other without copying each member.
    /// </summary>
    public class Intransitionconfig2
    {
        public string transitionDirection { get; set; }
        public string transitionEffect { get; set; }
    }

    public class Outtransitionconfig1
    {
        public string transitionDirection { get; set; }
        public string transitionEffect { get; set; }
    }

    public class Psp1
    {
        public bool bounces { get; set; }
        public bool configureExtendBottom { get; set; }
        public bool configureExtendTop { get; set; }
        public bool configureStatusBarStyle { get; set; }
        public bool extendBottom { get; set; }
        public bool extendTop { get; set; }
        public int formTransparencyDuringPostShow { get; set; }
        public int inputAccessoryViewType { get; set; }
        public bool needsIndicatorDuringPostShow { get; set; }
        public string statusBarStyle { get; set; }
        /// <summary>
        /// This is null unless assigned, so code must check both psp and this member before it
        /// reads any title bar setting.
        /// </summary>
        public Titlebarconfig titleBarConfig { get; set; }
    }

    public class Titlebarconfig
    {
        public string buttonText { get; set; }
        public string leftButtonText { get; set; }
        public bool prevFormTitle { get; set; }
        public bool renderTitleText { get; set; }
        public string skinID { get; set; }
        public string titleBarLeftSideView { get; set; }
        public string titleBarRightSideView { get; set; }
        public string titleBarSkin { get; set; }
        public bool visible { get; set; }
    }

    public class Outtransitionconfig2
    {
        public string formTransition { get; set; }
    }

}

/*
 * Declares the option sets used across the converter, covering modes, channels, logging,
 * conversion targets, messages, units and position anchors, plus integer project-type constants.
 */
namespace Box2FlexConverter
{
    public enum KLFileType
    {
        /// <summary>
        /// These two members carry explicit numbers; the other enums number their members from 0 in
        /// declaration order.
        /// </summary>
        FORM_MODE = 0,
        POPUP_MODE = 1
    }

    public enum ChannelType
    {
        None,
        Mobile,
        Tablet,
        Desktop
    }

    public enum LogviewerType
    {
        InApp,
        External,
        Both
    }

    public enum ParseFileType
    {
        KL,
        Both
    }

    public enum BoxType
    {
        Auto,
        EachBoxAsFreeFormFlex,
        EachBoxAsHVFlex
    }

    public enum FormType
    {
        Auto,
        FLex_FreeForm,
        FLex_VerticalForm,
        Form
    }

    public enum MessageSourceType
    {
        Application,
        Conversion,
        KLorJSLoad,
        Save
    }

    public enum MessageType
    {
        Information,
        Warning,
        Error
    }

    public enum SourcePlatformName
    {
        Conversion
    }

    /// <summary>
    /// The unit of a widget's values: each CodeWidget starts in DP, and ChangedProps maps each
    /// recorded key to one of these.
    /// </summary>
    public enum DefaultUnit
    {
        DP,
        PX,
        PERCENTAGE,
        PREFERRED
    }

    public enum XType
    {
        Left,
        Right,
        CenterX
    }

    public enum YType
    {
        Top,
        Bottom,
        CenterY
    }

    // Values of AppSettings.ProjectType: Mobile projects hold .kl forms, the others .sm folders
    public static class ProjectType
    {
        public const int Mobile = 71;
        public const int FLEX = 72;
        public const int HCG = 73;
    }

    // The project type whose .kl nodes carry xsi:type and ID (the Mobile project type)
    public static class BXProjectType
    {
        public const int CONVBO = ProjectType.Mobile;
    }
}

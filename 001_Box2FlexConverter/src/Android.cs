/*
 * Plain settings classes with only auto-properties and no logic: Android nests one in-transition
 * object, one out-transition object and one Psp object, each its own class, so a form's Android
 * options form a small object tree.
 */
namespace Box2FlexConverter
{
    public class Android
    {
        public string _class { get; set; }
        public int displayOrientation { get; set; }
        public bool footerOverlap { get; set; }
        public bool headerOverlap { get; set; }
        /// <summary>
        /// Like psp and outTransitionConfig, this is a reference type, so it stays null until
        /// assigned; check it for null before reading formAnimation.
        /// </summary>
        public Intransitionconfig inTransitionConfig { get; set; }
        public bool isModal { get; set; }
        public int menuPosition { get; set; }
        public bool needAppMenu { get; set; }
        public Outtransitionconfig outTransitionConfig { get; set; }
        public Psp psp { get; set; }
        public bool render { get; set; }
    }

    public class Intransitionconfig
    {
        public int formAnimation { get; set; }
    }

    public class Outtransitionconfig
    {
        public int formAnimation { get; set; }
    }

    public class Psp
    {
        public bool showActionBar { get; set; }
        public bool showActionBarIcon { get; set; }
        public bool titleBar { get; set; }
        public string titleBarSkin { get; set; }
        public int windowSoftInputMode { get; set; }
    }

    public class Intransitionconfig1
    {
        public string formTransition { get; set; }
    }
}

/*
 * Declares more plain settings classes that have only auto-properties and no logic. Spa and
 * Winphone8 are roots that nest their own in-transition, out-transition and psp classes. Spaan,
 * Spabb, Spaip and Spawinphone8 are flat, and each holds only _class, needAppMenu and render.
 * Members that are never set take the C# defaults.
 */
namespace Box2FlexConverter
{
    public class Spa
    {
        public string _class { get; set; }
        /// <summary>
        /// Intransitionconfig3 and Outtransitionconfig3 each carry only a formTransition string,
        /// but they are separate types, so values do not convert between them.
        /// </summary>
        public Intransitionconfig3 inTransitionConfig { get; set; }
        public bool isModal { get; set; }
        public bool needAppMenu { get; set; }
        public Outtransitionconfig3 outTransitionConfig { get; set; }
        public Psp2 psp { get; set; }
    }

    public class Intransitionconfig3
    {
        public string formTransition { get; set; }
    }

    public class Outtransitionconfig3
    {
        public string formTransition { get; set; }
    }

    public class Psp2
    {
        public bool dockableAppMenu { get; set; }
        public bool dockableFooter { get; set; }
        public bool dockableHeader { get; set; }
    }

    /// <summary>
    /// This has the same three members as Spabb, Spaip and Spawinphone8 but is declared as a
    /// separate class, so a change to this shape must be repeated by hand in the others to keep
    /// them alike.
    /// </summary>
    public class Spaan
    {
        public string _class { get; set; }
        public bool needAppMenu { get; set; }
        public bool render { get; set; }
    }

    public class Spabb
    {
        public string _class { get; set; }
        public bool needAppMenu { get; set; }
        public bool render { get; set; }
    }

    public class Spaip
    {
        public string _class { get; set; }
        public bool needAppMenu { get; set; }
        public bool render { get; set; }
    }

    public class Spawinphone8
    {
        public string _class { get; set; }
        public bool needAppMenu { get; set; }
        public bool render { get; set; }
    }

    public class Winphone8
    {
        public string _class { get; set; }
        public int displayOrientation { get; set; }
        public Intransitionconfig4 inTransitionConfig { get; set; }
        public bool needAppMenu { get; set; }
        public Outtransitionconfig4 outTransitionConfig { get; set; }
        public Psp3 psp { get; set; }
        public bool render { get; set; }
    }

    public class Intransitionconfig4
    {
        public int transitionSpeed { get; set; }
    }

    public class Outtransitionconfig4
    {
        public int transitionSpeed { get; set; }
    }

    public class Psp3
    {
        public bool animateHeaderFooter { get; set; }
        public bool enableCache { get; set; }
        /// <summary>
        /// This int has no range check here, so it reads 0 when it is never set.
        /// </summary>
        public int maxAppMenuButtons { get; set; }
    }

}

/*
 * Holds fixed Guid identifiers that are parsed once, when the class is first used. Each literal is
 * in the braced 32-hex-digit form that the Guid(string) constructor accepts.
 */
namespace CommandSets
{
    using System;

    internal static class CommandGuids
    {
        /// <summary>
        /// Changing a literal gives a different identity to any code that compares against these
        /// values.
        /// </summary>
        public static readonly Guid CommandSetGuidOne = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
        public static readonly Guid CommandSetGuidTwo = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
        public static readonly Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
        public static readonly Guid CommandSetGuidThree = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
        public static readonly Guid CommandSetGuidFour = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
        /// <summary>
        /// Guid parsing ignores letter case, so the lower-case hex digits here yield the same value
        /// as upper case.
        /// </summary>
        public static readonly Guid CommandSetGuidFive = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
        public static readonly Guid CommandSetGuidSix = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
        public static readonly Guid CommandSetGuidSeven = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
        public static readonly Guid CommandSetGuidEight = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
        public static readonly Guid CommandSetGuidNine = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
        public static readonly Guid CommandSetGuidTen = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
        public static readonly Guid CommandSetGuidEleven = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
        public static readonly Guid FindResults = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
        public static readonly Guid CommandSetGuidTwelve = new Guid("{4F1C24DB-B716-4A32-A7D9-43284312524D}");
    }
}

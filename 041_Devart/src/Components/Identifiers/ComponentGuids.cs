/*
 * Holds fixed Guid identifiers as static readonly fields of a static class with no access
 * modifier, which makes it internal. Each value is parsed once, when the class is first used, so
 * callers compare against the same identifiers.
 */
using System;
namespace Components.Identifiers {
    static class ComponentGuids {
        public static readonly System.Guid FirstComponentId = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
        public static readonly System.Guid SecondComponentId = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
        public static readonly System.Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
        public static readonly System.Guid ThirdComponentId = new Guid("{B40D5583-8019-491C-B9F3-C558019EA512}");
        public static readonly System.Guid FourthComponentId = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
        public static readonly System.Guid FifthComponentId = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
        /// <summary>
        /// Some hex digits here are lowercase, but Guid parsing ignores case, so equality checks
        /// are unaffected.
        /// </summary>
        public static readonly System.Guid SixthComponentId = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
    }
}

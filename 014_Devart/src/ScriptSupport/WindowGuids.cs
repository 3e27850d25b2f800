/*
 * Holds six fixed Guid values as static read-only fields, each parsed from a braced string
 * literal.
 */
namespace ScriptSupport
{
	using System;

	internal static class WindowGuids
	{
		/// <summary>
		/// Each field is parsed once during type initialization and cannot be reassigned
		/// afterwards.
		/// </summary>
		public static readonly Guid FirstWindow = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
        public static readonly Guid SecondWindow = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
        public static readonly Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
        public static readonly Guid FourthWindow = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
        public static readonly Guid FifthWindow = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
        /// <summary>
        /// Guid parsing ignores letter case, so the lowercase hex digits here yield the same value
        /// as uppercase ones.
        /// </summary>
        public static readonly Guid SixthWindow = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
	}
}

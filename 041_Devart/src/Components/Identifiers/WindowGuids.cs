/*
 * Fixed window identifiers kept as static readonly Guid fields, so every part of the program that
 * looks up one of these windows compares against the same value.
 */
using System;

namespace Components.Identifiers
{
	internal static class WindowGuids
	{
		public static readonly Guid FirstId = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
		public static readonly Guid SecondId = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
		public static readonly Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
		public static readonly Guid ThirdId = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
		public static readonly Guid FourthId = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
		public static readonly Guid FifthId = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
	}
}

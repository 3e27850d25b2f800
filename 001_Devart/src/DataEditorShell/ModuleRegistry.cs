using System;

namespace DataEditorShell
{
	/// <summary>
	/// Fixed identifiers shared across modules; changing any value breaks lookups and persisted
	/// references that rely on it.
	/// </summary>
	internal static class ModuleRegistry
	{
		/// <summary>
		/// Identifies the package itself rather than any single module.
		/// </summary>
		public static readonly Guid PackageGuid = new Guid("E2E18DBA-84BC-4AB0-A192-A3C8A40DCAE7");

		/// <summary>
		/// The unique identifier of the Text Editor module.
		/// </summary>
		public static readonly Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");

		public static readonly Guid ModuleIdFirst = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");

		public static readonly Guid ModuleIdSecond = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");

		public static readonly Guid ModuleIdThird = new Guid("DB50B965-88AD-478d-B05E-F5CE2B3F89E2");

		/// <summary>
		/// Unique identifier of the Projects module.
		/// </summary>
		public static readonly Guid ModuleIdProjects = new Guid("3A8B0E94-DF3A-4B19-9ED6-4C543155EFDB");

		/// <summary>
		/// Unique identifier of the Shell module.
		/// </summary>
		public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");

		public static readonly Guid ModuleIdFourth = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");

		/// <summary>
		/// Characters that are forbidden in certain contexts.
		/// For example they are not allowed in file and directory names.
		/// </summary>
		public static readonly char[] InvalidFileNameChars = new char[] {
			'\\',
			'|',
			'/',
			':',
			'*',
			'?',
			'\"',
			'<',
			'>'
		};

		/// <summary>
		/// The unique identifier of the Data Editor module.
		/// </summary>
		public static readonly Guid ModuleIdDataEditor = new Guid("{B412224F-E813-435A-BD94-C19D99DAF1E3}");

		/// <summary>
		/// DataFormats.GetFormat registers the clipboard format on first use and returns the same
		/// registered entry afterwards. Every process passing this exact string gets the same
		/// format, so the string must stay unchanged for copy and paste between editors to work.
		/// </summary>
		public static string GetDataEditorFormatName()
		{
			return System.Windows.Forms.DataFormats.GetFormat("sytaTor.DataEditor").Name;
		}
	}
}

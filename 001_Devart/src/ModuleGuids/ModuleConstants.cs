/*
 * Holds shared module identifiers, the characters refused in file names, and the registered
 * clipboard format name for data editor content.
 */
namespace ModuleGuids
{
	using System;
	using System.Windows.Forms;

	internal static class ModuleConstants
	{
		public static readonly Guid ModuleIdProjects = new Guid("3A8B0E94-DF3A-4B19-9ED6-4C543155EFDB");
		
		public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
		
		public static readonly Guid ModuleIdExplorer = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");
		
		/// <summary>
		/// The nine characters Windows reserves in file names; control characters are not part of
		/// this list.
		/// </summary>
		public static readonly char[] InvalidFileNameChars = new char[] { '\\', '|', '/', ':', '*', '?', '"', '<', '>' };
		
		/// <summary>
		/// Some ids are written with braces and some without; the Guid constructor parses both
		/// forms to the same value.
		/// </summary>
		public static readonly Guid ModuleIdTextEditor = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");
		
		/// <summary>
		/// Getter for standard clipboard format name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetDataEditorFormatName()
		{
			// DataFormats.GetFormat registers the name on first use and returns the same format
			// afterwards.
			return DataFormats.GetFormat("sytaTor.DataEditor").Name;
		}
		
		public static readonly Guid ModuleIdScriptEditor = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");
		
		public static readonly Guid ModuleIdQueryBuilder = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");
		
		public static readonly Guid ModuleIdSchemaCompare = new Guid("DB50B965-88AD-478d-B05E-F5CE2B3F89E2");
		
		public static readonly Guid ModuleIdDataEditor = new Guid("{B412224F-E813-435A-BD94-C19D99DAF1E3}");
		
		public static readonly Guid ModuleIdDiagram = new Guid("E2E18DBA-84BC-4AB0-A192-A3C8A40DCAE7");
	}
}

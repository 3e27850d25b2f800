/*
 * Numbers the smart tag kinds as int constants: None is zero and the expand actions run from 1 to
 * 5.
 */
using Devart.SytaTor.LanguageService;
using Devart.Shell.TextEditor;

namespace Devart.SytaTor.ZalbeLia
{
	internal static class SmartTagType
	{
		/// <summary>
		/// All five expand tags fall below this value.
		/// </summary>
		private const int SpecificTagStartIndex = 100;

		public const int None = 0;


		public const int ExpandAsterisk = 1;
		//		 Expand insert
		public const int ExpandInsertStatement = 2;
		//		 Expand update
		public const int ExpandUpdateStatement = 3;
		//		 Expand Routine
		public const int ExpandRoutineBody = 4;
		//		 Expand EXEC statement
		public const int ExpandExecStatement = 5;
	}
}

using System;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible values that control item filtering in the completion list for the Intellisense engine.
	/// </summary>
	[Flags]
	public enum MatchType
	{
		/// <summary>
		/// No match; being zero it cannot be tested with HasFlag, so compare with equality.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Match by first words in item caption.
		/// </summary>
		StartEntry = 1,
		
		/// <summary>
		/// Match somewhere in the middle of the item (first character in capital).
		/// </summary>
		MiddleEntryCapitalFirst = 2,

		/// <summary>
		/// Match somewhere in the middle of the item (first character in low-case).
		/// </summary>
		MiddleEntryLowerFirst = 4,

		/// <summary>
		/// Displays items in case beginnings of item parts  of the completion list match entered characters. 
		/// The case match between typed characters and the item names is ignored.
		/// For example, to list all items containing words which begin with "d", "w" and "m" letters, type "DWM".
		/// The list box will contain "DeleteWhenModified" and "DataWindowModify" methods.
		/// </summary>
		CapitalLetters = 8,

		/// <summary>
		/// Displays only items whose word beginnings match entered letters.
		/// For example, to list all items containing words starting with "d", "w" and "m" letters, type "dwm".
		/// The list box will contain "DeleteWhenModified" and "DataWindowModify" methods.
		/// </summary>
		FirstLetters = 16,

		/// <summary>
		/// Match matched only after applying special character replacements.
		/// The list items will be available for completion.
		/// </summary>
		ContainsIgnoredSymbols = 32,
		
		/// <summary>
		/// User entry matches with the beginning of item Name exactly.
		/// </summary>
		FullMatch = 64,

		/// <summary>
		/// User entry matches with the item name partially.
		/// </summary>
		PartialMatch = 128
	}
}

using System;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Specifies possible values that control item filtering in the completion list for the Intellisense engine.
	/// </summary>
	[Flags]
	public enum FilterOptions
	{
		/// <summary>
		/// Default filtering is applied.
		/// </summary>
		None = 0,

		/// <summary>
		/// StartEntry mode does not depend from syntax case.
		/// </summary>
		StartEntry = 1,

		/// <summary>
		/// Requires enter only one first letter.
		/// </summary>
		AnyEntry = StartEntry | 2,

		/// <summary>
		/// Displays only subject suggestions in which all words begin with capital letters.
		/// Enables you to select one word for an item name, or type identifier
		/// with embedded uppercase letters to narrow down completion options in the list box.
		/// For example, to list only IntellisenseService class methods when using code completion feature,
		/// type IS and press CTRL+SPACE. The list box will contain "InsertService" and "IsService" methods only.
		/// </summary>
		CapitalLetters = 4,

		/// <summary>
		/// Flag value 8, independent of the entry bits, so it can be combined with any entry mode.
		/// </summary>
		IgnoreWhiteSpaces = 8,

		/// <summary>
		/// Flag value 16; like IgnoreWhiteSpaces it can be combined freely with the other flags.
		/// </summary>
		IgnoreUnderlines = 16,

		/// <summary>
		/// It's not neccessary to type identifier from the beginning.
		/// Filter is case-insensetive.
		/// </summary>
		PartialEntry = 32,

		/// <summary>
		/// Combines every flag: AnyEntry is 3 (it already holds StartEntry), so All is 3 | 4 | 8 |
		/// 16 | 32 = 63.
		/// </summary>
		All = AnyEntry | CapitalLetters | IgnoreWhiteSpaces | IgnoreUnderlines | PartialEntry
	}
}

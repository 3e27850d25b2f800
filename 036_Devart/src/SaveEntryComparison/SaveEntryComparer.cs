/*
 * Sorts SaveEntry items by their ToString names, ignoring case.
 */
namespace SaveEntryComparison
{
	using System;
	using System.Collections.Generic;
	internal sealed class SaveEntryComparer : IComparer<SaveEntries.SaveEntry>
	{
		public Int32 Compare(SaveEntries.SaveEntry first, SaveEntries.SaveEntry second)
		{
			return String.Compare(first.ToString(), second.ToString(), true);
		}
	}
}

namespace Devart.Shell
{
	using System.Collections.Generic;

	/// <summary>
	/// Compares items by their text, ignoring case.
	/// </summary>
	internal sealed class DocumentTypeItemComparer : IComparer<DocumentTypeItem>
	{
		public int Compare(DocumentTypeItem x, DocumentTypeItem y)
		{
			// ToString on DocumentTypeItem supplies the compared text; the third argument true
			// makes the comparison ignore case, so "Sql" and "SQL" sort as equal.
			return string.Compare(x.ToString(), y.ToString(), true);
		}
	}
}

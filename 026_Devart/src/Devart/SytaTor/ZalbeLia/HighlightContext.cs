/*
 * A syntax context for the word under the caret. It is built as one search criterion with no
 * member modifier and the word's end point, plus whether the word is quoted, its start point and
 * the highlight items that matched it.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections.Generic;
	using System.Drawing;

	using Devart.SytaTor.DeclarationRepository;

	internal class HighlightContext : SyntaxContext
	{
        private bool isQuoted;
		private IList<HighlightItem> itemList;

		public HighlightContext(string text, bool isQuoted, Point start, Point end, IList<HighlightItem> itemList)
			: base(new List<CriteriaInfo>() {new CriteriaInfo(text, MemberModifier.None)}, end)
		{
			this.IsQuoted = isQuoted;
			this.Start = start;
			this.HighlightItemList = itemList;
		}

		public bool IsQuoted
		{
			get { return this.isQuoted; }
			private set { this.isQuoted = value; }
		}

		public string Text
		{
            // Reads the criterion the constructor placed first in the base criteria list.
            get { return this.SearchCriteria[0].Text; }
		}

		public IList<HighlightItem> HighlightItemList
		{
			get { return this.itemList; }
			private set { this.itemList = value; }
		}
	}
}

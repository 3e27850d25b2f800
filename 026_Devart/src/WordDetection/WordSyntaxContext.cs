/*
 * Holds the word found at the caret as a syntax context. The word is the single search criterion,
 * and the context also records whether the word is quoted, its start position and its matched
 * highlight items.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace WordDetection
{
	internal class WordSyntaxContext : SyntaxContext
	{
		private bool _isQuoted;
		private IList<HighlightItem> _matchedHLInfo;

		/// <summary>
		/// The text becomes the single search criterion with an unspecified modifier, and the end
		/// point goes to the base class; Text reads the criterion back.
		/// </summary>
		public WordSyntaxContext(string str, bool isQuoted, Point start, Point end, IList<HighlightItem> itemList)
			: base(new List<CriteriaInfo>() { new CriteriaInfo(str, MemberModifier.Unspecified) }, end)
		{
			IsQuoted = isQuoted;
			Start = start;
			SetHighlightItems(itemList);
		}

		#region Context Description

		public bool IsQuoted
		{
			get { return _isQuoted; }
			private set { _isQuoted = value; }
		}

		public string Text { get { return SearchCriteria[0].Text; } }
		
		public IList<HighlightItem> GetHighlightItems()
		{
			return _matchedHLInfo;
		}

		private void SetHighlightItems(IList<HighlightItem> value)
		{
			_matchedHLInfo = value;
		}

		#endregion
	}
}

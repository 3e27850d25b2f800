/*
 * Holds the text that a member list was opened for, whether that text was quoted, its start and
 * end points, and the highlight fragments a completion replaces. The text is stored as the base
 * context's single search criterion.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	class MemberListContext : SyntaxContext
	{
		bool isQuoted;
		IList<HighlightItem> replacableFragments;

		public MemberListContext(string text, bool isQuoted, Point start, Point end, IList<HighlightItem> replacableFragments)
			: base(new List<CriteriaInfo>(1) { new CriteriaInfo(text, DeclarationRepository.MemberModifier.None) }, end)
		{
			this.isQuoted = isQuoted;
			this.Start = start;
			this.replacableFragments = replacableFragments;
		}

		public bool IsQuoted
		{
			get
			{
				return isQuoted;
			}
			private set
			{
				isQuoted = value;
			}
		}

		public string Text
		{
			get
			{
				return this.SearchCriteria[0].Text;
			}
		}

		public IList<HighlightItem> FragmentsReplacedByCompletion
		{
			get
			{
				return replacableFragments;
			}
		}
	}
}

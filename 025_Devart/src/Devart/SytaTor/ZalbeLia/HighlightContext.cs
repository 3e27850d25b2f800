/*
 * Wraps one piece of text as a syntax context whose single search criterion is that text with
 * MemberModifier.Full, ending at the given end point, and adds a start point, a quoted flag and
 * the list of highlight items.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    class HighlightContext : SyntaxContext
    {
        public HighlightContext(string text, bool isQuoted, Point start, Point end, IList<HighlightItem> itemList)
            :base(new List<CriteriaInfo>{new CriteriaInfo(text, MemberModifier.Full)}, end)
        {
            IsQuoted = isQuoted;
            Start = start;
            HighlightItemList = itemList;
        }

        public bool IsQuoted { get; private set; }

        public string Text
        {
            get { return SearchCriteria[0].Text; }
        }

        public IList<HighlightItem> HighlightItemList { get; private set; }
    }
}

/*
 * Orders keyword completion items with non-command keywords first and command keywords last, each
 * group sorted by text in invariant culture.
 */
using System;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace KeywordComparers
{
	class CommandKeywordComparer : KeywordComparer
	{
		public override int Compare(Devart.SytaTor.ICompletionItem x, Devart.SytaTor.ICompletionItem y)
		{
			KeywordItem xKeyword = x as KeywordItem;
			KeywordItem yKeyword = y as KeywordItem;
			// A command compared with a non-command returns 1, so it sorts later.
			if (xKeyword.IsCommand)
			{
				if (!yKeyword.IsCommand)
					return 1;
				return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			}
			if (!yKeyword.IsCommand)
				return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			return -1;
		}
	}
}

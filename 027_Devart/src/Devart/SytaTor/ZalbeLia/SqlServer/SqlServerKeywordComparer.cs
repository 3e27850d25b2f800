/*
 * Orders completion keywords so that non-command keywords come before command keywords, with each
 * set sorted by text using the invariant culture.
 */
using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerKeywordComparer : KeywordComparer
	{
		public override int Compare(ICompletionItem x, ICompletionItem y)
		{
			KeywordItem key = x as KeywordItem;
			KeywordItem key2 = y as KeywordItem;
			if (key.IsCommand)
			{
				if (!key2.IsCommand)
				{
					// A command keyword sorts after any non-command keyword.
					return 1;
				}
				return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			}
			if (!key2.IsCommand)
			{
				return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
			}
			return -1;
		}
	}
}

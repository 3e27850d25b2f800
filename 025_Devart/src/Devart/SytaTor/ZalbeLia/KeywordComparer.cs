/*
 * Sorts completion items by their Text using culture-invariant string comparison, so the order
 * does not depend on the user's locale.
 */
using System.Collections.Generic;
using System;

namespace Devart.SytaTor.ZalbeLia
{
	public class KeywordComparer : IComparer<ICompletionItem>
	{
		public virtual int Compare(ICompletionItem x, ICompletionItem y)
		{
			return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
		}
	}


}

/*
 * Orders completion items by Text using culture-invariant comparison; Compare is virtual, so
 * subclasses can replace it.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    public class KeywordComparer : IComparer<ICompletionItem>
    {
        public virtual int Compare(ICompletionItem x, ICompletionItem y)
        {
            return StringComparer.InvariantCulture.Compare(x.Text, y.Text);
        }
    }
}

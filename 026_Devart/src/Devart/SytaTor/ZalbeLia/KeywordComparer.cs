/*
 * Orders completion items by their Text with the invariant culture's string comparison, so the
 * order does not depend on the user's culture settings.
 */
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
  public class KeywordComparer : IComparer<ICompletionItem>
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual int Compare(ICompletionItem x, ICompletionItem y)
    {
      return System.StringComparer.InvariantCulture.Compare(x.Text, y.Text);
    }
  }
}

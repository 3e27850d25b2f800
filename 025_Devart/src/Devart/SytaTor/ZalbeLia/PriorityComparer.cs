/*
 * Orders controller-priority pairs by descending priority, so a pair with 500 sorts before a pair
 * with 100.
 */
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
  internal class PriorityComparer : IComparer<Pair<int, IZalbeLiaController>>
  {
    #region IComparer<Pair<int,IZalbeLiaController>> Members

    public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
    {
      return (int)y.First - (int)x.First;
    }

    #endregion
  }
}

/*
 * Gives a comparer over Int32 values for a keywords context named by string.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
  public interface IKeywordsPriorityManager
  {
    IComparer<Int32> GetComparer(String keywordsContextId);
  }
}

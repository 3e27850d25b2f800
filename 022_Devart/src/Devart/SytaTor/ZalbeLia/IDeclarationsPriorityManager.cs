/*
 * For each code context, supplies priorities keyed by declaration-type BitSet and a comparer for
 * ordering those BitSets.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  public interface IDeclarationsPriorityManager
  {
    IDictionary<BitSet, Int32> GetPrioritiesDictionary(CodeContexts contextId);
    IComparer<BitSet> GetComparer(CodeContexts contextId);
  }
}

/*
 * Holds event arguments that carry a context for each feature, and a comparer that sorts pairs by
 * their integer in descending order.
 */
using DeclarationRepository = Devart.SytaTor.DeclarationRepository;
using DbObjectModels = Devart.SytaTor.DbObjectModels;
using LanguageService = Devart.SytaTor.LanguageService;
using SyntaxTree = Devart.SytaTor.SyntaxTree;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Properties;
using Wintellect.PowerCollections;

namespace FoDi
{
  internal class ContextUpdatedArgs : ZalbeLiaEventArgs
  {
    private Dictionary<ZalbeLiaFeature, EntireContext> _features;

    public ContextUpdatedArgs (Dictionary<ZalbeLiaFeature, EntireContext> features) : base("ContextUpdated")
    {
      _features = features;
    }

    /// <summary>
    /// Uses the dictionary indexer, so a feature that is not present throws KeyNotFoundException.
    /// </summary>
    public EntireContext GetFeature(ZalbeLiaFeature feature)
    {
      return _features[feature];
    }
  }

  internal class TooltipBindingInfoComparer : IComparer<Pair<int, IZalbeLiaController>>
  {
    /// <summary>
    /// Subtracting x from y sorts larger values first. For example, x=3 and y=7 give 4, so the pair
    /// with 7 comes before the pair with 3.
    /// </summary>
    public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
    {
      return y.First - x.First;
    }
  }
}

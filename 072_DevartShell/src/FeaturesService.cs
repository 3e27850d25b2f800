/*
 * Keeps a set of feature names and is exported both as the query service and as the container that
 * fills it. AddFeature adds names, IsAvailable tests membership, Unload empties the set through
 * the container's Clear, and Load does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Devart.Shell
{
  [Export(typeof(IFeaturesService)), Export(typeof(IFeaturesContainer))]
  internal class FeaturesService : IFeaturesService, IFeaturesContainer
  {
    public FeaturesService()
    {
    }

    #region IFeaturesService Members

    private object countLocker = new object();

    public bool IsAvailable(string feature)
    {
      // Only this lookup takes countLocker; AddFeature and Clear change the set without it.
      lock (countLocker)
        return features.Contains(feature);
    }

    private HashSet<string> features = new HashSet<string>();

    #endregion

    #region ILoadableComponent Members

    public void Load()
    {
    }

    public void Unload()
    {
      (this as IFeaturesContainer).Clear();
    }

    #endregion

    #region IFeaturesContainer Members

    void IFeaturesContainer.AddFeature(string feature)
    {
      // HashSet ignores duplicates, so adding a name twice leaves one entry.
      features.Add(feature);
    }

    void IFeaturesContainer.Clear()
    {
      features.Clear();
    }

    #endregion
  }
}

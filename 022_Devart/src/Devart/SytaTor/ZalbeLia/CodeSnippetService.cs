/*
 * Keeps one snippet hierarchy per provider id, built from the snippet location providers
 * registered in the shell container and its child containers. Load walks those providers and adds
 * a Hierarchy for each one that has both a path and a non-empty id; a security or access error is
 * shown as an error message and is not thrown. GetHierarchy, GetSnippets and FindSnippet all read
 * the same id-keyed dictionary and return null or an empty list for an unknown id.
 * ReplaceHierarchies rebuilds the dictionary and raises SnippetsListChanged, SetRootPath sends a
 * new path to matching providers and to the stored hierarchy, and Unload empties the dictionary.
 */
using Devart.Common;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Wintellect.PowerCollections;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
  internal class CodeSnippetService : ICodeSnippetService
  {
    /// <summary>
    /// Yields providers lazily, resolving them again on each enumeration: first the root
    /// container's registration, then the registration of each direct child container, so each
    /// container yields at most one provider.
    /// </summary>
    private class SnippetLocationProviders : IEnumerable<ISnippetLocationProvider>
    {
      private readonly IIocContainer container;

      public SnippetLocationProviders()
      {
        container = ServiceManager.Container;
      }

      public IEnumerator<ISnippetLocationProvider> GetEnumerator()
      {
        if (container.IsRegistered<ISnippetLocationProvider>())
        {
          yield return container.Resolve<ISnippetLocationProvider>();
        }
        // Children are visited only when the container implements the hierarchy interface;
        // otherwise only the root registration is yielded.
        IIocContainerHierarchyItem h = container as IIocContainerHierarchyItem;
        if (h != null)
        {
          foreach (IIocContainer childContainer in h.GetChilden())
          {
            if (childContainer.IsRegistered<ISnippetLocationProvider>())
            {
              yield return childContainer.Resolve<ISnippetLocationProvider>();
            }
          }
        }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }
    }

    /// <summary>
    /// Holds at most one hierarchy per provider id; every lookup in this class goes through it.
    /// </summary>
    private readonly Dictionary<System.Guid, Hierarchy> hierarchies = new Dictionary<System.Guid, Hierarchy>();

    public event System.EventHandler SnippetsListChanged;

    public CodeSnippetService()
    {
    }

    #region IService Members

    /// <summary>
    /// Hierarchies are added one at a time, so those created before a security or access failure
    /// stay loaded. Other exception types propagate to the caller.
    /// </summary>
    public void Load()
    {
      try
      {
        LoadSnippetHierarchies();
      }
      catch (System.Security.SecurityException se)
      {
        ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)null, string.Format(ZalbeLiaSR.UnableLoadSnippets, se.Message));
      }
      catch (System.UnauthorizedAccessException ue)
      {
        ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)null, string.Format(ZalbeLiaSR.UnableLoadSnippets, ue.Message));
      }
    }

    #endregion End IService Members

    /// <summary>
    /// Orders fragments by shortcut, ordinal and case-insensitive. A null fragment or a null
    /// shortcut compares as null, which the comparer places before any string.
    /// </summary>
    int Compare(ICodeFragment x, ICodeFragment y)
    {
      string first = x != null ? x.Shortcut : null;
      string second = y != null ? y.Shortcut : null;

      return System.StringComparer.OrdinalIgnoreCase.Compare(first, second);
    }

    void LoadSnippetHierarchies()
    {
      foreach (ISnippetLocationProvider locationProvider in new SnippetLocationProviders())
      {
        System.Guid factoryId = locationProvider.ProviderId;
        string path = locationProvider.Path;

        // Providers with an empty path or an empty id are skipped.
        if (!string.IsNullOrEmpty(path) && factoryId != System.Guid.Empty)
        {
          Hierarchy h;
          // A hierarchy already stored under the same id is kept, so when two providers share an
          // id (for example the root and a child container), the one enumerated first wins.
          if (!hierarchies.TryGetValue(factoryId, out h) || h == null)
          {
            // create a new hierarchy
            Hierarchy hierarchy = new Hierarchy(factoryId, path);
            hierarchies.Add(factoryId, hierarchy);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing for null or for an id that has no stored hierarchy. Otherwise it copies the
    /// incoming root path onto the stored hierarchy, then lets the incoming one update its
    /// references against the stored one.
    /// </summary>
    public void UpdateHierarchy(Hierarchy hierarchy)
    {
      Hierarchy oldHierarchy;

      if (hierarchy == null || !hierarchies.TryGetValue(hierarchy.FactoryId, out oldHierarchy))
      {
        return;
      }

      oldHierarchy.SetRootPath(hierarchy.RootNode.Path);

      hierarchy.UpdateReferences(oldHierarchy);
    }

    public void ReplaceHierarchies(IEnumerable<Hierarchy> enumerable)
    {
      // The old content is dropped first. A duplicate FactoryId in the input makes Dictionary.Add
      // throw, which leaves a partial set and raises no event.
      hierarchies.Clear();
      foreach (Hierarchy hierarchy in enumerable)
      {
        hierarchies.Add(hierarchy.FactoryId, hierarchy);
      }

      if (SnippetsListChanged != null)
      {
        SnippetsListChanged(this, System.EventArgs.Empty);
      }
    }

    #region ICodeSnippetService Memebrs

    public IEnumerable<IHierarchy> Hierarchies
    {
      get
      {
        // Dictionary.Values is a live view, so callers see later loads, replacements and Unload.
        return this.hierarchies.Values;
      }
    }

    public IHierarchy GetHierarchy(System.Guid factoryId)
    {
      Hierarchy hierarchy;
      return this.hierarchies.TryGetValue(factoryId, out hierarchy) ? hierarchy : null;
    }

    public IEnumerable<ICodeFragment> GetSnippets(System.Guid factoryId)
    {
      Hierarchy hierarchy;
      if (!this.hierarchies.TryGetValue(factoryId, out hierarchy))
      {
        return new List<ICodeFragment>();
      }
      // A stable sort keeps fragments with equal shortcuts in the order the hierarchy returned
      // them.
      return Algorithms.StableSort(hierarchy.GetSortSnippets(), this.Compare);
    }

    public ICodeFragment FindSnippet(System.Guid factoryId, string shortcut)
    {
      Hierarchy hierarchy;
      return this.hierarchies.TryGetValue(factoryId, out hierarchy) ? hierarchy.FindSnippet(shortcut) : null;
    }

    public ICodeFragment CreateSnippet(string title)
    {
      return new CodeSnippet(title);
    }

    public void SetRootPath(System.Guid factoryId, string value)
    {
      // Sets the path on every provider with this id, including providers in child containers. The
      // stored hierarchy is updated only if one was loaded for the id.
      foreach (ISnippetLocationProvider locationProvider in new SnippetLocationProviders())
      {
        if (locationProvider.ProviderId == factoryId)
        {
          locationProvider.Path = value;
        }
      }

      Hierarchy hierarchy;
      if (this.hierarchies.TryGetValue(factoryId, out hierarchy))
      {
        hierarchy.SetRootPath(value);
      }
    }

    public void Unload()
    {
      this.hierarchies.Clear();
    }
    #endregion ICodeSnippetService Memebrs

  }
}

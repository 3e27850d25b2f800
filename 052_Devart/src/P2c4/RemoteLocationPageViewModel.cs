/*
 * Keeps a cache of remote locations for each version control type, grouped by key. It exposes the
 * group keys as Groups and the selected group's entries as Locations, and both properties return
 * the backing lists themselves. RefreshLocations must run first, because it loads m_cache, which
 * SetSelectedLocation and AppendNewLocation both use. AppendNewLocation merges the groups keyed by
 * the repository's root path, puts the new location in front, stores the result as one group at
 * the head of the cache and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace P2c4
{
  internal class RemoteLocationPageViewModel
  {
    private IIocContainer m_container;
    private IList<string> m_allLocations;
    private IList<string> m_locations;
    private string m_selectedLocation;
    private SVNRemoteRepositoriesCache m_cache;
    private bool m_storeLocations;

    #region Methods

    public string GetSelectedLocation()
    {
      return m_selectedLocation;
    }

    public void SetSelectedLocation(string location)
    {
      // Locations is replaced only when the location exactly matches a group key. Otherwise the
      // list is kept and the location is still recorded as selected.
      var group = m_cache.GetGroupNames();
      var selectedGroupName = group.FirstOrDefault(u => u == location);
      if (selectedGroupName != null)
      {
        Locations.Clear();
        m_cache[selectedGroupName].ForEach(u => m_locations.Add(u));
      }
      m_selectedLocation = location;
    }

    public ICollection<string> Locations => m_locations;

    public ICollection<string> Groups => m_allLocations;

    public bool StoreLocations

    {

      get => m_storeLocations;

      set => m_storeLocations = value;

    }



    /// <summary>
    /// Constructor for a RemoteLocationPageViewModel class.
    /// </summary>
    /// <param name="container">An IOC container there all services are registered.</param>
    public RemoteLocationPageViewModel(IIocContainer container)
    {
      m_container = container;
      m_allLocations = new List<string>(10);
      m_locations = new List<string>(10);
      StoreLocations = true;
    }

    public void RefreshLocations(IRepositoryInfo repository)
    {
      m_cache = SVNRemoteRepositoriesCache.ForRepository(repository.VersionControl);
      Groups.Clear();
      m_cache.GetGroupNames().ForEach(u => Groups.Add(u));
      // The first group is auto-selected only when nothing has been selected yet. A refresh keeps
      // an earlier selection even if that group is gone.
      if (Groups.Count > 0 && GetSelectedLocation() == null)
      {
        SetSelectedLocation(Groups.ElementAt(0));
      }
    }

    public void AppendNewLocation(string group, string newLocation, IRepositoryInfo repository)
    {

      var folder = repository.RemoteFolder;

      try

      {

        // For SVN over SSH or HTTP the remote folder is cleared, so the path is built from the
        // repository root. The finally block puts it back.
        if (repository.VersionControl == VersionControlType.SvnSsh || repository.VersionControl == VersionControlType.SvnHttp)

        {

          repository.RemoteFolder = null;

        }

        var path = VersionControlFactory.CreatePath(repository);



        // Two root spellings are built, one with no segments and one with a single empty segment,
        // and a cache key matching either one, ignoring case, counts as this root.
        var svnHttpPath = path.CombinePaths(new string[0]);

        var svnSshPath = path.CombinePaths(new[] { string.Empty });

        var existingPaths = new List<string>();



        foreach (var location in m_cache.GetGroupNames())

        {

          if (string.Equals(location, svnHttpPath, StringComparison.InvariantCultureIgnoreCase)

            || string.Equals(location, svnSshPath, StringComparison.InvariantCultureIgnoreCase))

          {

            // Entries from every matching group are gathered in cache order, so duplicates across
            // groups are kept.
            existingPaths.AddRange(m_cache[location]);

          }

        }



        if (!string.IsNullOrEmpty(group))
          m_cache.RemoveAll(item => string.Equals(svnHttpPath, item.Key, StringComparison.InvariantCultureIgnoreCase)

          || string.Equals(svnSshPath, item.Key, StringComparison.InvariantCultureIgnoreCase));

        if (StoreLocations && !string.IsNullOrEmpty(newLocation))

        {

          // Removes equal entries, compared case-sensitively, and then puts the new one first.
          // Example: ["a","b"] with new "b" gives ["b","a"]. When StoreLocations is false, the
          // groups are still merged but nothing is added.
          existingPaths.RemoveAll(item => string.Equals(item, newLocation));

          existingPaths.Insert(0, newLocation);

        }



        // With no group name the matching groups are left in the cache and nothing is saved.
        if (!string.IsNullOrEmpty(group))

        {

          // The merged list goes in first under the caller's group name and is saved for this
          // version control type. Selecting it then refills Locations with that list.
          m_cache.Insert(0, new KeyValuePair<string, List<string>>(group, existingPaths));

          m_cache.Save(repository.VersionControl);

          Groups.Clear();

          m_cache.GetGroupNames().ForEach(u => Groups.Add(u));

          SetSelectedLocation(group);

        }

      }

      finally

      {

        // The remote folder is restored even when path building or saving throws.
        repository.RemoteFolder = folder;

      }

    }

    #endregion
  }
}

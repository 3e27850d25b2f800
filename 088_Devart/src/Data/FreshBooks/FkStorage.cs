using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.FreshBooks {
  /// <summary>
  /// For internal use only.
  /// </summary>
  internal class FilterCollection {
    /// <summary>
    /// Insertion order is kept, but lookups go by type only.
    /// </summary>
    private List<FilterItem> _Filters;

    /// <summary>
    /// Creates collection of filters.
    /// </summary>
    public FilterCollection() {
      _Filters = new List<FilterItem>();
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public void Add(FilterItem filter) {
      // Each filter type may appear once, so FindFilter can use Single without ever meeting two
      // matches.
      if(Contains(filter.Type)) {
        throw new InvalidOperationException(string.Format("'{0}' filter already present in the collection.", filter.Type));
      }

      _Filters.Add(filter);
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public bool Contains(FilterType type) {
      return _Filters.Exists(x => x.Type == type);
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public FilterItem FindFilter(FilterType type) {
      // Checked first so an absent type gives a message naming the filter instead of the bare
      // Single exception.
      if(!Contains(type))
        throw new InvalidOperationException(string.Format("'{0}' filter is not in the collection.", type));

      return _Filters.Single(x => x.Type == type);
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public string GetFilterName(FilterType filterType) {
      // Same check as FindFilter, kept here so the message is raised before the lookup.
      if(!Contains(filterType))
        throw new InvalidOperationException(string.Format("'{0}' filter is not in the collection.", filterType));

      return FindFilter(filterType).Name;
    }

    // The model and the request builders call these under their own names.
    public void AddField(FilterItem filter) { Add(filter); }
    public FilterItem GetFilter(FilterType type) { return FindFilter(type); }
    public bool HasFilter(FilterType type) { return Contains(type); }
    public bool Supports(FilterType type) { return Contains(type); }
  }

  /// <summary>
  /// For internal use only.
  /// </summary>
  internal class FilterItem {
    private FilterType _Type;
    private string _Name;
    private string _Name2;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public FilterItem(FilterType type, string name) {
      // An empty name is refused as well as null, and both report as ArgumentNullException.
      if(string.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");

      Type = type;
      Name = name;
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public FilterItem(FilterType type, string name, string name2) {
      // Both names must be non-empty; this constructor is the only way Name2 gets set, so the
      // two-name form never holds a blank Name2.
      if(string.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");

      if(string.IsNullOrEmpty(name2))
        throw new ArgumentNullException("name2");

      Type = type;
      Name = name;
      Name2 = name2;
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public FilterType Type {
      get { return _Type; }
      private set { _Type = value; }
    }


    /// <summary>
    /// For internal use only.
    /// </summary>
    public string Name {
      get { return _Name; }
      private set { _Name = value; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public string Name2 {
      get { return _Name2; }
      private set { _Name2 = value; }
    }
  }
}

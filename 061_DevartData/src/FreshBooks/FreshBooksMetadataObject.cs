/*
 * Keeps the filters a field supports, at most one per FilterType. FieldFilter pairs a type with
 * one or two names that must be non-empty. FieldFilterCollection refuses a second filter of the
 * same type and throws when asked for a type it lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Devart.Data.FreshBooks
{
  class FieldFilterCollection
  {
    private List<FieldFilter> filters;

    public FieldFilterCollection()
    {
      filters = new List<FieldFilter>();
    }

    /// <summary>
    /// A duplicate type throws instead of replacing the filter, so callers should check Exists
    /// first when a filter may already be present.
    /// </summary>
    public void Add(FieldFilter filter)
    {
      if (Exists(filter.Type))
        throw new InvalidOperationException(String.Format("'{0}' filter already present in the collection.", filter.Type));

      filters.Add(filter);
    }

    public bool Exists(FilterType type)
    {
      return filters.Exists(x => x.Type == type);
    }

    public FieldFilter GetFilter(FilterType type)
    {
      if (!Exists(type))
        throw new InvalidOperationException(String.Format("'{0}' filter is not in the collection.", type));
            
      // Single cannot find duplicates here because Add refuses them.
      return filters.Single(x => x.Type == type);
    }

    public string GetFilterName(FilterType type)
    {
      if (!Exists(type))
        throw new InvalidOperationException(String.Format("'{0}' filter is not in the collection.", type));

      // GetFilter repeats the check, so a missing type throws the same message either way.
      return GetFilter(type).Name;
    }
  }

  class FieldFilter
  {
    public FieldFilter(FilterType type, string name)
    {
      // Null and empty names both raise ArgumentNullException.
      if (String.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");

      this.Type = type;
      this.Name = name;
    }

    /// <summary>
    /// Two-name form; both names are required, and the one-name form leaves Name2 null.
    /// </summary>
    public FieldFilter(FilterType type, string name, string name2)
    {
      if (String.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");
      if (String.IsNullOrEmpty(name2))
        throw new ArgumentNullException("name2");

      this.Type = type;
      this.Name = name;
      this.Name2 = name2;
    }

    public FilterType Type { get; private set; }

    public string Name { get; private set; }

    public string Name2 { get; private set; }
  }
}

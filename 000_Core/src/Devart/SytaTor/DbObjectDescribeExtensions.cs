using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Describes only some groups of an object's schema information.</summary>
  public static class DbObjectDescribeExtensions
  {
    /// <summary>
    /// Reads the given groups of the object's schema information (again with force) and no others:
    /// the object's other groups that are not yet read are held as read during the Describe and
    /// given back as unread after it.
    /// </summary>
    public static bool Describe(this IDbObject dbObject, string[] groups, bool force, IOptionGroup options)
    {
      List<string> held = new List<string>();
      string[] all = dbObject.GetSchemaInfoGroups(options) ?? new string[0];
      foreach (string group in all)
        if (Array.IndexOf(groups ?? new string[0], group) < 0 && !dbObject.IsGroupDescribed(group))
        {
          dbObject.SetGroupDescribed(group, true);
          held.Add(group);
        }
      if (force && groups != null)
        foreach (string group in groups)
          dbObject.SetGroupDescribed(group, false);
      try
      {
        return dbObject.Describe(false, options);
      }
      finally
      {
        foreach (string group in held)
          dbObject.SetGroupDescribed(group, false);
      }
    }
  }
}

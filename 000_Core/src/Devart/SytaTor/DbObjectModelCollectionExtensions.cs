using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
  /// <summary>
  /// A model's members as the test manager's readers ask for them: all of them, and the kinds still to be loaded
  /// up added to or taken from the collection's LoadUpMask (Unknown when none is left).
  /// </summary>
  public static class DbObjectModelCollectionExtensions
  {
    public static IList<IDbObjectModel> GetMembers(this IDbObjectModelCollection members)
    {
      return members.ToList();
    }

    public static void AddLoadUpType(this IDbObjectModelCollection members, DbObjectType type)
    {
      members.LoadUpMask = members.LoadUpMask == null || members.LoadUpMask == DbObjectType.Unknown ? type : members.LoadUpMask | type;
    }

    public static void RemoveLoadUpType(this IDbObjectModelCollection members, DbObjectType type)
    {
      if (members.LoadUpMask == null)
        return;
      DbObjectType rest = null;
      foreach (string name in members.LoadUpMask.ToString().Split(new[] { ", " }, System.StringSplitOptions.RemoveEmptyEntries))
      {
        DbObjectType kind = DbObjectType.FromString(name);
        if (kind != DbObjectType.Unknown && !type.Contains(kind))
          rest = rest == null ? kind : rest | kind;
      }
      members.LoadUpMask = rest ?? DbObjectType.Unknown;
    }
  }
}

using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// The members of a model; LoadUpMask names the kinds of members still to be loaded up.
  /// </summary>
  public interface IDbObjectModelCollection : IEnumerable<IDbObjectModel>
  {
    DbObjectType LoadUpMask { get; set; }

    bool IsEmpty { get; }

    void Add(IDbObjectModel model);

    void Add(IEnumerable<IDbObjectModel> models);

    IList<IDbObjectModel> GetMembersByMask(DbObjectType mask);

    IList<IDbObjectModel> GetMembersOfType(DbObjectType type);
  }
}

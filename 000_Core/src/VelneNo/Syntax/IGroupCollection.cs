using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A scheme's rules (GroupCollection implements it): AddGroup() appends a rule owned by the
  /// scheme, InsertGroup() inserts one, FindGroup() finds one by name, GroupAt()/a3m() give the
  /// rule at an index.
  /// </summary>
  internal interface IGroupCollection : IList, ICollection, IEnumerable
  {
    Group AddGroup();

    Group InsertGroup(int index);

    Group FindGroup(string value);

    Group GroupAt(int index);

    Group a3m(int index);
  }
}

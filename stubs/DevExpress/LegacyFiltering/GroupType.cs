// Stand-in for DevExpress.LegacyFiltering.GroupType: the kind of a filter group (And, Or, NotAnd, NotOr), a class so
// that an owner can offer kinds of its own (004's criteria editor adds Xor, its join editor the join kinds from 4 on).
using System;
using System.Linq;

namespace DevExpress.LegacyFiltering
{
  public class GroupType
  {
    public static readonly GroupType And = new GroupType(0, "And", 0);
    public static readonly GroupType Or = new GroupType(1, "Or", 1);
    public static readonly GroupType NotAnd = new GroupType(2, "NotAnd", 2);
    public static readonly GroupType NotOr = new GroupType(3, "NotOr", 3);

    private readonly string name;

    protected GroupType(int value, string name, int imageIndex)
    {
      Value = value;
      this.name = name;
      ImageIndex = imageIndex;
    }

    public int Value { get; private set; }

    public int ImageIndex { get; private set; }

    /// <summary>The kinds a group's menu offers.</summary>
    public virtual GroupType[] Values
    {
      get { return new[] { And, Or, NotAnd, NotOr }; }
    }

    public static GroupType FromString(string name)
    {
      GroupType type = new[] { And, Or, NotAnd, NotOr }.FirstOrDefault(t => t.name == name);
      if (type == null)
        throw new ArgumentException("Unknown group type: " + name, "name");
      return type;
    }

    public override string ToString()
    {
      return name;
    }
  }
}

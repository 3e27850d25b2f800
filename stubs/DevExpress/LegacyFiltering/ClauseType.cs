// Stand-in for DevExpress.LegacyFiltering.ClauseType: the operation of a filter clause (Equal, Like, Between, IsNull...),
// a class so that an owner can offer operations of its own, as GroupType does for groups.
using System;
using System.Linq;

namespace DevExpress.LegacyFiltering
{
  public class ClauseType
  {
    public static readonly ClauseType Equal = new ClauseType(0, "Equal", 0);
    public static readonly ClauseType NotEqual = new ClauseType(1, "NotEqual", 1);
    public static readonly ClauseType Greater = new ClauseType(2, "Greater", 2);
    public static readonly ClauseType GreaterOrEqual = new ClauseType(3, "GreaterOrEqual", 3);
    public static readonly ClauseType Less = new ClauseType(4, "Less", 4);
    public static readonly ClauseType LessOrEqual = new ClauseType(5, "LessOrEqual", 5);
    public static readonly ClauseType Between = new ClauseType(6, "Between", 6);
    public static readonly ClauseType NotBetween = new ClauseType(7, "NotBetween", 7);
    public static readonly ClauseType Contains = new ClauseType(8, "Contains", 8);
    public static readonly ClauseType DoesNotContain = new ClauseType(9, "DoesNotContain", 9);
    public static readonly ClauseType BeginsWith = new ClauseType(10, "BeginsWith", 10);
    public static readonly ClauseType EndsWith = new ClauseType(11, "EndsWith", 11);
    public static readonly ClauseType Like = new ClauseType(12, "Like", 12);
    public static readonly ClauseType NotLike = new ClauseType(13, "NotLike", 13);
    public static readonly ClauseType IsNull = new ClauseType(14, "IsNull", 14);
    public static readonly ClauseType IsNotNull = new ClauseType(15, "IsNotNull", 15);
    public static readonly ClauseType AnyOf = new ClauseType(16, "AnyOf", 16);
    public static readonly ClauseType NoneOf = new ClauseType(17, "NoneOf", 17);

    private static readonly ClauseType[] all =
    {
      Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Between, NotBetween, Contains, DoesNotContain,
      BeginsWith, EndsWith, Like, NotLike, IsNull, IsNotNull, AnyOf, NoneOf
    };

    private readonly string name;

    protected ClauseType(int value, string name, int imageIndex)
    {
      Value = value;
      this.name = name;
      ImageIndex = imageIndex;
    }

    public int Value { get; private set; }

    public int ImageIndex { get; private set; }

    /// <summary>The operations a clause's menu offers.</summary>
    public virtual ClauseType[] Values
    {
      get { return (ClauseType[])all.Clone(); }
    }

    public static ClauseType FromString(string name)
    {
      ClauseType type = all.FirstOrDefault(t => t.name == name);
      if (type == null)
        throw new ArgumentException("Unknown clause type: " + name, "name");
      return type;
    }

    public override string ToString()
    {
      return name;
    }

    /// <summary>The clause type's number (as the enum it stands for casts to).</summary>
    public static explicit operator int(ClauseType type)
    {
      return type.Value;
    }
  }
}

using System;

namespace Devart.SytaTor.Security
{
  /// <summary>A privilege held by a user or role, by its server name ("Select", "Grant Option"...).</summary>
  public class PrivilegeBase : IComparable<PrivilegeBase>
  {
    public PrivilegeBase(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public int CompareTo(PrivilegeBase other)
    {
      return string.Compare(Name, other == null ? null : other.Name, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString()
    {
      return Name;
    }
  }
}

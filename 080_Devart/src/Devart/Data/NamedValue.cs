/*
 * A name and value pair with a boolean flag. Equality and the hash both cover all three fields. It
 * is stored in binary as two strings followed by a bool. Write stores a null Name or Value as an
 * empty string, so a round trip returns "" where null was.
 */
using System.Diagnostics;
using System.IO;

namespace Devart.Data
{
  [DebuggerDisplay("{Name} = {Value}")]
  internal sealed class NamedValue : EnumValueInfo, ISerializable
  {
    private string name;
    private string value;
    private bool flag;

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public string Value
    {
      get { return value; }
      set { this.value = value; }
    }

    public bool Flag
    {
      get { return flag; }
      set { flag = value; }
    }

    public override bool Equals(object obj)
    {
      // Any other type, null included, is unequal. string.Equals counts two null names, or two
      // null values, as equal.
      if (!(obj is NamedValue))
        return false;
      NamedValue other = (NamedValue)obj;
      if (string.Equals(Name, other.Name) && string.Equals(Value, other.Value))
        return Flag == other.Flag;
      return false;
    }

    /// <summary>
    /// The hash is built from Name, Value and Flag, the same fields that Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = Name == null ? 0 : Name.GetHashCode();
      // Multiplying by 31 between fields makes their order matter, so swapping Name and Value
      // usually changes the hash.
      hash = hash * 31 + (Value == null ? 0 : Value.GetHashCode());
      return hash * 31 + (Flag ? 1 : 0);
    }

    public void Read(BinaryReader reader)
    {
      Name = reader.ReadString();
      Value = reader.ReadString();
      Flag = reader.ReadBoolean();
    }

    public void Write(BinaryWriter writer)
    {
      writer.Write(Name ?? string.Empty);
      writer.Write(Value ?? string.Empty);
      writer.Write(Flag);
    }
  }
}

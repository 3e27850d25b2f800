/*
 * A named option value with a default flag. It is compared by value and stored as two strings
 * followed by a boolean.
 */
using System;
using System.IO;

namespace Devart.Data
{
  using System.Diagnostics;

  [DebuggerDisplay("{Name} = {Value}")]
  internal sealed class OptionEntry : EnumValue, ISerializableRecord
  {
    public string Name
    {
      get { return optionName; }
      set { optionName = value; }
    }

    public string Value
    {
      get { return optionValue; }
      set { optionValue = value; }
    }

    public bool IsDefault
    {
      get { return this.isDefault; }
      set { this.isDefault = value; }
    }

    public override bool Equals(object obj)
    {
      if (!(obj is OptionEntry))
        return false;

      OptionEntry o = (OptionEntry)obj;

      // Equality compares all three fields, the same fields that GetHashCode combines.
      return string.Equals(Name, o.Name) && string.Equals(Value, o.Value) && Equals(IsDefault, o.IsDefault);
    }

    /// <summary>
    /// Null strings contribute 0. For example, a null name, null value and IsDefault true give 0,
    /// then 0*31+0 = 0, then 0*31+1 = 1.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = Name != null ? Name.GetHashCode() : 0;
        hash = hash * 31 + (Value != null ? Value.GetHashCode() : 0);
        return hash * 31 + IsDefault.GetHashCode();
      }
    }
    
    /// <summary>
    /// Reads in the order SaveTo writes.
    /// </summary>
    public void LoadFrom(BinaryReader br)
    {
      Name = br.ReadString();

      Value = br.ReadString();

      IsDefault = br.ReadBoolean();
    }

    /// <summary>
    /// A null name or value is written as an empty string. After a round trip, such an entry no
    /// longer equals the original under Equals.
    /// </summary>
    public void SaveTo(BinaryWriter bw)
    {
      bw.Write(Name ?? string.Empty);

      bw.Write(Value ?? string.Empty);

      bw.Write(IsDefault);
    }

    private string optionName;
    private string optionValue;
    private bool isDefault;
  }
}

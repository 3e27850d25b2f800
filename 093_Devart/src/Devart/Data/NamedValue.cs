/*
 * A name and value pair with an active flag that can be compared, hashed, and written to or read
 * from a binary stream.
 */
using System;

namespace Devart.Data
{
  [System.Diagnostics.DebuggerDisplay("{Name} = {Value}")]
  internal sealed class NamedValue : EnumValue, IDataObject
  {
    private string name;
    private string valueName;
    private bool isActive;

    #region Properties
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public string Value
    {
      get { return valueName; }
      set { valueName = value; }
    }

    public bool IsActive
    {
      get { return isActive; }
      set { isActive = value; }
    }
    #endregion Properties


    #region ISchemaColumnRead
    public override bool Equals(object obj)
    {
      var column = obj as NamedValue;
      if (column == null)
        return false;

      return
          string.Equals(Name, column.Name) &&
          string.Equals(Value, column.Value) &&
          object.Equals(IsActive, column.IsActive);
    }

    public override int GetHashCode()
    {
      // Combines the fields compared in Equals.
      unchecked
      {
        int hash = Name != null ? Name.GetHashCode() : 0;
        // Multiplying by 31 before each add makes field order matter in the hash; unchecked lets
        // overflow wrap instead of throwing.
        hash = hash * 31 + (Value != null ? Value.GetHashCode() : 0);
        return hash * 31 + IsActive.GetHashCode();
      }
    }

    public void ReadFrom(System.IO.BinaryReader reader)
    {
      // Fields are read in the order WriteTo writes them: Name, Value, IsActive.
      Name = reader.ReadString();
      Value = reader.ReadString();
      IsActive = reader.ReadBoolean();
    }


    public void WriteTo(System.IO.BinaryWriter writer)
    {
      // Null strings are written as empty strings, so after a round trip they read back as empty,
      // not null.
      writer.Write(Name ?? string.Empty);
      writer.Write(Value ?? string.Empty);
      writer.Write(IsActive);
    }
    #endregion ISchemaColumnRead
  }
}

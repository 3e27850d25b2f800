using System;
using System.Xml.Serialization;
using System.IO;

namespace Devart.Data.Magento
{
  internal sealed class EntityColumn : ColumnDefinition
  {
    private string elementName;
    private string parentName;

    #region Ctor

    public EntityColumn()
    {
    }

    #endregion

    #region Public members

    // ColumnDefinition's flags under the schema's names, the ones ColumnMetadata reads
    // (ColumnDefinition.Metadata.cs), as the REST schema's ApiField names them; bpm and bps are
    // the name and primary key getters its query builder calls (the getters follow
    // ColumnDefinition's declaration order, see ApiField).
    internal bool Nullable { get { return IsIndexed; } set { IsIndexed = value; } }

    internal bool Required { get { return IsAutoIncrement; } set { IsAutoIncrement = value; } }

    internal bool IsKey { get { return IsPrimaryKey; } set { IsPrimaryKey = value; } }

    internal int NativeType { get { return Ordinal; } set { Ordinal = value; } }

    internal string bpm()
    {
      return Name;
    }

    internal bool bps()
    {
      return IsPrimaryKey;
    }

    internal string ElementName()
    {
      return elementName;
    }

    internal void SetElementName(string value)
    {
      elementName = value;
    }

    internal string ParentName()
    {
      return parentName;
    }

    internal void SetParentName(string value)
    {
      parentName = value;
    }

    /// <summary>
    /// Null and empty both mean no parent element, so a null name that reads back as empty after
    /// serialization keeps its meaning.
    /// </summary>
    internal bool HasParent()
    {
      return !String.IsNullOrEmpty(this.ParentName());
    }
    #endregion

    #region WCF methods

    /// <summary>
    /// Nulls are written as empty strings, since BinaryWriter cannot write a null string. The write
    /// order must match Read.
    /// </summary>
    public override void Write(BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(this.ElementName() == null ? String.Empty : this.ElementName());
      writer.Write(this.ParentName() == null ? String.Empty : this.ParentName());
    }

    public override void Read(BinaryReader reader)
    {
      base.Read(reader);
      this.SetElementName(reader.ReadString());
      this.SetParentName(reader.ReadString());
    }    

    #endregion
  }
}

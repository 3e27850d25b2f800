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

    // The element read and written (062's SOAP field calls it ApiName), and the flags as that
    // field sets them: Createable, Updateable, Filterable (cleared for arrays and the password),
    // HasDefault (the boolean columns), the enum flag and values (IsIdentity and Columns, as
    // ApiField's) and UniqueKeyName.
    internal string SourceName { get { return elementName; } set { elementName = value; } }

    internal bool Insertable { get { return IsFilterable; } set { IsFilterable = value; } }

    internal bool Updatable { get { return IsUpdatable; } set { IsUpdatable = value; } }

    internal bool Selectable { get { return IsSearchable; } set { IsSearchable = value; } }

    internal bool IsBoolean { get { return IsForeignKey; } set { IsForeignKey = value; } }

    internal bool IsEnum { get { return IsIdentity; } set { IsIdentity = value; } }

    internal EnumValueInfo[] Options { get { return Columns; } set { Columns = value; } }

    internal string UniqueConstraint { get { return KeyName; } set { KeyName = value; } }

    internal System.Data.DbType bqa()
    {
      return DbType;
    }

    internal int bqb()
    {
      return Ordinal;
    }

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

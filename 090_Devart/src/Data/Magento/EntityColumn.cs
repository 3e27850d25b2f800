using System;
using System.Xml.Serialization;
using System.IO;

namespace Devart.Data.Magento
{
  internal sealed class EntityColumn : PersistableBase
  {
    private string elementName;
    private string parentName;

    #region Ctor

    public EntityColumn()
    {
    }

    #endregion

    #region Public members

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
    /// order must match Deserialize.
    /// </summary>
    public override void Serialize(BinaryWriter writer)
    {
      base.Serialize(writer);
      writer.Write(this.ElementName() == null ? String.Empty : this.ElementName());
      writer.Write(this.ParentName() == null ? String.Empty : this.ParentName());
    }

    public override void Deserialize(BinaryReader reader)
    {
      base.Deserialize(reader);
      this.SetElementName(reader.ReadString());
      this.SetParentName(reader.ReadString());
    }    

    #endregion
  }
}

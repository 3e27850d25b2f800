using System;
using System.IO;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Binary layout is the base ColumnDefinition record followed by the Marketo fields, in the order
  /// Write writes them.
  /// </summary>
  internal sealed class MarketoFieldMetadata : ColumnDefinition
  {
    public string ApiName { get; set; }
    public string ApiInsertName { get; set; }
    public string ApiUpdateName { get; set; }
    public bool FlatSend { get; set; }

    /// <summary>
    /// For complex field types, name of the root object
    /// </summary>
    public string ParentName { get; set; }
    public string StructureType { get; set; }
    public string RelatedFkObject { get; set; }

    public bool VirtualFK => !string.IsNullOrEmpty(RelatedFkObject);
    public bool IsArrayType => NativeType == MarketoNativeType.Array;

    /// <summary>
    /// Stored in the base class's integer native-type slot, so it is saved and loaded by the base
    /// serializer.
    /// </summary>
    public MarketoNativeType NativeType { get { return (MarketoNativeType)base.Ordinal; } set { base.Ordinal = (int) value; } }
    public bool PageTokenParam { get; set; }
    public string FilterName { get; internal set; }
    public ContentReadMode ContentReadMode { get; internal set; }
    public SpecialUpdateQueryType SpecialUpdateQuery { get; set; }

    public bool UpdateOnInsert { get; set; }
    public bool RequiredForUpdate { get; set; }

    public bool IsComplex => !string.IsNullOrEmpty(ParentName);

    public MarketoFieldMetadata()
    {
      SpecialUpdateQuery = SpecialUpdateQueryType.None;
    }

    /// <summary>
    /// Must read in exactly the order Write writes, base record first; any change to one side
    /// needs the same change to the other.
    /// </summary>
    public override void Read(BinaryReader br)
    {
      base.Read(br);
      ApiName = br.ReadString();
      ApiInsertName = br.ReadString();
      ApiUpdateName = br.ReadString();
      ParentName = br.ReadString();
      StructureType = br.ReadString();
      RelatedFkObject = br.ReadString();
      PageTokenParam = br.ReadBoolean();
      FilterName = br.ReadString();
      ContentReadMode = (ContentReadMode)br.ReadInt32();
      SpecialUpdateQuery = (SpecialUpdateQueryType)br.ReadInt32();
      RequiredForUpdate = br.ReadBoolean();
      FlatSend = br.ReadBoolean();
    }

    /// <summary>
    /// Null strings are written as empty strings, so after a save and load null and empty cannot be
    /// told apart.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
      base.Write(bw);
      bw.Write(ApiName ?? string.Empty);
      bw.Write(ApiInsertName ?? string.Empty);
      bw.Write(ApiUpdateName ?? string.Empty);
      bw.Write(ParentName ?? string.Empty);
      bw.Write(StructureType ?? string.Empty);
      bw.Write(RelatedFkObject ?? string.Empty);
      bw.Write(PageTokenParam);
      bw.Write(FilterName ?? string.Empty);
      bw.Write((int)ContentReadMode);
      bw.Write((int)SpecialUpdateQuery);
      bw.Write(RequiredForUpdate);
      bw.Write(FlatSend);
    }

    /// <summary>
    /// Turns an empty string back into null, so optional names such as ParentName read back as null
    /// and IsComplex and VirtualFK stay false.
    /// </summary>
    private string ReadString(BinaryReader br)
    {
      var result = br.ReadString();
      if (string.IsNullOrEmpty(result))
        return null;
      return result;
    }
  }
}

/*
 * Field metadata for MailChimp columns that adds an API name, a parent field name, supported
 * filter operations and a list of custom-field list names, and carries them through binary
 * serialization after the base ColumnDefinition data.
 */
namespace Devart.Data.MailChimpV2
{
  using System;
  using Devart.Data.MailChimp;
  using System.Collections.Generic;
  using System.IO;

  internal sealed class MailChimpField : ColumnDefinition
  {
    internal string ApiName { get; set; }
    internal string ParentFieldName { get; set; }
    internal FilterOperation SupportedFilterOperation { get; set; }
    public List<string> CustomFieldLists { get; private set; }
    /// <summary>
    /// Null and empty both mean the field is not complex, which matches the empty string written
    /// for a null parent name.
    /// </summary>
    internal bool IsComplexType => !String.IsNullOrEmpty(ParentFieldName);

    public MailChimpField()
    {
      IsIndexed = true;
      IsSearchable = false;
      IsNullable = false;
      CustomFieldLists = new List<string>();
    }

    public override void Write(BinaryWriter writer)
    {
      base.Write(writer);
      writer.Write(ApiName ?? String.Empty);
      writer.Write(ParentFieldName ?? String.Empty);
      writer.Write((Int32)SupportedFilterOperation);
      if (CustomFieldLists == null)
      {
        // A null list is written as count -1, and Read must consume the fields in exactly this
        // order.
        writer.Write((Int32)(-1));
        return;
      }
      writer.Write(CustomFieldLists.Count);
      foreach (var item in CustomFieldLists)
        writer.Write(item);
    }

    public override void Read(BinaryReader reader)
    {
      base.Read(reader);
      ApiName = reader.ReadString();
      ParentFieldName = reader.ReadString();
      SupportedFilterOperation = (FilterOperation)reader.ReadInt32();
      var cnt = reader.ReadInt32();
      // For a count of zero or -1 no new list is created, so the constructor's list stays in
      // place, empty on a new instance.
      if (cnt > 0)
      {
        CustomFieldLists = new List<string>();
        for (int i = 0; i < cnt; i++)
          CustomFieldLists.Add(reader.ReadString());
      }
    }
  }
}

/*
 * Holds the metadata of one MailChimp field: its API names, parent field, supported filter
 * operations, update requirement and custom field lists. It saves these to a binary stream after
 * the base field data and loads them back. Write and Read must handle the values in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Devart.Common;
using Devart.Data.Utils;
using Devart.Data.MailChimp.Linq;

namespace Devart.Data.MailChimp {
  internal sealed class MailChimpMetadataField : MetadataField {

    private string apiName;
    private string returnApiName;
    private string parentFieldName;
    private bool requiredForUpdate;
    private MailChimpFieldSupportedFilterOperation supportedFilterOperation;
    private List<string> customFieldLists;

    /// <summary>
    /// New fields start nullable, neither filterable nor sortable, with an empty custom field list.
    /// </summary>
    public MailChimpMetadataField() {
      this.Nullable = true;
      this.Filterable = false;
      this.Sortable = false;
      this.CustomFieldLists = new List<string>();
    }

    internal string ApiName { get { return apiName; } set { apiName = value; } }
    internal string ReturningApiName { get { return returnApiName; } set { returnApiName = value; } }
    internal string ParentFieldName { get { return parentFieldName; } set { parentFieldName = value; } }
    public bool RequiredForUpdate { get { return requiredForUpdate; } set { requiredForUpdate = value; } }
    internal MailChimpFieldSupportedFilterOperation SupportedFilterOperation {
      get { return supportedFilterOperation; }
      // Any value other than None switches Filterable on, but None never switches it back off.
      set {
        if (value != MailChimpFieldSupportedFilterOperation.None) {
          Filterable = true;
        }
        supportedFilterOperation = value;
      }
    }

    public List<string> CustomFieldLists {
      get { return customFieldLists; }
      private set { customFieldLists = value; }
    }

    internal bool IsComplexType {
      get {
        return !string.IsNullOrEmpty(ParentFieldName);
      }
    }

    public override void Write(BinaryWriter writer) {
      base.Write(writer);
      // Null names are stored as empty strings, so Read returns them as empty rather than null;
      // IsComplexType treats both alike.
      writer.Write(ApiName ?? string.Empty);
      writer.Write(ReturningApiName ?? string.Empty);
      writer.Write(ParentFieldName ?? string.Empty);
      writer.Write((int)SupportedFilterOperation);
      writer.Write(RequiredForUpdate);
      // A count of -1 marks a missing list and 0 an empty one.
      if (CustomFieldLists == null) {
        writer.Write(-1);
      }
      else {
        writer.Write(CustomFieldLists.Count);
        foreach (string customFieldList in CustomFieldLists) {
          writer.Write(customFieldList);
        }
      }
    }

    public override void Read(BinaryReader reader) {
      base.Read(reader);
      ApiName = reader.ReadString();
      ReturningApiName = reader.ReadString();
      ParentFieldName = reader.ReadString();
      // Assigning through the property sets Filterable again after base.Read for any operation
      // other than None.
      SupportedFilterOperation= (MailChimpFieldSupportedFilterOperation)reader.ReadInt32();
      RequiredForUpdate= reader.ReadBoolean();
      var customFieldsCount = reader.ReadInt32();
      // A count of 0 or -1 adds nothing, so the object keeps whatever list it already holds, such
      // as the empty one from the constructor.
      if (customFieldsCount > 0) {
        CustomFieldLists = new List<string>();
        for (var i = 0; i < customFieldsCount; i++) {
          CustomFieldLists.Add(reader.ReadString());
        }

      }
    }
  }
}

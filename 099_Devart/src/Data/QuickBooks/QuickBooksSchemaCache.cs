/*
 * Builds the column definitions of QuickBooks entity objects and the relations between them. The
 * AddNative and AddMapped overloads fill in defaults and hand off to BuildMappedField, which sets
 * the API path, the type and the flags, then supplies default lengths. LinkObjectReferences
 * follows an object's own reference columns out to the objects they name. LinkLineItemReferences
 * instead scans all cached objects for columns that point back at it. Both rely on the "RefId" and
 * "LineItem" name suffixes and on names without an underscore. AddCustomFields reads the
 * connection's preferences, so these must already be loaded.
 */
using System;
using System.Data;
using System.Linq;

namespace Devart.Data.QuickBooks
{
  internal sealed partial class QuickBooksSchema : SchemaObjectCache
  {
    /// <summary>
    /// Pass addSyncToken as false for objects that should expose only the key. Both columns are
    /// read-only and default to "0".
    /// </summary>
    private void AddIdFields(EntityDefinition schemaObject, bool addSyncToken = true)
    {
      ApiField schemaField = (ApiField)schemaObject.AddField("Id");
      schemaField.ApiName = "Id";
      // Ordinal receives the numeric NativeType value, the same code that BuildMappedField later
      // compares against Reference and Attr.
      schemaField.Ordinal = (int)NativeType.String;
      schemaField.DbType = (GetNativeType(NativeType.String));
      schemaField.IsPrimaryKey = (true);
      schemaField.IsUnique = (true);
      schemaField.IsFilterable = (false);
      schemaField.IsUpdatable = (false);
      schemaField.Length = (36);
      schemaField.DefaultValue = "0";
      if (addSyncToken)
      {
        schemaField = (ApiField)schemaObject.AddField("SyncToken");
        schemaField.ApiName = "SyncToken";
        schemaField.Ordinal = (int)NativeType.String;
        schemaField.DbType = (GetNativeType(NativeType.String));
        schemaField.IsIndexed = (false);
        schemaField.IsSearchable = (false);
        schemaField.IsNullable = (false);
        schemaField.IsFilterable = (false);
        schemaField.IsUpdatable = (false);
        schemaField.Length = (20);
        schemaField.DefaultValue = "0";
      }
    }

    /// <summary>
    /// Both timestamps live under the MetaData node, so setting ParentNodes makes them complex
    /// columns. They are neither filterable nor updatable.
    /// </summary>
    private void AddMetaDataFields(EntityDefinition schemaObject)
    {
      ApiField schemaField = (ApiField)schemaObject.AddField("MetaData_CreateTime");
      schemaField.ApiName = "MetaData.CreateTime";
      schemaField.ParentFieldName = "MetaData";
      schemaField.ChildFieldName = "CreateTime";
      schemaField.ParentNodes = new []{"MetaData"};
      schemaField.Ordinal = (int)NativeType.Datetime;
      schemaField.DbType = (GetNativeType(NativeType.Datetime));
      schemaField.IsFilterable = (false);
      schemaField.IsUpdatable = (false);
 
      schemaField = (ApiField)schemaObject.AddField("MetaData_LastUpdatedTime");
      // LastUpdatedTime gets a dotted ApiName path like CreateTime.
      schemaField.ApiName = "MetaData.LastUpdatedTime";
      schemaField.ParentFieldName = "MetaData";
      schemaField.ChildFieldName = "LastUpdatedTime";
      schemaField.ParentNodes = new []{"MetaData"};
      schemaField.Ordinal = (int)NativeType.Datetime;
      schemaField.DbType = (GetNativeType(NativeType.Datetime));
      schemaField.IsFilterable = (false);
      schemaField.IsUpdatable = (false);
    }

    /// <summary>
    /// The column is returned so callers can adjust its flags per object. By default it is
    /// updatable and nullable but not filterable or searchable.
    /// </summary>
    private ApiField AddActiveField(EntityDefinition schemaObject)
    {
      ApiField schemaField = (ApiField)schemaObject.AddField("Active");
      schemaField.ApiName = "Active";
      schemaField.Ordinal = (int)NativeType.Boolean;
      schemaField.DbType = (GetNativeType(NativeType.Boolean));
      schemaField.IsFilterable = (false);
      schemaField.IsUpdatable = (true);
      schemaField.IsIndexed = (false);
      schemaField.IsNotNull = (false);
      schemaField.IsNullable = (true);
      schemaField.IsSearchable = (false);
      return schemaField;
    }

    /// <summary>
    /// Shortest of the field builders: it makes a scalar, non-array column whose API name equals
    /// its column name, with the ordering and filtering flags on.
    /// </summary>
    private ApiField AddNativeField(EntityDefinition schemaObject, string name, NativeType type, bool allowNull, int length = 0)
    {
      return AddNativeFieldFlagged(schemaObject, name, type, allowNull, false, length);
    }

    private ApiField AddNativeFieldFlagged(EntityDefinition schemaObject, string name, NativeType type, bool allowNull, bool arrayField, int length = 0)
    {
      return AddNativeFieldWithUpdate(schemaObject, name, type, allowNull, arrayField, true, true, length);
    }

    /// <summary>
    /// Every native builder ends here with empty parent and child names, so BuildMappedField leaves
    /// ParentNodes unset and the column is not complex.
    /// </summary>
    private ApiField AddNativeFieldWithUpdate(EntityDefinition schemaObject, string name, NativeType type, bool allowNull, bool arrayField, bool canOrder, bool canFilter, int length = 0)
    {
      return BuildMappedField(schemaObject, name, name, "", "", type, allowNull, arrayField, canOrder, canFilter, length);
    }

    /// <summary>
    /// For values nested under a parent path; parentFieldName may hold several levels separated by
    /// dots.
    /// </summary>
    private ApiField AddMappedField(EntityDefinition schemaObject, string name, string apiName, string parentFieldName, string childFieldName, NativeType type, bool allowNull, int length = 0)
    {
      return AddMappedFieldFlagged(schemaObject, name, apiName, parentFieldName, childFieldName, type, allowNull, false, length);
    }
    
    private ApiField AddMappedFieldFlagged(EntityDefinition schemaObject, string name, string apiName, string parentFieldName, string childFieldName, NativeType type, bool allowNull, bool arrayField, int length = 0)
    {
      return BuildMappedField(schemaObject, name, apiName, parentFieldName, childFieldName, type, allowNull, arrayField, true, true, length);
    }
    
    /// <summary>
    /// canOrder is stored in IsNullable, canFilter in IsSearchable and allowNull in IsIndexed, so
    /// callers must pass them in that sense.
    /// </summary>
    private ApiField BuildMappedField(EntityDefinition schemaObject, string name, string apiName, string parentFieldName, string childFieldName, NativeType type, bool allowNull, bool arrayField, bool canOrder, bool canFilter, int length = 0)
    {
      ApiField schemaField = (ApiField)schemaObject.AddField(name);
      schemaField.ApiName = apiName;
      schemaField.ParentFieldName = parentFieldName;
      schemaField.ChildFieldName = childFieldName;
      if (!string.IsNullOrEmpty(parentFieldName))
        schemaField.ParentNodes = parentFieldName.Split('.');
      schemaField.Ordinal = (int)type;
      schemaField.DbType = GetNativeType(type);
      schemaField.IsIndexed = allowNull;
      // IsNotNull (Computed) is worked out from IsUpdatable and IsEditable as they are at this point, before
      // the type and length are set below.
      schemaField.IsNotNull = !schemaField.IsUpdatable && !schemaField.IsEditable;
      // An array column is never updatable and can be filtered only when allowNull is true,
      // whereas a scalar column is always filterable.
      schemaField.IsFilterable = !arrayField || allowNull;
      schemaField.IsUpdatable = !arrayField;
      schemaField.IsNullable = canOrder;
      schemaField.IsSearchable = canFilter;
      schemaField.Length = length;
      // Only NativeType.Double maps to Decimal in GetNativeType, so every Double column gets scale
      // 4 and precision 22.
      if (schemaField.DbType == DbType.Decimal)
      {
        schemaField.Scale = 4;
        schemaField.Precision = 22;
      }
      // A zero length, whether passed or defaulted, is replaced only for Reference columns (36)
      // and Attr columns (100); every other type keeps 0.
      if (schemaField.Length == 0)
        if (schemaField.Ordinal == (int)NativeType.Reference)
          schemaField.Length = 36;
        else if (schemaField.Ordinal == (int)NativeType.Attr)
          schemaField.Length = 100;

      return schemaField;
    }

    /// <summary>
    /// Adds a key from each outgoing reference field of schemaObject to the Id of the object it
    /// names. A field qualifies when it is a Reference whose name ends in "RefId" and has no
    /// underscore, or when it is the parent-id column of a line-item table.
    /// </summary>
    private void LinkObjectReferences(QuickBooksSchema schemaCache, EntityDefinition schemaObject)
    {
      ColumnMetadata schemaField;
      ISchemaProvider referencedObject;
      string relatedTableName = "";
      // For "InvoiceLineItem", the text before the first "LineItem" gives the parent-id column
      // "InvoiceId"; any other object gets an empty name here.
      if (schemaObject.Name.EndsWith("LineItem"))
        relatedTableName = schemaObject.Name.Substring(0, schemaObject.Name.IndexOf("LineItem")) + "Id";
      else relatedTableName = "";
      foreach (ColumnMetadata psField in schemaObject.Fields)
      {
        if ((psField.NativeType == (int)NativeType.Reference && psField.Name.EndsWith("RefId") && !psField.Name.Contains("_")) || psField.Name == relatedTableName)
        {
          // Currency references never get a key here.
          if (psField.Name == "CurrencyRefId")
          {
            continue;
          }

          schemaField = psField;
          // For ordinary objects, the five-character "RefId" suffix is cut, so "CustomerRefId"
          // gives "Customer". In a line-item object only two characters are cut, so "InvoiceId"
          // gives "Invoice". The choice follows the object, not which condition matched the field.
          string objectname = relatedTableName == "" ? psField.Name.Substring(0, psField.Name.Length - 5) : psField.Name.Substring(0, psField.Name.Length - 2);
          string refObjectName = objectname;

          // Maps a reference prefix to the object it points at: "Parent" points back to this
          // object and the account roles point to Account. For the prefixes listed last, continue
          // moves on to the next field, so they get no key.
          switch(refObjectName)
          {
            case  "Parent":
              refObjectName = schemaObject.Name;
              break;
            case  "SalesTerm":
              refObjectName = "Term";
              break;
            case  "IncomeAccount":
            case  "ExpenseAccount":
            case  "APAccount":
            case  "DepositToAccount":
            case  "ARAccount":
            case  "AssetAccount":
            case  "CashBackAccount":
            case  "FromAccount":
            case  "ToAccount":
              refObjectName = "Account";
              break;
            case  "Agency":
              refObjectName = "TaxAgency";
              break;
            case  "DefaultTaxcode":
            case  "SalesTaxCode":
            case  "PurchaseTaxCode":
              refObjectName = "TaxCode";
              break;
            case  "TaxReturnLine":
            case  "ShipMethod":
            case  "Entity":
            case  "RemitTo":
              continue;
          }
          // The key is named after the unmapped prefix, so "IncomeAccountRefId" and
          // "ExpenseAccountRefId" get separate keys that both target the Id of Account.
          referencedObject = schemaCache.GetColumn(refObjectName);
          var sc = schemaObject.AddUniqueKey(objectname);
          sc.ReferencedTable = schemaField;
          sc.ParentColumn = referencedObject.Name;
          sc.ReferencedColumn = "Id";
        }
      }
    }

    /// <summary>
    /// Works from the other side: it scans every object in the cache for fields that point at
    /// schemaObject and adds an index for each match, named after the referencing object.
    /// </summary>
    private void LinkLineItemReferences(SchemaObjectCache schemaCache, EntityDefinition schemaObject)
    {
      ColumnMetadata[] fields = null;
      string referenceName = schemaObject.Name + "RefId";
      string relatedTableName = "";

      foreach (ISchemaProvider so in schemaCache.GetNames())
      {
        // On the object itself only ParentRefId counts, which gives the self-relation that the
        // "Parent" case produces in LinkObjectReferences.
        if (so.Name == schemaObject.Name)
        {
          fields = so.Fields.Where(IsRelatedField).ToArray();
        }
        else
        {
          // Every line-item table is checked for the column named schemaObject's name plus "Id",
          // such as "InvoiceId" when linking Invoice. The reference fields of that table are not
          // examined in this branch.
          if (so.Name.EndsWith("LineItem"))
            relatedTableName = schemaObject.Name + "Id";
          else
            relatedTableName = "";

          if (!string.IsNullOrEmpty(relatedTableName))
          {
            fields = so.Fields.Where(x => x.Name == relatedTableName).ToArray();
          }
          else
          {
            // Account and Term match by suffix, so for Account a name such as "IncomeAccountRefId"
            // counts, and for Term "SalesTermRefId" counts. Other objects need the exact
            // "<Name>RefId" name.
            if (schemaObject.Name == "Account" || schemaObject.Name == "Term")
              fields = so.Fields.Where(x => x.NativeType == (int)NativeType.Reference && (!x.Name.Contains("_") && x.Name.EndsWith(referenceName))).ToArray();
            else
              fields = so.Fields.Where(x => x.NativeType == (int)NativeType.Reference && (!x.Name.Contains("_") && x.Name == referenceName)).ToArray();
          }
        }

        // fields is reassigned in every branch, so matches never carry over from one object to the
        // next; one index is added per matching field.
        if (fields != null && fields.Length > 0)
        {
          foreach (var field in fields)
          {
            var sc = schemaObject.AddIndex(so.Name);
            sc.ReferencedTable = schemaObject.GetTable("Id");
            sc.ParentColumn = so.Name;
            sc.ReferencedColumn = field.Name;
          }
        }
      }
    }

    /// <summary>
    /// The preferences are loaded by ResetConnection when the connection opens. The five sales
    /// documents take the sales custom fields and PurchaseOrder takes the purchase ones; other
    /// objects get none.
    /// </summary>
    private void AddCustomFields(EntityDefinition so)
    {
      if (so.Name == "Invoice" || so.Name == "SalesReceipt" || so.Name == "RefundReceipt" || so.Name == "CreditMemo" || so.Name == "Estimate")
      {
        foreach (Preferences.CustomFieldDefinition field in connection.GetPreferences().SalesCustomFields())
        {
          // A definition with Id "1" and Name "Color" yields the column "SalesCustom1_Color". The
          // API name is then reset to the plain definition name, and the id is kept in
          // CustomFieldId.
          var schemaField = AddNativeFieldFlagged(so, "SalesCustom" + field.Id + "_" + field.Name, NativeType.String, false, false, 0);
          schemaField.ApiName = field.Name;
          schemaField.IsCustomField = true;
          schemaField.CustomFieldId = field.Id;
          schemaField.Length = 31;
          schemaField.IsNullable = false;
          schemaField.IsFilterable = false;
          schemaField.IsSearchable = false;
        }
      }
      else if (so.Name == "PurchaseOrder")
      {
        foreach (Preferences.CustomFieldDefinition field in connection.GetPreferences().PurchaseCustomFields())
        {
          var schemaField = AddNativeFieldFlagged(so, "PurchaseCustom" + field.Id + "_" + field.Name, NativeType.String, false, false, 0);
          schemaField.ApiName = field.Name;
          schemaField.IsCustomField = true;
          schemaField.CustomFieldId = field.Id;
          schemaField.Length = 31;
          schemaField.IsNullable = false;
          schemaField.IsFilterable = false;
          schemaField.IsSearchable = false;
        }
      }
    }

    /// <summary>
    /// Splits a comma list and drops empty entries, so "A,,B" gives the two values A and B, each
    /// with Name equal to Value. IsIdentity is set and the list stored only when at least one value
    /// remains, and a null list throws.
    /// </summary>
    private void SetAllowedValues(ColumnDefinition column, string fields)
    {
      string[] fieldsArray = fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      if (fieldsArray.Length > 0)
      {
        NamedValue[] qpField = new NamedValue[fieldsArray.Length];
        for (int j = 0; j < fieldsArray.Length; j++)
        {
          qpField[j] = new NamedValue();
          qpField[j].Name = fieldsArray[j];
          qpField[j].Value = fieldsArray[j];
        }

        column.IsIdentity = true;
        column.Columns = qpField;
      }
    }

    /// <summary>
    /// The GetNativeType method.
    /// </summary>
    /// <param name="nativeType">Native QuickBooks type.</param>
    /// <returns>DbType value.</returns>
    private static DbType GetNativeType(NativeType nativeType)
    {
      // Double becomes Decimal, which BuildMappedField gives a fixed scale and precision, while
      // reference, attribute, array and enum values are carried as strings. Any other NativeType
      // throws NotSupportedException.
      switch (nativeType)
      {
        case NativeType.String:
          return DbType.String;
        case NativeType.Boolean:
          return DbType.Boolean;
        case NativeType.Date:
          return DbType.Date;
        case NativeType.Datetime:
          return DbType.DateTime;
        case NativeType.Integer:
          return DbType.Int32;
        case NativeType.Double:
          return DbType.Decimal;
        case NativeType.Reference:
        case NativeType.Attr:
        case NativeType.Array:
          return DbType.String;
        case NativeType.Enum:
          return DbType.String;
      }
      throw new NotSupportedException(string.Format("Unexpected Native QuickBooks type '{0}'.", nativeType));
    }
    
    /// <summary>
    /// The IsRelatedField method.
    /// </summary>
    /// <param name="field"><b>Field</b> class object.</param>
    /// <returns>True if the field has reference type and can be related; otherwise false.</returns>
    private static bool IsRelatedField(ColumnMetadata field)
    {
      // Only a Reference field named "ParentRefId" qualifies; LinkLineItemReferences applies this
      // test to the object's own fields.
      if (field.NativeType == (int)NativeType.Reference)
        return field.Name == "ParentRefId";
      return false;
    }

  }
}

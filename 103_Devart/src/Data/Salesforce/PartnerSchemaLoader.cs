/*
 * Builds the cached Salesforce object schema from partner-API describe calls. PopulateObjects
 * makes one DescribeGlobal call and registers each returned object with its capability flags.
 * PopulateObject later describes a single object and fills its columns through MapFields, then its
 * child relationships through MapTables. MapFields converts each field's type with MapType, packs
 * its boolean attributes with MapFieldAttributes and stores picklist entries. GetMetadataTypes
 * reads the enumerated fields of a known object back out as option lists.
 */
namespace Devart.Data.Salesforce
{
  using System;
  using System.Collections.Generic;
  using System.Security.Cryptography;
  using System.Runtime.Serialization.Json;
  using System.Xml.Serialization;
  using System.ServiceModel;
  using System.Data;
  using System.Data.Common;

  using Devart.Data.Internal.PartnerService;

  internal sealed class PartnerSchemaLoader : SchemaObjectCache, IMetadataProvider
  {
    internal PartnerSchemaLoader(ISalesforceClient serviceAgent, INameMapper connection, bool fetchCustomFields)
      : base(connection)
    {
      this.fetchCustomFields = fetchCustomFields;
      this.agent = serviceAgent;
    }

    /// <summary>
    /// Returns one entry per field that has enumerated values. Fields with an empty EnumValues are
    /// skipped, so an object without picklists yields an empty array. A NativeType of 2 marks a
    /// multi-select list, and any NativeType other than 1 or 2 is reported as a combobox.
    /// </summary>
    public EnumFieldInfo[] GetMetadataTypes(string tabSetName)
    {
      ISchemaProvider table = GetColumn(tabSetName);

      List<EnumFieldInfo> result = new List<EnumFieldInfo>();

      foreach (ColumnMetadata field in table.Fields)
      {
        if (field.EnumValues.Length > 0)
          result.Add(new EnumFieldInfo { Name = field.Name, IsMultiPicklist = field.NativeType == 2, IsCombobox = field.NativeType != 1 && field.NativeType != 2, Values = Map(field.EnumValues) });
      }

      return result.ToArray();
    }

    /// <summary>
    /// A single DescribeGlobal call lists every object, and each one is added by name. Field
    /// details are left to PopulateObject.
    /// </summary>
    protected override void PopulateObjects()
    {
      DescribeGlobalResult mdGlobal = agent.DescribeGlobal();
      foreach (DescribeGlobalSObjectResult objectResult in mdGlobal.sobjects)
      {
        EntityDefinition currentMapObject = AddObject(objectResult.name);
        currentMapObject.IsHidden = objectResult.custom;
        currentMapObject.IsSelectable = objectResult.queryable;
        currentMapObject.IsUpdatable = objectResult.createable;
        currentMapObject.IsInsertable = objectResult.updateable;
        currentMapObject.IsDeletable = objectResult.deletable;
      }
    }

    /// <summary>
    /// Both mappings work from the same single DescribeObject result: fields are mapped first, then
    /// child relationships.
    /// </summary>
    protected override void PopulateObject(EntityDefinition dbObject)
    {
      DescribeSObjectResult mdTable = agent.DescribeObject(dbObject.Name);
      MapFields(dbObject, mdTable);
      MapTables(dbObject, mdTable);
    }

    /// <summary>
    /// Copies enum entries into options one to one and keeps their order, so an empty input gives
    /// an empty array. The cast to NamedValue throws InvalidCastException for an entry of any other
    /// type. Every option is marked enabled.
    /// </summary>
    private KeyValueOptions[] Map(EnumValueInfo[] values)
    {
      KeyValueOptions[] result = new KeyValueOptions[values.Length];
      for (int i = 0; i < result.Length; i++)
      {
        result[i] = new KeyValueOptions {
             Key = values[i].Name, Value = values[i].Value, IsDefault = ((NamedValue)values[i]).Flag, IsEnabled = true 
        };
      }
      return result;
    }

    private void MapFields(EntityDefinition dbObject, DescribeSObjectResult mdTable)
    {

      bool isSite = ("Site").Equals(dbObject.Name);
      foreach (Devart.Data.Internal.PartnerService.Field mdField in mdTable.fields)
      {
        // Names are upper-cased before the lookup, so the skip list matches regardless of case.
        // With fetchCustomFields false, a field named CreatedDate gets no column at all.
        if (!fetchCustomFields && customFields.Contains(mdField.name.ToUpper()))
          continue;

        ColumnDefinition dbObjField = dbObject.AddField(mdField.name);
        dbObjField.Name = mdField.name;
        dbObjField.DefaultValue = mdField.defaultValueFormula;
        dbObjField.Ordinal = (int)mdField.type;
        dbObjField.DbType = MapType(mdField.type);
        dbObjField.IsForeignKey = mdField.defaultedOnCreate;
        // Because of operator precedence, this is true when the field is calculated or when its
        // name is LastModifiedById, LastModifiedDate or SystemModstamp, compared
        // case-insensitively.
        dbObjField.IsNotNull = mdField.calculated | mdField.name.ToUpper() == "LASTMODIFIEDBYID" || mdField.name.ToUpper() == "LASTMODIFIEDDATE" || mdField.name.ToUpper() == "SYSTEMMODSTAMP";
        dbObjField.IsReadOnly = mdField.custom;
        dbObjField.IsIndexed = mdField.nillable;
        dbObjField.IsUnique = mdField.unique;
        dbObjField.IsPrimaryKey = mdField.type == fieldType.id;
        dbObjField.Length = mdField.length;
        dbObjField.Precision = mdField.precision;
        dbObjField.Scale = mdField.scale;
        // The packed attribute flags from MapFieldAttributes are stored in Size as an int.
        dbObjField.Size = (int) MapFieldAttributes(mdField);
        dbObjField.IsFilterable = mdField.createable;
        dbObjField.IsUpdatable = mdField.updateable;
        dbObjField.IsNullable = mdField.sortable;
        dbObjField.IsSearchable = mdField.filterable;
        dbObjField.IsSortable = mdField.groupable;
        // This value is derived from four properties set above, so it must stay after them. It is
        // true only when IsFilterable is set and IsIndexed, IsNotNull and IsForeignKey are all
        // false.
        dbObjField.IsAutoIncrement = dbObjField.IsFilterable && !dbObjField.IsIndexed && !dbObjField.IsNotNull && !dbObjField.IsForeignKey;
        // On the Site object, two int fields get Double instead of the Int32 that MapType returns.
        // Other int fields keep Int32.
        if (isSite && mdField.type == fieldType.@int)
        {
          if ("DailyBandwidthUsed".Equals(dbObjField.Name) || "DailyRequestTimeUsed".Equals(dbObjField.Name))
            dbObjField.DbType = DbType.Double;
        }
        if (dbObject.Name == "EntityDefinition" && (dbObjField.Name == "PluralLabel" || dbObjField.Name == "Label" || dbObjField.Name == "MasterLabel"))
        {
          dbObjField.Length = 255;
        }
        // These per-object overrides run after the generic assignments, so they replace them. For
        // example, Order's AccountId gets IsAutoIncrement true whatever value was derived above.
        if (dbObject.Name == "Publisher" && dbObjField.Name == "DurableId")
          dbObjField.IsPrimaryKey = true;
        if (dbObject.Name == "Order" && dbObjField.Name == "AccountId")
          dbObjField.IsAutoIncrement = true;

        // Picklist-like fields get a length of at least 255: a reported length of 40 becomes 255,
        // while 1000 stays 1000.
        if (mdField.type == fieldType.multipicklist ||
          mdField.type == fieldType.picklist || mdField.type == fieldType.combobox)
        {
          dbObjField.Length = Math.Max(255, dbObjField.Length);
          if (mdField.picklistValues != null)
          {
            // Single-choice lists (picklist and combobox) set IsIdentity, and multi-select lists
            // set IsExported, so exactly one of the two is true.
            dbObjField.IsIdentity = mdField.type != fieldType.multipicklist;
            dbObjField.IsExported = mdField.type == fieldType.multipicklist;
            dbObjField.Columns = new EnumValueInfo[mdField.picklistValues.Length];
            for (int i = 0; i < mdField.picklistValues.Length; i++)
            {
              PicklistEntry enumKeyValuePair = mdField.picklistValues[i];
              // Each entry uses the picklist value string as both Name and Value, and the entry's
              // defaultValue becomes its Flag.
              NamedValue field = new NamedValue();
              field.Name = enumKeyValuePair.value;
              field.Value = enumKeyValuePair.value;
              field.Flag = enumKeyValuePair.defaultValue;
              dbObjField.Columns[i] = field;
            }
          }
        }

        // A reference field produces a relationship only when it has a relationship name and at
        // least one target object. Otherwise it stays a plain column.
        if (mdField.type == fieldType.reference)
        {
          if (!string.IsNullOrEmpty(mdField.relationshipName))
          {
            if (mdField.referenceTo != null && mdField.referenceTo.Length > 0)
            {
              ForeignKeyInfo dbTable = dbObject.AddUniqueKey(mdField.relationshipName);
              dbTable.Suffix = mdField.relationshipName;
              dbTable.CascadeUpdate = mdField.namePointing;
              dbTable.CascadeDelete = true;
              dbTable.ReferencedTable = dbObjField;
              // With namePointing, the parent column is Name and KeyColumns lists every target.
              // Otherwise the first target is the parent column. For example, with referenceTo of
              // Account and Contact and namePointing true, ParentColumn is Name and KeyColumns
              // holds both.
              dbTable.ParentColumn = dbTable.CascadeUpdate ? "Name" : mdField.referenceTo[0];
              dbTable.ReferencedColumn = "Id";
              if (dbTable.CascadeUpdate)
                dbTable.KeyColumns = mdField.referenceTo;
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds one entry per named child relationship and links the child object and its field to
    /// whatever GetTable returns for Id. A null or empty list adds nothing.
    /// </summary>
    private void MapTables(EntityDefinition dbObject, DescribeSObjectResult mdTable)
    {
      if (mdTable.childRelationships != null && mdTable.childRelationships.Length > 0)
      {
        foreach (ChildRelationship mdRelation in mdTable.childRelationships)
        {
          if (!string.IsNullOrEmpty(mdRelation.relationshipName))
          {
            ForeignKeyInfo relChild = dbObject.AddIndex(mdRelation.relationshipName);
            relChild.Suffix = mdRelation.relationshipName;
            relChild.ReferencedTable = dbObject.GetTable("Id");
            relChild.CascadeDelete = mdRelation.cascadeDelete;
            relChild.ParentColumn = mdRelation.childSObject;
            relChild.ReferencedColumn = mdRelation.field;
          }
        }
      }
    }

    /// <summary>
    /// Currency, double and percent all map to Double. Id, and every type not listed such as
    /// reference or picklist, falls back to String.
    /// </summary>
    private static System.Data.DbType MapType(fieldType type)
    {
      switch (type)
      {
        case fieldType.@base64:
          return DbType.Binary;
        case fieldType.boolean:
          return DbType.Boolean;
        case fieldType.currency:
        case fieldType.@double:
        case fieldType.percent:
          return DbType.Double;
        case fieldType.date:
          return DbType.Date;
        case fieldType.time:
          return DbType.Time;
        case fieldType.datetime:
          return DbType.DateTime;
        case fieldType.id:
          return DbType.String;
        case fieldType.@int:
          return DbType.Int32;
        default:
          return DbType.String;
      }
    }

    /// <summary>
    /// Each true boolean on the field ORs in its own FeatureFlags member, so independent attributes
    /// combine into one value. A field with none of them set returns Value0.
    /// </summary>
    private static FeatureFlags MapFieldAttributes(Devart.Data.Internal.PartnerService.Field mdField)
    {
      FeatureFlags fieldAttributes = FeatureFlags.Value0;
      if (mdField.autoNumber) fieldAttributes |= FeatureFlags.Value1;
      if (mdField.calculated) fieldAttributes |= FeatureFlags.Value2;
      if (mdField.cascadeDelete) fieldAttributes |= FeatureFlags.Value4;
      if (mdField.caseSensitive) fieldAttributes |= FeatureFlags.Value8;
      if (mdField.createable) fieldAttributes |= FeatureFlags.Value16;
      if (mdField.custom) fieldAttributes |= FeatureFlags.Value32;
      if (mdField.defaultedOnCreate) fieldAttributes |= FeatureFlags.Value64;
      if (mdField.dependentPicklist) fieldAttributes |= FeatureFlags.Value128;
      if (mdField.deprecatedAndHidden) fieldAttributes |= FeatureFlags.Value256;
      if (mdField.displayLocationInDecimal) fieldAttributes |= FeatureFlags.Value512;
      if (mdField.externalId) fieldAttributes |= FeatureFlags.Value1024;
      if (mdField.filterable) fieldAttributes |= FeatureFlags.Value2048;
      if (mdField.groupable) fieldAttributes |= FeatureFlags.Value4096;
      if (mdField.htmlFormatted) fieldAttributes |= FeatureFlags.Value8192;
      if (mdField.idLookup) fieldAttributes |= FeatureFlags.Value16384;
      if (mdField.nameField) fieldAttributes |= FeatureFlags.Value32768;
      if (mdField.namePointing) fieldAttributes |= FeatureFlags.Value65536;
      if (mdField.nillable) fieldAttributes |= FeatureFlags.Value131072;
      if (mdField.permissionable) fieldAttributes |= FeatureFlags.Value262144;
      if (mdField.restrictedDelete) fieldAttributes |= FeatureFlags.Value524288;
      if (mdField.restrictedPicklist) fieldAttributes |= FeatureFlags.Value1048576;
      if (mdField.sortable) fieldAttributes |= FeatureFlags.Value2097152;
      if (mdField.unique) fieldAttributes |= FeatureFlags.Value4194304;
      if (mdField.updateable) fieldAttributes |= FeatureFlags.Value8388608;
      if (mdField.writeRequiresMasterRead) fieldAttributes |= FeatureFlags.Value16777216;
      
      return fieldAttributes;
    }

    /// <summary>
    /// The names are stored upper-case to match the upper-cased lookup in MapFields. The set is
    /// static and shared by all instances.
    /// </summary>
    private static HashSet<string> customFields = new HashSet<string> { "CREATEDBYID", "CREATEDDATE", "LASTMODIFIEDBYID", "LASTMODIFIEDDATE", "SYSTEMMODSTAMP", "MASTERRECORDID" };

    /// <summary>
    /// When this is false, MapFields gives no column to any field named in customFields.
    /// </summary>
    private bool fetchCustomFields;

    private ISalesforceClient agent;
  }
}

/*
 * Fills the Marketo metadata cache. PopulateObjects registers each standard entity named by
 * EntityMetadataCatalog, plus one hidden entry per custom object the connection lists.
 * PopulateObject later fills a single entry's fields. Custom-object descriptions are fetched once
 * into customObjects, keyed by display name, so registration and later field loading share one
 * dictionary. Field details come from ReadCustomObjects, DescribeObject or DescribeCustomObject,
 * chosen by the entry's Category, and are turned into field flags by ApplyDescription or
 * ApplyCustomObject. Both of those use ToDbType to turn Marketo data types into DbType values.
 */
using Devart.Common;
using Devart.Data.Marketo.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.Data.Marketo
{
    /// <summary>
    /// Object cache for the service: standard objects come from EntityMetadataCatalog, custom objects from
    /// the connection, and fields load lazily per object.
    /// </summary>
    internal sealed class MarketoObjectStore : SchemaObjectCache
    {
        private MarketoConnection2 connection;

        /// <summary>
        /// This stays null until first needed. After LoadCustomObjects creates it, PopulateObjects
        /// and PopulateObject both reuse it without calling ListCustomObjects again.
        /// </summary>
        private Dictionary<string, CustomObjMeta> customObjects;

        internal MarketoObjectStore(MarketoConnection2 connection, INameMapper storage) : base(storage)
        {
            this.connection = connection;
        }

        protected override EntityDefinition CreateDefinition()
        {
            return new MarketoObject(this);
        }

        public MarketoObject GetObject2(string objectName)
        {
            return (MarketoObject)this.GetColumn(objectName);
        }

        protected override void PopulateObjects()
        {
            // Standard entities get their schema from the catalog right away. Their fields and
            // indexes wait until PopulateObject runs.
            foreach (string name in EntityMetadataCatalog.AllEntityNames)
            {
                EntityDefinition record = this.AddObject(name);
                EntityMetadataCatalog.DefineEntitySchema((MarketoObject)record);
            }

            // Errors while listing or adding custom objects are swallowed so that the standard
            // entities registered above stay available. For example, a repeated display name makes
            // Dictionary.Add throw, and then no custom object is added in this call.
            try
            {
                if (this.customObjects is null)
                    this.LoadCustomObjects();
                foreach (var pair in this.customObjects)
                {
                    var customObject = (MarketoObject)this.AddObject(pair.Key);
                    // IsHidden marks the entry as a custom object for PopulateObject. Category
                    // LoadMode.d sends its later field loading to DescribeCustomObject.
                    customObject.IsHidden = true;
                    customObject.Category = LoadMode.d;
                }
            }
            catch
            {
            }
        }

        private void LoadCustomObjects()
        {
            this.customObjects = new Dictionary<string, CustomObjMeta>();
            // Keys are display names, not API names. Two objects sharing a display name make Add
            // throw ArgumentException.
            foreach (CustomObjMeta meta in this.connection.ListCustomObjects())
                this.customObjects.Add(meta.displayName, meta);
        }

        private void ApplyDescription(MarketoObject obj, IEnumerable<DescribeResponse> descriptions)
        {
            foreach (DescribeResponse description in descriptions)
            {
                // Entries without a rest part are skipped and add no field.
                if (description.rest is object)
                {
                    MarketoFieldMetadata field;
                    // When obj.HasTable reports the display name, the field returned by FindField
                    // is updated in place instead of a second field being added.
                    if (obj.HasTable(description.displayName))
                    {
                        field = obj.FindField(description.displayName);
                    }
                    else
                    {
                        field = (MarketoFieldMetadata)obj.AddField(description.displayName);
                    }

                    field.ApiName = description.rest.name;
                    MarketoNativeType nativeType;
                    // Enum.Parse ignores case, so "datetime" matches DateTime. An unknown or null
                    // dataType throws and falls back to String.
                    try
                    {
                        nativeType = (MarketoNativeType)Enum.Parse(typeof(MarketoNativeType), description.dataType, true);
                    }
                    catch
                    {
                        nativeType = MarketoNativeType.String;
                    }

                    ((ColumnDefinition)field).a(ToDbType(nativeType));
                    // The key is found by name alone: a field whose name lowercases to "id" is the
                    // primary key, whatever Marketo reports.
                    field.IsPrimaryKey = field.Name.ToLower() == "id";
                    field.IsAutoIncrement = false;
                    field.IsReadOnly = false;
                    field.IsNotNull = false;
                    // Every non-key field is flagged as indexed. For example, "Id" with readOnly
                    // false gives IsPrimaryKey true, IsIndexed false, IsFilterable false and
                    // IsUpdatable false.
                    field.IsIndexed = !field.IsPrimaryKey;
                    field.IsUnique = false;
                    field.IsForeignKey = false;
                    field.IsNullable = false;
                    field.IsSearchable = false;
                    field.IsSortable = false;
                    field.IsFilterable = !description.rest.readOnly && !field.IsPrimaryKey;
                    field.IsUpdatable = !description.rest.readOnly && !field.IsPrimaryKey;
                    field.IsExported = false;
                    field.IsSystem = false;
                    field.IsIdentity = false;
                    // A positive reported length goes to the int overload of a. Otherwise String
                    // fields get 2000, and other types get no length call at all.
                    if (description.length > 0)
                    {
                        ((ColumnDefinition)field).a(description.length);
                    }
                    else if (field.DbType == DbType.String)
                    {
                        ((ColumnDefinition)field).a(2000);
                    }

                    // For exactly "Leads" with bulk extract on, only createdAt and id are
                    // searchable and Tags are ignored. In every other case, IsSearchable was just
                    // set to false, so the OR below equals whether obj.Tags contains the ApiName.
                    if (obj.Name() == "Leads" && this.connection.ToConnectionOptions().get_UseBulkExtract())
                    {
                        field.IsSearchable = field.ApiName == "createdAt" || field.ApiName == "id";
                    }
                    else if (obj.Tags is object)
                    {
                        field.IsSearchable = field.IsSearchable | obj.Tags.Contains(field.ApiName);
                    }
                }
            }
        }

        private void ApplyCustomObject(MarketoObject obj, CustomObjMeta meta)
        {
            // Only hidden entries are renamed and get object-level flags. The name becomes the
            // display name while SourceName keeps the API name; for example, display "Car" with
            // name "car_c" gives Name "Car" and SourceName "car_c".
            if (obj.IsHidden)
            {
                obj.Name(meta.displayName);
                obj.SourceName = meta.name;
                obj.FieldKind = AccessMode.b;
                obj.IsSortable = true;
                obj.IsInsertable = true;
                obj.IsUpdatable = true;
                obj.IsSelectable = true;
                obj.Multiplicity = SpecialUpdateQueryType.h;
                obj.ReverseMultiplicity = SpecialUpdateQueryType.h;
            }

            if (meta.fields is object)
            {
                // Unlike ApplyDescription, there is no check for an existing field with the same
                // display name before AddField.
                foreach (CustomObjFields fieldMeta in meta.fields)
                {
                    var field = obj.AddField(fieldMeta.displayName) as MarketoFieldMetadata;
                    field.ApiName = fieldMeta.name;
                    // Unlike ApplyDescription, a dataType that Enum.Parse cannot match is not
                    // caught here. The exception leaves PopulateObject.
                    MarketoNativeType nativeType = (MarketoNativeType)Enum.Parse(typeof(MarketoNativeType), fieldMeta.dataType, true);
                    ((ColumnDefinition)field).a(ToDbType(nativeType));
                    // String, Email, Text and Url take the reported length, or 0 when none is
                    // sent. Every other type passes -1 to the int overload of a.
                    switch (nativeType)
                    {
                        case MarketoNativeType.String:
                        case MarketoNativeType.Email:
                        case MarketoNativeType.Text:
                        case MarketoNativeType.Url:
                            {
                                int? length = fieldMeta.length;
                                ((ColumnDefinition)field).a(length.HasValue ? length.GetValueOrDefault() : 0);
                                break;
                            }

                        default:
                            {
                                ((ColumnDefinition)field).a(-1);
                                break;
                            }
                    }

                    // The key is the field whose API name equals meta.idField. The comparison uses
                    // ==, so the case must match exactly.
                    bool isIdField = meta.idField == fieldMeta.name;
                    field.IsPrimaryKey = isIdField;
                    field.IsAutoIncrement = false;
                    field.IsReadOnly = false;
                    field.IsNotNull = false;
                    field.IsIndexed = !field.IsPrimaryKey;
                    // Dedupe fields are marked unique and then unindexed. As a result no field
                    // leaves this method with both IsUnique and IsIndexed set.
                    field.IsUnique = meta.dedupeFields.Contains(fieldMeta.name);
                    if (field.IsUnique)
                        field.IsIndexed = false;
                    field.IsForeignKey = false;
                    field.IsNullable = false;
                    field.IsSearchable = false;
                    field.IsSortable = false;
                    // Filtering follows updateable, so non-updateable custom fields are neither
                    // filterable nor updatable.
                    field.IsFilterable = fieldMeta.updateable;
                    field.IsUpdatable = fieldMeta.updateable;
                    field.IsExported = false;
                    field.IsSystem = false;
                    field.IsIdentity = false;
                    // searchableFields is a list of groups, and a field is searchable if its
                    // ApiName appears in any group. For example,
                    // [["email"],["firstName","lastName"]] marks all three fields.
                    if (meta.searchableFields is object)
                    {
                        foreach (string[] searchGroup in meta.searchableFields)
                        {
                            foreach (string searchField in searchGroup)
                            {
                                if (field.ApiName == searchField)
                                    field.IsSearchable = true;
                            }
                        }
                    }
                }
            }
        }

        protected override void PopulateObject(EntityDefinition definition)
        {
            var obj = (MarketoObject)definition;
            // Hidden entries first get their cached custom-object description. The dictionary is
            // keyed by display name, so obj.Name() has to match one, or the indexer throws
            // KeyNotFoundException.
            if (obj.IsHidden)
            {
                if (this.customObjects is null)
                    this.LoadCustomObjects();
                this.ApplyCustomObject(obj, this.customObjects[obj.Name()]);
            }
            else
            {
                EntityMetadataCatalog.DefineEntityIndexes(obj);
            }

            // Category then picks a per-object source. A hidden entry added by PopulateObjects has
            // LoadMode.d, so it goes through ApplyCustomObject both from the cache above and from
            // DescribeCustomObject below.
            switch (obj.Category)
            {
                case LoadMode.b:
                    {
                        IEnumerable<CustomObjMeta> metas = this.connection.ReadCustomObjects(obj);
                        // The result is applied only when something comes back. Single throws
                        // InvalidOperationException if more than one description is returned.
                        if (metas.Count() > 0)
                        {
                            this.ApplyCustomObject(obj, metas.Single());
                        }

                        break;
                    }

                case LoadMode.c:
                    {
                        IEnumerable<DescribeResponse> descriptions = this.connection.DescribeObject(obj);
                        this.ApplyDescription(obj, descriptions);
                        break;
                    }

                case LoadMode.d:
                    {
                        // First throws InvalidOperationException when DescribeCustomObject returns
                        // nothing.
                        CustomObjMeta meta = this.connection.DescribeCustomObject(obj).First();
                        this.ApplyCustomObject(obj, meta);
                        break;
                    }
            }

            // This runs after every source, so RestrictFieldsToAllowedNames sees all added fields.
            // The name switch after it is case-sensitive, so only exactly "Leads" and
            // "OpportunityRoles" get their extra rules.
            EntityMetadataCatalog.RestrictFieldsToAllowedNames(obj);
            switch (obj.Name())
            {
                case "Leads":
                    {
                        EntityMetadataCatalog.ApplyLeadAttributeRules(obj);
                        break;
                    }

                case "OpportunityRoles":
                    {
                        EntityMetadataCatalog.ApplyOpportunityRoleRules(obj);
                        break;
                    }
            }
        }

        /// <summary>
        /// Currency and Float both become Double, Integer and Score become Int32, BinaryContent
        /// becomes Binary, and Boolean, Date and DateTime get their own DbType. Every other listed
        /// type, Percent included, becomes String. An enum value not listed throws
        /// NotSupportedException carrying the value's name.
        /// </summary>
        internal static DbType ToDbType(MarketoNativeType nativeType)
        {
            switch (nativeType)
            {
                case MarketoNativeType.Boolean:
                    {
                        return DbType.Boolean;
                    }

                case MarketoNativeType.Currency:
                    {
                        return DbType.Double;
                    }

                case MarketoNativeType.Date:
                    {
                        return DbType.Date;
                    }

                case MarketoNativeType.DateTime:
                    {
                        return DbType.DateTime;
                    }

                case MarketoNativeType.Email:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Float:
                    {
                        return DbType.Double;
                    }

                case MarketoNativeType.Integer:
                    {
                        return DbType.Int32;
                    }

                case MarketoNativeType.Phone:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.String:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Text:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Url:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Reference:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Array:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Formula:
                case MarketoNativeType.Percent:
                case MarketoNativeType.Textarea:
                    {
                        return DbType.String;
                    }

                case MarketoNativeType.Score:
                    {
                        return DbType.Int32;
                    }

                case MarketoNativeType.BinaryContent:
                    {
                        return DbType.Binary;
                    }

                case MarketoNativeType.StringContent:
                    {
                        return DbType.String;
                    }
            }

            throw new NotSupportedException(nativeType.ToString());
        }
    }
}

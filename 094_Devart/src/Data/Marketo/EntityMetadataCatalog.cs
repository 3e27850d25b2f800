/*
 * Builds the table and column metadata that presents Marketo resources as tables.
 * DefineEntitySchema sends each entity name to a Configure method, which sets the entity's
 * endpoint URLs, paging, parent table and write permissions. DefineEntityIndexes sends the same
 * name to a Define method, which adds the entity's columns and relations. Every Add helper funnels
 * through AddField, which reads the entity's IsUpdatable and IsInsertable at the moment of the
 * call, so an entity's Configure step must run before its columns are added for those permissions
 * to shape the column flags. Nested tables are tied by name to an array column of a container
 * table, and relations are stored as named keys on the table that owns the field. The public Apply
 * and Restrict methods adjust fields an entity already holds, and the static constructor fills the
 * entity name list and the per-entity sets of API field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Holds no per-entity state. Every method changes only the MarketoObject it receives, that
  /// object's fields, and the keys added to it through AddUniqueKey and AddIndex. The only shared
  /// data are AllEntityNames and AllowedFieldNames, which are filled once by the static
  /// constructor.
  /// </summary>
  internal static class EntityMetadataCatalog
  {
    /// <summary>
    /// Size limits for kinds of columns. MaxLength equals int.MaxValue, the size used by
    /// AddArrayField and by long text columns such as Content, NewValue and PrimaryAttributeValue.
    /// The other limits equal the literal sizes passed below, for example 100 for names, 2000 for
    /// descriptions, 4096 for URLs and 64 for statuses and folder types.
    /// </summary>
    private const int MaxLength = 2147483647;
    private const int NameLength = 100;
    private const int DescriptionLength = 2000;
    private const int TypeLength = 64;
    private const int UrlLength = 4096;
    private const int StatusLength = 64;
    private const int DataTypeLength = 255;
    private const int MimeTypeLength = 255;
    private const int EmailLength = 255;
    private const int UserIdLength = 255;
    private const int ErrorCodeLength = 64;
    /// <summary>
    /// Entity names, each equal to its constant's name without the Resource suffix. Public and
    /// private constants alike have a matching case label in DefineEntitySchema, which compares
    /// against entity.Name.
    /// </summary>
    public const string LeadsResource = "Leads";
    public const string PartitionsResource = "Partitions";
    public const string ListsResource = "Lists";
    public const string ListMembersResource = "ListMembers";
    public const string CampaignsResource = "Campaigns";
    public const string ActivitiesResource = "Activities";
    public const string ActivityTypesResource = "ActivityTypes";
    public const string LeadChangesResource = "LeadChanges";
    public const string DeletedLeadsResource = "DeletedLeads";
    public const string FoldersResource = "Folders";
    public const string FolderContentsResource = "FolderContents";
    public const string FilesResource = "Files";
    public const string TokensResource = "Tokens";
    public const string FoldersAndProgramsResource = "FoldersAndPrograms";
    public const string EmailTemplatesResource = "EmailTemplates";
    private const string ApprovedEmailTemplatesResource = "ApprovedEmailTemplates";
    public const string DraftEmailTemplatesResource = "DraftEmailTemplates";
    public const string EmailsResource = "Emails";
    public const string DraftEmailsResource = "DraftEmails";
    public const string ApprovedEmailsResource = "ApprovedEmails";
    private const string ApprovedEmailContentsResource = "ApprovedEmailContents";
    public const string DraftEmailContentsResource = "DraftEmailContents";
    public const string SnippetsResource = "Snippets";
    public const string ApprovedSnippetsResource = "ApprovedSnippets";
    public const string DraftSnippetsResource = "DraftSnippets";
    private const string ApprovedSnippetDynamicContentsResource = "ApprovedSnippetDynamicContents";
    private const string DraftSnippetDynamicContentsResource = "DraftSnippetDynamicContents";
    private const string ApprovedSegmentationsResource = "ApprovedSegmentations";
    private const string DraftSegmentationsResource = "DraftSegmentations";
    private const string ApprovedSegmentsResource = "ApprovedSegments";
    private const string DraftSegmentsResource = "DraftSegments";
    public const string LandingPageTemplatesResource = "LandingPageTemplates";
    public const string LandingPagesResource = "LandingPages";
    public const string DraftLandingPagesResource = "DraftLandingPages";
    public const string ApprovedLandingPagesResource = "ApprovedLandingPages";
    public const string DraftLandingPageContentsResource = "DraftLandingPageContents";
    public const string ApprovedLandingPageContentsResource = "ApprovedLandingPageContents";
    public const string ProgramsResource = "Programs";
    private const string ChannelsResource = "Channels";
    private const string TagsResource = "Tags";
    public const string OpportunitiesResource = "Opportunities";
    public const string OpportunityRolesResource = "OpportunityRoles";
    public const string CompaniesResource = "Companies";
    public const string SalesPersonsResource = "SalesPersons";
    private const string DailyUsagesResource = "DailyUsages";
    private const string DailyErrorsResource = "DailyErrors";
    private const string LastSevenDaysErrorsResource = "LastSevenDaysErrors";
    private const string LastSevenDaysUsagesResource = "LastSevenDaysUsages";
    private const string ChannelProgressionStatusesResource = "ChannelProgressionStatuses";
    private const string LastSevenDaysUsageDetailsResource = "LastSevenDaysUsageDetails";
    private const string LastSevenDaysErrorDetailsResource = "LastSevenDaysErrorDetails";
    public const string ActivityAttributesResource = "ActivityAttributes";
    public const string ActivityTypeAttributesResource = "ActivityTypeAttributes";
    private const string DailyUsageDetailsResource = "DailyUsageDetails";
    private const string LeadChangeFieldsResource = "LeadChangeFields";
    private const string LeadChangeAttributesResource = "LeadChangeAttributes";
    private const string DailyErrorDetailsResource = "DailyErrorDetails";
    private const string ProgramTagsResource = "ProgramTags";
    private const string ProgramCostsResource = "ProgramCosts";
    /// <summary>
    /// Holds 57 entity names in a fixed order, filled by the static constructor. Every entry has a
    /// case in DefineEntitySchema, so an entity named from this list never reaches that method's
    /// NotImplementedException branch.
    /// </summary>
    public static readonly string[] AllEntityNames;
    /// <summary>
    /// Maps an entity name to the API field names that RestrictFieldsToAllowedNames marks. Lookups
    /// use the default string comparer, so they are exact and case-sensitive: "leads" would not
    /// match "Leads". Entities absent from the map are left unchanged by that method.
    /// </summary>
    private static readonly Dictionary<string, HashSet<string>> AllowedFieldNames;

    /// <summary>
    /// Creates a column through entity.AddField and sets its flags from the arguments, combined
    /// with the entity's permissions as they stand at this call. The result is cast with as, so if
    /// entity.AddField returns another type the cast yields null and the next assignment throws
    /// NullReferenceException. Worked example: on an entity with IsUpdatable true and IsInsertable
    /// false, passing isRequired true and isNotNull true gives IsFilterable true and IsUpdatable
    /// false. The wrappers below start from the field returned here and then change its flags
    /// further.
    /// </summary>
    private static MarketoFieldMetadata AddField(MarketoObject entity, string name, string apiName, MarketoNativeType nativeType, int size = -1, bool isSystem = true, bool isRequired = true, bool isNotNull = true, string filterName = null, bool isEnabled = false)
    {
      MarketoFieldMetadata field = entity.AddField(name) as MarketoFieldMetadata;
      // The flags stand under ColumnDefinition's names, paired with 094's by position: IsEnabled = IsAutoIncrement (Required), IsSystem = IsIndexed (Nullable),
      // IsAutoIncrement = IsSearchable, IsRequired = IsFilterable (Createable), IsNotNull = IsUpdatable (Updateable), IsDefault = HasDefault (a DML key).
      field.ApiName = apiName;
      field.NativeType = nativeType;
      // DbType is derived here from the nativeType argument by MarketoObjectStore.ToDbType, so it
      // matches the native type passed into this call.
      field.DbType = MarketoObjectStore.ToDbType(nativeType);
      field.Size = size;
      field.IsIndexed = isSystem;
      // Every column starts not nullable. Only AddNestedField and AddNestedForeignKeyField change
      // this afterwards, from their isIndexed argument.
      field.IsNullable = false;
      field.IsAutoIncrement = isEnabled;
      // When isEnabled is true, IsIndexed is cleared, so a column returned from here is never both
      // indexed and auto-increment. Wrappers that set IsAutoIncrement afterwards do not get this
      // clearing.
      if (field.IsAutoIncrement)
        field.IsIndexed = false;
      // Searchable starts false. AddKeyField, AddForeignKeyField and the two nested helpers set it
      // again afterwards.
      field.IsSearchable = false;
      // The filter name is stored as given, null by default. Callers pass names such as "id",
      // "leadIds", "activityTypeIds" or "status".
      field.FilterName = filterName;
      // A column can be filterable only if the entity is updatable, and updatable only if the
      // entity is insertable. Both are read from the entity now, so permissions set on the entity
      // later do not reach columns already added. DefinePartitionColumns clears the entity flags
      // first, so its Name column ends neither filterable nor updatable even though it passes true
      // for both.
      field.IsFilterable = isRequired && entity.IsUpdatable;
      field.IsUpdatable = isNotNull && entity.IsInsertable;
      // Every field starts with ContentReadMode.Default. Helpers that need another mode must assign it
      // after this call, or it is reset.
      field.ContentReadMode = ContentReadMode.Default;
      return field;
    }

    /// <summary>
    /// Adds a column as AddField does, then clears update, filter and auto-increment, whatever the
    /// arguments say. FilterName survives, so read-only Status columns keep their "status" filter
    /// name. IsIndexed keeps the value AddField left: isSystem, or false when isEnabled was true,
    /// because clearing IsAutoIncrement here does not restore it.
    /// </summary>
    private static MarketoFieldMetadata AddReadOnlyField(MarketoObject entity, string name, string apiName, MarketoNativeType nativeType, int size = -1, bool isSystem = true, bool isRequired = true, bool isNotNull = true, string filterName = null, bool isEnabled = false)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, isRequired, isNotNull, filterName, isEnabled);
      field.IsUpdatable = false;
      field.IsFilterable = false;
      field.IsAutoIncrement = false;
      return field;
    }

    /// <summary>
    /// Timestamps are DateTime columns of size -1 and read-only. AddCreatedAtField and
    /// AddUpdatedAtField supply the column names "Created At" and "Updated At" and the API names
    /// createdAt and updatedAt.
    /// </summary>
    private static MarketoFieldMetadata AddTimestampField(MarketoObject entity, string name, string apiName)
    {
      return AddReadOnlyField(entity, name, apiName, MarketoNativeType.DateTime, -1, true, true, true, null, false);
    }

    private static MarketoFieldMetadata AddCreatedAtField(MarketoObject entity)
    {
      return AddTimestampField(entity, "Created At", "createdAt");
    }

    private static MarketoFieldMetadata AddUpdatedAtField(MarketoObject entity)
    {
      return AddTimestampField(entity, "Updated At", "updatedAt");
    }

    /// <summary>
    /// Required and not-null are always requested here, still subject to the entity gate in
    /// AddField. The read mode has to be set after AddField, because AddField resets it to
    /// ContentReadMode.Default.
    /// </summary>
    private static MarketoFieldMetadata AddContentField(MarketoObject entity, string name, string apiName, ContentReadMode readMode, MarketoNativeType nativeType = MarketoNativeType.BinaryContent, int size = -1, bool isSystem = true)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, true, true, null, false);
      field.ContentReadMode = readMode;
      return field;
    }

    /// <summary>
    /// Adds a DateTime column marked PageTokenParam. Its filter and update flags still follow the
    /// entity gates, because true is passed for both. DefineActivityColumns uses it for
    /// ActivityDate, while DefineDeletedLeadColumns and DefineLeadChangeColumns build the same
    /// flags by hand.
    /// </summary>
    private static MarketoFieldMetadata AddPageTokenField(MarketoObject entity, string name, string apiName)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, MarketoNativeType.DateTime, -1, true, true, true, null, false);
      field.PageTokenParam = true;
      return field;
    }

    /// <summary>
    /// Marks the column as primary key and makes it neither filterable, updatable nor indexed,
    /// regardless of the entity. Its searchable flag ends equal to entity.IsUpdatable, because that
    /// is the last assignment. So keys on tables whose update right is off, such as Partitions or
    /// an already configured Lists, are not searchable. filterName is kept; Campaigns and Lists
    /// pass "id".
    /// </summary>
    private static MarketoFieldMetadata AddKeyField(MarketoObject entity, string name, string apiName, MarketoNativeType nativeType, int size = -1, bool isSystem = true, string filterName = null)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, true, true, filterName, false);
      field.IsPrimaryKey = true;
      field.IsSearchable = true;
      field.IsFilterable = false;
      field.IsUpdatable = false;
      field.IsIndexed = false;
      field.IsSearchable = entity.IsUpdatable;
      return field;
    }

    /// <summary>
    /// Adds a column that names relatedEntity in RelatedFkObject and is always searchable. By
    /// default it then records a relation to relatedEntity.relatedField through AddRelation. With
    /// addRelation false, as for the usage and error date columns, only RelatedFkObject is set and
    /// no key is added to the entity.
    /// </summary>
    private static MarketoFieldMetadata AddForeignKeyField(MarketoObject entity, string name, string apiName, string relatedEntity, string relatedField, MarketoNativeType nativeType, int size = -1, bool isSystem = true, bool relationFlag = false, bool addRelation = true)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, true, true, null, false);
      field.RelatedFkObject = relatedEntity;
      field.IsSearchable = true;
      if (addRelation)
        AddRelation(field, relatedEntity, relatedField, relationFlag);
      return field;
    }

    /// <summary>
    /// Adds a column read from property apiName inside the object parentName, for example Folder_Id
    /// from folder.value. AddField receives null and false for filterName and isEnabled, which are
    /// applied afterwards, so AddField never clears IsIndexed here. For example, Programs'
    /// Folder_Id passes isSystem and isEnabled true and ends both indexed and auto-increment. The
    /// isIndexed argument sets IsNullable, isAutoIncrement sets IsSearchable, and apiInsertName is
    /// stored in ApiInsertName, such as "id" for Folder_Id.
    /// </summary>
    private static MarketoFieldMetadata AddNestedField(MarketoObject entity, string name, string parentName, string apiName, MarketoNativeType nativeType, int size = -1, bool isSystem = true, bool isAutoIncrement = false, bool isIndexed = false, string apiInsertName = null, string filterName = null, bool isRequired = true, bool isNotNull = true, bool isEnabled = false)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, isRequired, isNotNull, null, false);
      field.ApiName = apiName;
      field.ApiInsertName = apiInsertName;
      field.ParentName = parentName;
      field.IsNullable = isIndexed;
      field.IsSearchable = isAutoIncrement;
      field.FilterName = filterName;
      field.IsAutoIncrement = isEnabled;
      return field;
    }

    /// <summary>
    /// Nested form of AddForeignKeyField. parentName, IsNullable from isIndexed and IsSearchable
    /// from isAutoIncrement are handled as in AddNestedField; RelatedFkObject names relatedEntity,
    /// and a relation is added unless addRelation is false. Unlike AddForeignKeyField, searchable
    /// is not forced true. FilterName and IsAutoIncrement are left to the caller, which
    /// DefineFolderContentColumns and DefineTokenColumns set afterwards.
    /// </summary>
    private static MarketoFieldMetadata AddNestedForeignKeyField(MarketoObject entity, string name, string parentName, string apiName, string relatedEntity, string relatedField, MarketoNativeType nativeType, int size = -1, bool isSystem = true, bool isAutoIncrement = false, bool isIndexed = false, string apiInsertName = null, bool relationFlag = false, bool isRequired = true, bool isNotNull = true, bool addRelation = true)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, nativeType, size, isSystem, isRequired, isNotNull, null, false);
      field.ApiInsertName = apiInsertName;
      field.ParentName = parentName;
      field.IsNullable = isIndexed;
      field.IsSearchable = isAutoIncrement;
      field.RelatedFkObject = relatedEntity;
      if (addRelation)
        AddRelation(field, relatedEntity, relatedField, relationFlag);
      return field;
    }

    /// <summary>
    /// Records a link from this field to relatedEntity.relatedField as a unique key on the field's
    /// own table. The key is named Table_RelatedEntity_RelatedField, with spaces removed from the
    /// field part. Example: on an entity named Leads, relatedField "External Sales Person Id" gives
    /// Leads_SalesPersons_ExternalSalesPersonId. One field may get several relations, one per call,
    /// as the folder parent columns do for Folders and Programs. If field.Table is not an
    /// EntityDefinition, the cast yields null and reading entity.Name throws.
    /// </summary>
    private static ForeignKeyInfo AddRelation(MarketoFieldMetadata field, string relatedEntity, string relatedField, bool relationFlag = false)
    {
      EntityDefinition entity = field.Table as EntityDefinition;
      string relationName = string.Concat(entity.Name, "_", relatedEntity, "_", relatedField.Replace(" ", string.Empty));
      ForeignKeyInfo relation = entity.AddUniqueKey(relationName);
      // The three key properties hold these roles: ReferencedTable holds the field itself,
      // ParentColumn the related entity name, and ReferencedColumn the related field name.
      relation.ReferencedTable = field;
      relation.ParentColumn = relatedEntity;
      relation.ReferencedColumn = relatedField;
      relation.CascadeUpdate = relationFlag; // IKey.Polymorphic: set where a field points at two tables (Folders or Programs)
      return relation;
    }

    /// <summary>
    /// Records the reverse direction, from a key field to a child table's column, using AddIndex
    /// instead of AddUniqueKey. The name is Table_ChildEntity with no column part, for example
    /// Programs_ProgramTags. So two calls from one table to the same child produce the same name,
    /// as the two Folders links to FolderContents do.
    /// </summary>
    private static ForeignKeyInfo AddChildRelation(MarketoFieldMetadata field, string childEntity, string childField, bool relationFlag = false)
    {
      EntityDefinition entity = field.Table as EntityDefinition;
      string relationName = entity.Name + "_" + childEntity;
      ForeignKeyInfo relation = entity.AddIndex(relationName);
      relation.ReferencedTable = field;
      relation.ParentColumn = childEntity;
      relation.ReferencedColumn = childField;
      relation.CascadeUpdate = relationFlag; // IKey.Polymorphic: set where a field points at two tables (Folders or Programs)
      return relation;
    }

    /// <summary>
    /// Arrays get MarketoNativeType.Array, size int.MaxValue and AddField's defaults for the flags.
    /// structureType names the table that describes one element. For example, Programs' Tags names
    /// ProgramTags, which ConfigureNestedEntity ties back to Programs and its tags array. Callers
    /// that want another read mode assign ContentReadMode on the returned field, as Programs does.
    /// </summary>
    private static MarketoFieldMetadata AddArrayField(MarketoObject entity, string name, string apiName, string structureType = null, bool reservedFlag1 = false, bool reservedFlag2 = false)
    {
      MarketoFieldMetadata field = AddField(entity, name, apiName, MarketoNativeType.Array, int.MaxValue, true, true, true, null, false);
      field.StructureType = structureType;
      return field;
    }

    /// <summary>
    /// Copies the endpoint settings onto the entity. url goes to SourceName, itemUrl to SourceKey,
    /// the load mode to Category, the paging mode to Update, the limit to Priority, the parent
    /// table to ParentName, the access mode to FieldKind, and the insert and update query types to
    /// Multiplicity and ReverseMultiplicity. Relative URLs such as "content", "tokens", "segments"
    /// or "leads" are always paired with a parent table. IsInsertable, IsUpdatable and IsDeletable
    /// are not touched, so callers may set them before or after this call.
    /// </summary>
    private static void ConfigureEndpoint(MarketoObject entity, string url, string itemUrl = null, LoadMode pagingMode = LoadMode.Default, int limit = -1, PagingMode limitMode = PagingMode.None, string parentEntity = null, SpecialUpdateQueryType insertQueryType = SpecialUpdateQueryType.h, SpecialUpdateQueryType updateQueryType = SpecialUpdateQueryType.h, AccessMode assetKind = AccessMode.b)
    {
      // A negative limit is rejected only together with PagingMode.OffsetPaging. Every PagingMode.OffsetPaging caller
      // passes 100 or 200.
      if (limit < 0 && limitMode == PagingMode.OffsetPaging)
        throw new NotImplementedException("Wrong limit settings");
      entity.SourceName = url;
      entity.SourceKey = itemUrl;
      // The entity is synced exactly when an item URL is given: Programs passes asset/v1/program
      // and gets true, SalesPersons passes null and gets false. ConfigureLandingPageContents and
      // ConfigureEmailContents overwrite this result afterwards.
      entity.IsSynced = !string.IsNullOrEmpty(itemUrl);
      entity.Category = pagingMode;
      entity.ParentName = parentEntity;
      entity.FieldKind = assetKind;
      entity.Update = limitMode;
      entity.Priority = limit;
      entity.Multiplicity = insertQueryType;
      entity.ReverseMultiplicity = updateQueryType;
    }

    /// <summary>
    /// Ties a table that has no endpoint of its own to the containerField array of containerEntity.
    /// Both values must be non-empty or this throws. Every table configured here gets false for e,
    /// d and f and PagingMode.None.
    /// </summary>
    private static void ConfigureNestedEntity(MarketoObject entity, string containerEntity, string containerField)
    {
      if (string.IsNullOrEmpty(containerEntity) || string.IsNullOrEmpty(containerField))
        throw new Exception("containerEntity && containerField should not be null");
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      // The container table and array names are stored in Label and Description.
      // ConfigureActivityTypeAttributes fills the same two properties by hand, for a table that
      // also has its own endpoint. No endpoint property is set here, so SourceName, Priority and
      // the rest keep what the entity already holds.
      entity.Label = containerEntity;
      entity.Description = containerField;
      entity.Update = PagingMode.None;
    }

    /// <summary>
    /// Dispatches on the entity name to the endpoint configuration. Several names share one
    /// configurator that differs only by ApprovalState: Parameter for the plain name, Approved and
    /// Draft for the others. The case labels are literals, not the constants above, so renaming a constant
    /// does not change dispatch. An unknown name throws NotImplementedException.
    /// </summary>
    internal static void DefineEntitySchema(MarketoObject entity)
    {
      switch (entity.Name)
      {
        case "Leads":
          ConfigureLeads(entity);
          return;
        case "Partitions":
          ConfigurePartitions(entity);
          return;
        case "Lists":
          ConfigureLists(entity);
          return;
        case "ListMembers":
          ConfigureListMembers(entity);
          return;
        case "Campaigns":
          ConfigureCampaigns(entity);
          return;
        case "Activities":
          ConfigureActivities(entity);
          return;
        case "ActivityTypes":
          ConfigureActivityTypes(entity);
          return;
        case "LeadChanges":
          ConfigureLeadChanges(entity);
          return;
        case "LeadChangeFields":
          ConfigureLeadChangeFields(entity);
          return;
        case "LeadChangeAttributes":
          ConfigureLeadChangeAttributes(entity);
          return;
        case "DeletedLeads":
          ConfigureDeletedLeads(entity);
          return;
        case "Folders":
          // Folders and FoldersAndPrograms share ConfigureFolders and DefineFolderColumns. The
          // true flag makes FoldersAndPrograms read-only, not sortable and IsSystem.
          ConfigureFolders(entity, false);
          return;
        case "FolderContents":
          ConfigureFolderContents(entity);
          return;
        case "Files":
          ConfigureFiles(entity);
          return;
        case "Tokens":
          ConfigureTokens(entity);
          return;
        case "FoldersAndPrograms":
          ConfigureFolders(entity, true);
          return;
        case "EmailTemplates":
          ConfigureEmailTemplates(entity, ApprovalState.Parameter);
          return;
        case "ApprovedEmailTemplates":
          ConfigureEmailTemplates(entity, ApprovalState.Approved);
          return;
        case "DraftEmailTemplates":
          ConfigureEmailTemplates(entity, ApprovalState.Draft);
          return;
        case "Emails":
          ConfigureEmails(entity, ApprovalState.Parameter);
          return;
        case "DraftEmails":
          ConfigureEmails(entity, ApprovalState.Draft);
          return;
        case "ApprovedEmails":
          ConfigureEmails(entity, ApprovalState.Approved);
          return;
        case "ApprovedEmailContents":
          // The email content, snippet dynamic content, segmentation and segment tables pass a
          // bool, true for the Draft table, instead of an ApprovalState.
          ConfigureEmailContents(entity, false);
          return;
        case "DraftEmailContents":
          ConfigureEmailContents(entity, true);
          return;
        case "Snippets":
          ConfigureSnippets(entity, ApprovalState.Parameter);
          return;
        case "ApprovedSnippets":
          ConfigureSnippets(entity, ApprovalState.Approved);
          return;
        case "DraftSnippets":
          ConfigureSnippets(entity, ApprovalState.Draft);
          return;
        case "ApprovedSnippetDynamicContents":
          ConfigureSnippetDynamicContents(entity, false);
          return;
        case "DraftSnippetDynamicContents":
          ConfigureSnippetDynamicContents(entity, true);
          return;
        case "ApprovedSegmentations":
          ConfigureSegmentations(entity, false);
          return;
        case "DraftSegmentations":
          ConfigureSegmentations(entity, true);
          return;
        case "ApprovedSegments":
          ConfigureSegments(entity, false);
          return;
        case "DraftSegments":
          ConfigureSegments(entity, true);
          return;
        case "LandingPageTemplates":
          ConfigureLandingPageTemplates(entity);
          return;
        case "LandingPages":
          ConfigureLandingPages(entity, ApprovalState.Parameter);
          return;
        case "DraftLandingPages":
          ConfigureLandingPages(entity, ApprovalState.Draft);
          return;
        case "ApprovedLandingPages":
          ConfigureLandingPages(entity, ApprovalState.Approved);
          return;
        case "DraftLandingPageContents":
          // Landing page contents come only in Draft and Approved forms; no Parameter variant is
          // dispatched for them.
          ConfigureLandingPageContents(entity, ApprovalState.Draft);
          return;
        case "ApprovedLandingPageContents":
          ConfigureLandingPageContents(entity, ApprovalState.Approved);
          return;
        case "Programs":
          ConfigurePrograms(entity);
          return;
        case "ProgramTags":
          ConfigureProgramTags(entity);
          return;
        case "ProgramCosts":
          ConfigureProgramCosts(entity);
          return;
        case "Channels":
          ConfigureChannels(entity);
          return;
        case "ChannelProgressionStatuses":
          ConfigureChannelProgressionStatuses(entity);
          return;
        case "Tags":
          ConfigureTags(entity);
          return;
        case "Opportunities":
          ConfigureOpportunities(entity);
          return;
        case "OpportunityRoles":
          ConfigureOpportunityRoles(entity);
          return;
        case "Companies":
          ConfigureCompanies(entity);
          return;
        case "SalesPersons":
          ConfigureSalesPersons(entity);
          return;
        case "DailyUsages":
          ConfigureDailyUsages(entity);
          return;
        case "LastSevenDaysUsages":
          ConfigureLastSevenDaysUsages(entity);
          return;
        case "LastSevenDaysUsageDetails":
          ConfigureLastSevenDaysUsageDetails(entity);
          return;
        case "DailyErrors":
          ConfigureDailyErrors(entity);
          return;
        case "LastSevenDaysErrors":
          ConfigureLastSevenDaysErrors(entity);
          return;
        case "LastSevenDaysErrorDetails":
          ConfigureLastSevenDaysErrorDetails(entity);
          return;
        case "ActivityAttributes":
          ConfigureActivityAttributes(entity);
          return;
        case "ActivityTypeAttributes":
          ConfigureActivityTypeAttributes(entity);
          return;
        case "DailyUsageDetails":
          ConfigureDailyUsageDetails(entity);
          return;
        case "DailyErrorDetails":
          ConfigureDailyErrorDetails(entity);
          return;
        default:
          throw new NotImplementedException("No Metadata for " + entity.Name);
      }
    }

    /// <summary>
    /// Adds each entity's columns and relations. Unlike DefineEntitySchema, it returns without
    /// error for names that have no case, which covers Opportunities, OpportunityRoles, Companies
    /// and SalesPersons: nothing is added for them here. The plain, Approved and Draft variants of
    /// email templates, emails, snippets and landing pages share one column builder with no state
    /// argument. Their columns therefore differ only through the entity permissions the
    /// configurator set, which AddField reads.
    /// </summary>
    internal static void DefineEntityIndexes(MarketoObject entity)
    {
      switch (entity.Name)
      {
        default:
          return;
        case "Leads":
          DefineLeadColumns(entity);
          return;
        case "Partitions":
          DefinePartitionColumns(entity);
          return;
        case "Lists":
          DefineListColumns(entity);
          return;
        case "ListMembers":
          DefineListMemberColumns(entity);
          return;
        case "Campaigns":
          DefineCampaignColumns(entity);
          return;
        case "Activities":
          DefineActivityColumns(entity);
          return;
        case "ActivityTypes":
          DefineActivityTypeColumns(entity);
          return;
        case "LeadChanges":
          DefineLeadChangeColumns(entity);
          return;
        case "LeadChangeFields":
          DefineLeadChangeFieldColumns(entity);
          return;
        case "LeadChangeAttributes":
          DefineLeadChangeAttributeColumns(entity);
          return;
        case "DeletedLeads":
          DefineDeletedLeadColumns(entity);
          return;
        case "Folders":
          DefineFolderColumns(entity, false);
          return;
        case "FolderContents":
          DefineFolderContentColumns(entity);
          return;
        case "Files":
          DefineFileColumns(entity);
          return;
        case "Tokens":
          DefineTokenColumns(entity);
          return;
        case "FoldersAndPrograms":
          DefineFolderColumns(entity, true);
          return;
        case "EmailTemplates":
          DefineEmailTemplateColumns(entity);
          return;
        // These variants get the same columns as EmailTemplates. ConfigureEmailTemplates leaves
        // only the plain variant insertable and updatable, so if it has run first, the gated
        // columns of these two variants end neither filterable nor updatable.
        case "ApprovedEmailTemplates":
          DefineEmailTemplateColumns(entity);
          return;
        case "DraftEmailTemplates":
          DefineEmailTemplateColumns(entity);
          return;
        case "Emails":
          DefineEmailColumns(entity);
          return;
        case "DraftEmails":
          DefineEmailColumns(entity);
          return;
        case "ApprovedEmails":
          DefineEmailColumns(entity);
          return;
        case "ApprovedEmailContents":
          DefineEmailContentColumns(entity, false);
          return;
        case "DraftEmailContents":
          DefineEmailContentColumns(entity, true);
          return;
        case "Snippets":
          DefineSnippetColumns(entity);
          return;
        case "ApprovedSnippets":
          DefineSnippetColumns(entity);
          return;
        case "DraftSnippets":
          DefineSnippetColumns(entity);
          return;
        case "ApprovedSnippetDynamicContents":
          DefineSnippetDynamicContentColumns(entity, false);
          return;
        case "DraftSnippetDynamicContents":
          DefineSnippetDynamicContentColumns(entity, true);
          return;
        case "ApprovedSegmentations":
          DefineSegmentationColumns(entity, false);
          return;
        case "DraftSegmentations":
          DefineSegmentationColumns(entity, true);
          return;
        case "ApprovedSegments":
          DefineSegmentColumns(entity, false);
          return;
        case "DraftSegments":
          DefineSegmentColumns(entity, true);
          return;
        case "LandingPageTemplates":
          DefineLandingPageTemplateColumns(entity);
          return;
        case "LandingPages":
          DefineLandingPageColumns(entity);
          return;
        case "DraftLandingPages":
          DefineLandingPageColumns(entity);
          return;
        case "ApprovedLandingPages":
          DefineLandingPageColumns(entity);
          return;
        case "DraftLandingPageContents":
          DefineLandingPageContentColumns(entity);
          return;
        case "ApprovedLandingPageContents":
          DefineLandingPageContentColumns(entity);
          return;
        case "Programs":
          DefineProgramColumns(entity);
          return;
        case "ProgramTags":
          DefineProgramTagColumns(entity);
          return;
        case "ProgramCosts":
          DefineProgramCostColumns(entity);
          return;
        case "Channels":
          DefineChannelColumns(entity);
          return;
        case "ChannelProgressionStatuses":
          DefineChannelProgressionStatusColumns(entity);
          return;
        case "Tags":
          DefineTagColumns(entity);
          return;
        case "DailyUsages":
          DefineDailyUsageColumns(entity);
          return;
        case "LastSevenDaysUsages":
          DefineLastSevenDaysUsageColumns(entity);
          return;
        case "LastSevenDaysUsageDetails":
          DefineLastSevenDaysUsageDetailColumns(entity);
          return;
        case "DailyErrors":
          DefineDailyErrorColumns(entity);
          return;
        case "LastSevenDaysErrors":
          DefineLastSevenDaysErrorColumns(entity);
          return;
        case "LastSevenDaysErrorDetails":
          DefineLastSevenDaysErrorDetailColumns(entity);
          return;
        case "ActivityAttributes":
          DefineActivityAttributeColumns(entity);
          return;
        case "ActivityTypeAttributes":
          DefineActivityTypeAttributeColumns(entity);
          return;
        case "DailyUsageDetails":
          DefineDailyUsageDetailColumns(entity);
          return;
        case "DailyErrorDetails":
          DefineDailyErrorDetailColumns(entity);
          return;
      }
    }

    /// <summary>
    /// Clears the three entity permissions before adding any column, so this table's columns get no
    /// filter or update rights whatever the configure step did. ConfigurePartitions clears the same
    /// flags.
    /// </summary>
    private static void DefinePartitionColumns(MarketoObject entity)
    {
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
    }

    /// <summary>
    /// The tag types table has no key column, only three plain columns. Each is gated by the entity
    /// permissions, which ConfigureTags sets to false.
    /// </summary>
    private static void DefineTagColumns(MarketoObject entity)
    {
      AddField(entity, "TagType", "tagType", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "ApplicableProgramTypes", "applicableProgramTypes", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddField(entity, "Required", "required", MarketoNativeType.Boolean, -1, true, true, true, null, false);
    }

    /// <summary>
    /// Builds the program columns: the key, a unique Name, the folder reference, read-only status
    /// and URL, the Tags and Costs arrays, and child links from Id to each table whose parent
    /// column may hold a program id.
    /// </summary>
    private static void DefineProgramColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      // Name passes isEnabled true, so AddField makes it auto-increment and clears its indexed
      // flag. The same pattern marks the Name columns of emails, email and landing page templates,
      // landing pages and snippets.
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      AddReadOnlyField(entity, "URL", "url", MarketoNativeType.String, 4096, true, true, true, null, false);
      // Type passes isNotNull false, so it is never updatable, and isEnabled true. IsIdentity is
      // set and Columns lists the allowed values, each with a Name and a Value. Only "Event with
      // Webinar" differs from its Value, EventWithWebinar.
      MarketoFieldMetadata typeField = AddField(entity, "Type", "type", MarketoNativeType.String, 100, true, true, false, null, true);
      typeField.IsIdentity = true;
      NamedValue defaultType = new NamedValue();
      defaultType.Name = "Default";
      defaultType.Value = "Default";
      NamedValue emailType = new NamedValue();
      emailType.Name = "Email";
      emailType.Value = "Email";
      NamedValue engagementType = new NamedValue();
      engagementType.Name = "Engagement";
      engagementType.Value = "Engagement";
      NamedValue eventType = new NamedValue();
      eventType.Name = "Event";
      eventType.Value = "Event";
      NamedValue webinarType = new NamedValue();
      webinarType.Name = "Event with Webinar";
      webinarType.Value = "EventWithWebinar";
      typeField.Columns = new NamedValue[] { defaultType, emailType, engagementType, eventType, webinarType };
      AddField(entity, "Channel", "channel", MarketoNativeType.String, 100, true, true, false, null, true);
      // Folder_Type and Folder_Id are read from the nested folder object, as type and value.
      // Because isNotNull is false, they are never updatable. isEnabled true makes both
      // auto-increment, while IsIndexed stays true from isSystem. Folder_Id carries "id" as
      // ApiInsertName and gets the relation Programs_Folders_Id below.
      AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, false, true);
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, false, true);
      AddRelation(folderIdField, "Folders", "Id", false);
      // Folder_Name passes false for isRequired, isNotNull and isEnabled, so it is neither
      // filterable, updatable nor auto-increment.
      AddNestedField(entity, "Folder_Name", "folder", "folderName", MarketoNativeType.String, 100, true, false, false, null, null, false, false, false);
      AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, "status", false);
      AddField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, false, false, null, false);
      // Tags and Costs are arrays described by the ProgramTags and ProgramCosts tables. Their read
      // mode is set to ContentReadMode.d after creation, because AddField resets it. Costs is also
      // made non-updatable, while Tags keeps the entity gate.
      AddArrayField(entity, "Tags", "tags", "ProgramTags", false, false).ContentReadMode = ContentReadMode.d;
      MarketoFieldMetadata costsField = AddArrayField(entity, "Costs", "costs", "ProgramCosts", false, false);
      costsField.ContentReadMode = ContentReadMode.d;
      costsField.IsUpdatable = false;
      // Child links from Id, named Programs_Folders, Programs_FolderContents and so on. Folders,
      // FoldersAndPrograms, FolderContents and Tokens also link their parent columns to
      // Programs.Id from their own side.
      AddChildRelation(idField, "Folders", "Parent_Id", false);
      AddChildRelation(idField, "FolderContents", "FolderId", false);
      AddChildRelation(idField, "Tokens", "Folder_Id", false);
      AddChildRelation(idField, "FoldersAndPrograms", "Parent_Id", false);
      AddChildRelation(idField, "ProgramTags", "ProgramId", false);
      AddChildRelation(idField, "ProgramCosts", "ProgramId", false);
    }

    /// <summary>
    /// Rows of a program's tags array. ProgramId reads the API property id and links to Programs.Id
    /// as ProgramTags_Programs_Id. ConfigureNestedEntity clears insert, update and delete for this
    /// table.
    /// </summary>
    private static void DefineProgramTagColumns(MarketoObject entity)
    {
      AddField(entity, "TagType", "tagType", MarketoNativeType.String, 100, true, true, true, null, false);
      AddForeignKeyField(entity, "ProgramId", "id", "Programs", "Id", MarketoNativeType.Integer, -1, true, false, true);
      AddField(entity, "TagValue", "tagValue", MarketoNativeType.String, 2000, true, true, true, null, false);
    }

    /// <summary>
    /// Rows of a program's costs array, with the same ProgramId link as the tags table. StartDate
    /// is a DateTime and Cost an Integer.
    /// </summary>
    private static void DefineProgramCostColumns(MarketoObject entity)
    {
      AddField(entity, "StartDate", "startDate", MarketoNativeType.DateTime, -1, true, true, true, null, false);
      AddForeignKeyField(entity, "ProgramId", "id", "Programs", "Id", MarketoNativeType.Integer, -1, true, false, true);
      AddField(entity, "Cost", "cost", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddField(entity, "Note", "note", MarketoNativeType.String, 2000, true, true, true, null, false);
    }

    private static void DefineLandingPageTemplateColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      // The child link LandingPageTemplates_LandingPages points at the Template column of the
      // landing page tables, which link back to Id.
      AddChildRelation(idField, "LandingPages", "Template", false);
      // Name and Description pass isNotNull false here, so unlike the program and landing page
      // columns they are never updatable.
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, false, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, false, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      AddReadOnlyField(entity, "Url", "url", MarketoNativeType.String, 4096, true, true, true, null, false);
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, false, true);
      AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, false, true);
      AddNestedField(entity, "Folder_Name", "folder", "folderName", MarketoNativeType.String, 100, true, false, false, null, null, false, false, false);
      AddRelation(folderIdField, "Folders", "Id", false);
      AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, "status", false);
      AddReadOnlyField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, true, null, false);
      // Content is StringContent of size int.MaxValue, read with ContentReadMode.c and given
      // special update query c. Its filter and update flags follow the entity gates, because
      // AddContentField passes true for both.
      AddContentField(entity, "Content", "content", ContentReadMode.c, MarketoNativeType.StringContent, int.MaxValue, true).SpecialUpdateQuery = SpecialUpdateQueryType.c;
    }

    /// <summary>
    /// Shared by LandingPages, DraftLandingPages and ApprovedLandingPages. Id links to both content
    /// tables, named for example LandingPages_DraftLandingPageContents when the entity is
    /// LandingPages. The folder columns repeat the template's layout.
    /// </summary>
    private static void DefineLandingPageColumns(MarketoObject entity)
    {
      MarketoFieldMetadata field = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddChildRelation(field, "DraftLandingPageContents", "LandingPageId", false);
      AddChildRelation(field, "ApprovedLandingPageContents", "LandingPageId", false);
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddField(entity, "Title", "title", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, false, true);
      AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, false, true);
      AddNestedField(entity, "Folder_Name", "folder", "folderName", MarketoNativeType.String, 100, true, false, false, null, null, false, false, false);
      AddRelation(folderIdField, "Folders", "Id", false);
      // Status is read-only with the filter name "status" and IsIdentity set. It has two allowed
      // values whose Value is lower case, draft and approved, each with Flag false.
      MarketoFieldMetadata statusField = AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, "status", false);
      statusField.IsUpdatable = false;
      statusField.IsIdentity = true;
      NamedValue draftStatus = new NamedValue();
      draftStatus.Name = "Draft";
      draftStatus.Value = "draft";
      draftStatus.Flag = false;
      NamedValue approvedStatus = new NamedValue();
      approvedStatus.Name = "Approved";
      approvedStatus.Value = "approved";
      approvedStatus.Flag = false;
      statusField.Columns = new NamedValue[] { draftStatus, approvedStatus };
      // Template holds a template id, is auto-increment through isEnabled, and links to
      // LandingPageTemplates.Id. The relation name starts with this entity's name, for example
      // DraftLandingPages_LandingPageTemplates_Id.
      field = AddField(entity, "Template", "template", MarketoNativeType.Integer, -1, true, true, true, null, true);
      AddRelation(field, "LandingPageTemplates", "Id", false);
      // The URL is read from the API property "URL" in upper case, unlike the lower-case url of
      // templates and programs.
      AddReadOnlyField(entity, "Url", "URL", MarketoNativeType.String, 4096, true, true, true, null, false);
      AddReadOnlyField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Keywords", "keywords", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Robots", "robots", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "CustomHeadHTML", "customHeadHTML", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddReadOnlyField(entity, "FacebookOgTags", "facebookOgTags", MarketoNativeType.String, 2000, true, true, true, null, false);
      // FormPrefill is read as formPrefill but carries prefillForm in both ApiInsertName and
      // ApiUpdateName.
      field = AddField(entity, "FormPrefill", "formPrefill", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      field.ApiInsertName = "prefillForm";
      field.ApiUpdateName = "prefillForm";
      AddField(entity, "MobileEnabled", "mobileEnabled", MarketoNativeType.Boolean, -1, true, true, true, null, false);
    }

    /// <summary>
    /// Rows of one landing page's content sections, used by both the Draft and the Approved table.
    /// The key is neither searchable nor indexed. Every gated column follows the entity
    /// permissions, which ConfigureLandingPageContents enables only for the Draft table.
    /// </summary>
    private static void DefineLandingPageContentColumns(MarketoObject entity)
    {
      MarketoFieldMetadata field = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      field.IsSearchable = false;
      // LandingPageId reads the API property id, the same property as the key, and links to
      // LandingPages.Id. It is then made auto-increment and not indexed.
      field = AddForeignKeyField(entity, "LandingPageId", "id", "LandingPages", "Id", MarketoNativeType.Integer, -1, true, false, true);
      field.IsIndexed = false;
      field.IsAutoIncrement = true;
      // Type is required for update and lists nine allowed section kinds, each with a Name equal
      // to its Value.
      MarketoFieldMetadata typeField = AddField(entity, "Type", "type", MarketoNativeType.String, 100, true, true, true, null, true);
      typeField.RequiredForUpdate = true;
      typeField.IsIdentity = true;
      NamedValue dynamicContentType = new NamedValue();
      dynamicContentType.Name = "DynamicContent";
      dynamicContentType.Value = "DynamicContent";
      NamedValue formType = new NamedValue();
      formType.Name = "Form";
      formType.Value = "Form";
      NamedValue htmlType = new NamedValue();
      htmlType.Name = "HTML";
      htmlType.Value = "HTML";
      NamedValue imageType = new NamedValue();
      imageType.Name = "Image";
      imageType.Value = "Image";
      NamedValue rectangleType = new NamedValue();
      rectangleType.Name = "Rectangle";
      rectangleType.Value = "Rectangle";
      NamedValue richTextType = new NamedValue();
      richTextType.Name = "RichText";
      richTextType.Value = "RichText";
      NamedValue snippetType = new NamedValue();
      snippetType.Name = "Snippet";
      snippetType.Value = "Snippet";
      NamedValue socialButtonType = new NamedValue();
      socialButtonType.Name = "SocialButton";
      socialButtonType.Value = "SocialButton";
      NamedValue videoType = new NamedValue();
      videoType.Name = "Video";
      videoType.Value = "Video";
      typeField.Columns = new NamedValue[] { dynamicContentType, formType, htmlType, imageType, rectangleType, richTextType, snippetType, socialButtonType, videoType };
      AddField(entity, "Index", "index", MarketoNativeType.Integer, -1, true, true, true, null, false);
      // Content is read from content but written under value; a single assignment sets both the
      // insert and the update name.
      field = AddField(entity, "Content", "content", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      field.ApiInsertName = field.ApiUpdateName = "value";
      // The formatting columns come from the nested formattingOptions object and are marked
      // FlatSend. All pass isRequired and isNotNull true, so on the Draft table they are
      // filterable and updatable, and on the Approved table neither. Colors and border style are
      // Strings of 20; the rest are Integer or Boolean.
      field = AddNestedField(entity, "Height", "formattingOptions", "height", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "Width", "formattingOptions", "width", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "Top", "formattingOptions", "top", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "Left", "formattingOptions", "left", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "MinWidth", "formattingOptions", "minWidth", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "MinHeight", "formattingOptions", "minHeight", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "Opacity", "formattingOptions", "opacity", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "ZIndex", "formattingOptions", "zIndex", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "BackgroundColor", "formattingOptions", "backgroundColor", MarketoNativeType.String, 20, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "BorderStyle", "formattingOptions", "borderStyle", MarketoNativeType.String, 20, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "BorderColor", "formattingOptions", "borderColor", MarketoNativeType.String, 20, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "BorderWidth", "formattingOptions", "borderWidth", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "HideDesktop", "formattingOptions", "hideDesktop", MarketoNativeType.Boolean, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
      field = AddNestedField(entity, "HideMobile", "formattingOptions", "hideMobile", MarketoNativeType.Boolean, -1, true, false, false, null, null, true, true, false);
      field.FlatSend = true;
    }

    /// <summary>
    /// Shared by both segmentation tables; isDraft only picks the child segment table.
    /// ConfigureSegmentations clears all permissions, so if it runs first every gated column here
    /// ends neither filterable nor updatable. Url is a plain column here rather than read-only, and
    /// the folder columns carry no insert name.
    /// </summary>
    private static void DefineSegmentationColumns(MarketoObject entity, bool isDraft)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      AddField(entity, "Url", "url", MarketoNativeType.String, 4096, true, true, true, null, false);
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, null, null, true, true, false);
      AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, true, false);
      AddNestedField(entity, "Folder_Name", "folder", "folderName", MarketoNativeType.String, 100, true, false, false, null, null, true, true, false);
      AddRelation(folderIdField, "Folders", "Id", false);
      AddField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, true, null, false);
      // Child link from Id to DraftSegments or ApprovedSegments, on SegmentationId. It matches the
      // foreign key that DefineSegmentColumns adds from the other side.
      if (isDraft)
        AddChildRelation(idField, "DraftSegments", "SegmentationId", false);
      else
        AddChildRelation(idField, "ApprovedSegments", "SegmentationId", false);
    }

    /// <summary>
    /// isDraft picks the segmentation table that SegmentationId links to. ConfigureSegments makes
    /// the same choice for ParentName.
    /// </summary>
    private static void DefineSegmentColumns(MarketoObject entity, bool isDraft)
    {
      string segmentationEntity = isDraft ? "DraftSegmentations" : "ApprovedSegmentations";
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddForeignKeyField(entity, "SegmentationId", "id", segmentationEntity, "Id", MarketoNativeType.Integer, -1, true, false, true);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
    }

    /// <summary>
    /// Shared by Snippets, ApprovedSnippets and DraftSnippets.
    /// </summary>
    private static void DefineSnippetColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      // Name passes false for isSystem as well as true for isEnabled, so it is not indexed either
      // way.
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, false, true, true, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, false, true);
      AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, false, true);
      AddRelation(folderIdField, "Folders", "Id", false);
      AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, null, false);
      AddReadOnlyField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, true, null, false);
      // HTML and Text are read with a JSONPath filter that picks the content of the element whose
      // type is HTML or Text. Both are marked UpdateOnInsert and get separate special update
      // queries, i and j, assigned after AddContentField returns.
      MarketoFieldMetadata htmlField = AddContentField(entity, "HTML", "$.[?(@.type == 'HTML')].content", ContentReadMode.c, MarketoNativeType.String, int.MaxValue, true);
      htmlField.UpdateOnInsert = true;
      htmlField.SpecialUpdateQuery = SpecialUpdateQueryType.i;
      MarketoFieldMetadata textField = AddContentField(entity, "Text", "$.[?(@.type == 'Text')].content", ContentReadMode.c, MarketoNativeType.String, int.MaxValue, true);
      textField.UpdateOnInsert = true;
      textField.SpecialUpdateQuery = SpecialUpdateQueryType.j;
      // Every snippet variant links its Id to ApprovedSnippetDynamicContents.SnippetId. The draft
      // dynamic content table links to DraftSnippets from its own side.
      AddChildRelation(idField, "ApprovedSnippetDynamicContents", "SnippetId", false);
    }

    /// <summary>
    /// Dynamic content rows of one snippet. Id is a String column, not a primary key. SnippetId
    /// links to DraftSnippets or ApprovedSnippets depending on isDraft, the same choice
    /// ConfigureSnippetDynamicContents makes for ParentName.
    /// </summary>
    private static void DefineSnippetDynamicContentColumns(MarketoObject entity, bool isDraft)
    {
      string snippetEntity = isDraft ? "DraftSnippets" : "ApprovedSnippets";
      AddField(entity, "Id", "id", MarketoNativeType.String, 100, true, true, true, null, false);
      AddForeignKeyField(entity, "SnippetId", "id", snippetEntity, "Id", MarketoNativeType.Integer, -1, true, false, true);
      AddField(entity, "SegmentId", "segmentId", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "SegmentName", "segmentName", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Content", "content", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      AddField(entity, "Type", "type", MarketoNativeType.String, 100, true, true, true, null, false);
    }

    /// <summary>
    /// Shared by Emails, DraftEmails and ApprovedEmails.
    /// </summary>
    private static void DefineEmailColumns(MarketoObject entity)
    {
      // One special update query, f, is given to the four header columns and to both folder
      // columns.
      SpecialUpdateQueryType metadataUpdateQuery = SpecialUpdateQueryType.f;
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      // Subject, FromName, FromEmail and ReplyEmail are read from a value property inside an
      // object of the same name, for example subject.value. They carry the plain object name as
      // insert and update name and are FlatSend. Because isNotNull is false, they are never
      // updatable, and they are filterable only when the entity is updatable.
      MarketoFieldMetadata field = AddNestedField(entity, "Subject", "subject", "value", MarketoNativeType.String, -1, true, false, false, null, null, true, false, false);
      field.SpecialUpdateQuery = metadataUpdateQuery;
      field.FlatSend = true;
      field.ApiInsertName = "subject";
      field.ApiUpdateName = "subject";
      field = AddNestedField(entity, "FromName", "fromName", "value", MarketoNativeType.String, -1, true, false, false, null, null, true, false, false);
      field.FlatSend = true;
      field.SpecialUpdateQuery = metadataUpdateQuery;
      field.ApiInsertName = "fromName";
      field.ApiUpdateName = "fromName";
      field = AddNestedField(entity, "FromEmail", "fromEmail", "value", MarketoNativeType.String, -1, true, false, false, null, null, true, false, false);
      field.FlatSend = true;
      field.SpecialUpdateQuery = metadataUpdateQuery;
      field.ApiInsertName = "fromEmail";
      field.ApiUpdateName = "fromEmail";
      field = AddNestedField(entity, "ReplyEmail", "replyEmail", "value", MarketoNativeType.String, -1, true, false, false, null, null, true, false, false);
      field.FlatSend = true;
      field.SpecialUpdateQuery = metadataUpdateQuery;
      field.ApiInsertName = "replyEmail";
      field.ApiUpdateName = "replyEmail";
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, false, true);
      folderIdField.SpecialUpdateQuery = metadataUpdateQuery;
      MarketoFieldMetadata folderTypeField = AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, -1, true, false, false, null, null, true, false, true);
      folderTypeField.SpecialUpdateQuery = metadataUpdateQuery;
      AddRelation(folderIdField, "Folders", "Id", false);
      AddField(entity, "Operational", "operational", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddField(entity, "TextOnly", "textOnly", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddField(entity, "PublishToMSI", "publishToMSI", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddField(entity, "WebView", "webView", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, "status", false);
      // Template passes isNotNull false and isEnabled true. Workspace passes false for both gates
      // and has size 10.
      AddField(entity, "Template", "template", MarketoNativeType.Integer, -1, true, true, false, null, true);
      AddField(entity, "Workspace", "workspace", MarketoNativeType.String, 10, true, false, false, null, false);
      // Every email variant links its Id only to ApprovedEmailContents.EmailId.
      AddChildRelation(idField, "ApprovedEmailContents", "EmailId", false);
    }

    /// <summary>
    /// Shared by EmailTemplates, ApprovedEmailTemplates and DraftEmailTemplates.
    /// </summary>
    private static void DefineEmailTemplateColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, false, null, true);
      nameField.IsUnique = true;
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      // The folder columns pass isNotNull true but are made non-updatable right after, so only the
      // filter gate still applies to them.
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "value", MarketoNativeType.Integer, -1, true, false, false, "id", null, true, true, true);
      folderIdField.IsUpdatable = false;
      MarketoFieldMetadata folderTypeField = AddNestedField(entity, "Folder_Type", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, true, true);
      folderTypeField.IsUpdatable = false;
      AddRelation(folderIdField, "Folders", "Id", false);
      MarketoFieldMetadata statusField = AddReadOnlyField(entity, "Status", "status", MarketoNativeType.String, 64, true, true, true, "status", false);
      statusField.IsUpdatable = false;
      statusField.IsIdentity = true;
      NamedValue draftStatus = new NamedValue();
      draftStatus.Name = "Draft";
      draftStatus.Value = "draft";
      draftStatus.Flag = false;
      NamedValue approvedStatus = new NamedValue();
      approvedStatus.Name = "Approved";
      approvedStatus.Value = "approved";
      approvedStatus.Flag = false;
      statusField.Columns = new NamedValue[] { draftStatus, approvedStatus };
      AddField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, false, null, false);
      // Content is StringContent read with ContentReadMode.c and gets special update query c. It
      // is made auto-increment after AddField, which had already set IsIndexed from isSystem, so
      // it also remains indexed.
      MarketoFieldMetadata contentField = AddContentField(entity, "Content", "content", ContentReadMode.c, MarketoNativeType.StringContent, int.MaxValue, true);
      contentField.SpecialUpdateQuery = SpecialUpdateQueryType.c;
      contentField.IsAutoIncrement = true;
    }

    /// <summary>
    /// Content rows of one email. Id reads htmlId, has HasDefault set, and forms the primary key
    /// together with EmailId. EmailId links to DraftEmails or ApprovedEmails depending on isDraft.
    /// </summary>
    private static void DefineEmailContentColumns(MarketoObject entity, bool isDraft)
    {
      string emailEntity = isDraft ? "DraftEmails" : "ApprovedEmails";
      MarketoFieldMetadata idField = AddField(entity, "Id", "htmlId", MarketoNativeType.String, 100, true, true, true, null, false);
      idField.HasDefault = true;
      idField.IsPrimaryKey = true;
      idField.IsSearchable = entity.IsUpdatable;
      AddForeignKeyField(entity, "EmailId", "id", emailEntity, "Id", MarketoNativeType.Integer, -1, true, false, true).IsPrimaryKey = true;
      // HTML and Text select the value of the element of the value array whose type is HTML or
      // Text. Their update names differ: value for HTML and textValue for Text.
      MarketoFieldMetadata htmlField = AddContentField(entity, "HTML", "value[?(@.type == 'HTML')].value", ContentReadMode.e, MarketoNativeType.String, int.MaxValue, true);
      htmlField.ApiUpdateName = "value";
      MarketoFieldMetadata textField = AddContentField(entity, "Text", "value[?(@.type == 'Text')].value", ContentReadMode.e, MarketoNativeType.String, int.MaxValue, true);
      textField.ApiUpdateName = "textValue";
      // DynamicContentId is read from _dynamicContentId and ContentType from contentType. Their
      // update names are value and type, so HTML and DynamicContentId share the update name value.
      MarketoFieldMetadata dynamicContentField = AddField(entity, "DynamicContentId", "_dynamicContentId", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      dynamicContentField.ApiUpdateName = "value";
      MarketoFieldMetadata contentTypeField = AddField(entity, "ContentType", "contentType", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      contentTypeField.ApiUpdateName = "type";
    }

    /// <summary>
    /// File columns. Size and the descriptive columns pass isNotNull false, so they are never
    /// updatable.
    /// </summary>
    private static void DefineFileColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Size", "size", MarketoNativeType.Integer, -1, true, true, false, null, false);
      // The binary file body is read with ContentReadMode.Binary. It and MimeType are both enabled and
      // share special update query c.
      MarketoFieldMetadata contentField = AddContentField(entity, "Content", "file", ContentReadMode.Binary, MarketoNativeType.BinaryContent, -1, true);
      contentField.IsAutoIncrement = true;
      contentField.SpecialUpdateQuery = SpecialUpdateQueryType.c;
      // MimeType is made filterable directly, which bypasses the entity gate that AddField
      // applied. It also shares auto-increment and query c with Content.
      MarketoFieldMetadata mimeTypeField = AddField(entity, "MimeType", "mimeType", MarketoNativeType.String, 255, true, true, false, null, false);
      mimeTypeField.IsFilterable = true;
      mimeTypeField.IsAutoIncrement = true;
      mimeTypeField.SpecialUpdateQuery = SpecialUpdateQueryType.c;
      AddField(entity, "Url", "url", MarketoNativeType.String, 4096, true, false, false, null, false);
      // Folder_Id reads folder.id and carries the filter name "id". ParentType reads folder.type
      // with the filter name "type", but passes false for isRequired, so it is not filterable.
      // Folder_Name reads folder.name here, not folderName as in the asset tables.
      MarketoFieldMetadata folderIdField = AddNestedField(entity, "Folder_Id", "folder", "id", MarketoNativeType.Integer, -1, true, false, false, null, "id", true, false, true);
      AddNestedField(entity, "ParentType", "folder", "type", MarketoNativeType.String, 64, true, false, false, null, "type", false, false, false);
      AddRelation(folderIdField, "Folders", "Id", false);
      AddNestedField(entity, "Folder_Name", "folder", "name", MarketoNativeType.String, 100, true, false, false, null, null, false, false, false);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, false, null, false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, false, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
    }

    /// <summary>
    /// Adds only the Id key and the child links Leads_Activities, Leads_LeadChanges and
    /// Leads_ListMembers, each to a LeadId column. No other lead columns are added here;
    /// ApplyLeadAttributeRules works on whatever fields the entity already holds.
    /// </summary>
    private static void DefineLeadColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddChildRelation(idField, "Activities", "LeadId", false);
      AddChildRelation(idField, "LeadChanges", "LeadId", false);
      AddChildRelation(idField, "ListMembers", "LeadId", false);
    }

    /// <summary>
    /// Adjusts lead fields matched by their display Name, not by ApiName. External Sales Person Id
    /// gains a relation to SalesPersons. External Company Id loses filter and update rights and
    /// gains a relation to Companies. Cookies loses filter and update rights. Each name in the long
    /// list loses filter, update and auto-increment. Fields with other names are left alone.
    /// </summary>
    public static void ApplyLeadAttributeRules(MarketoObject entity)
    {
      for (int index = 0; index < entity.Fields.Count; index++)
      {
        // The cast uses as, so a field of another type becomes null and the switch on field.Name
        // then throws.
        MarketoFieldMetadata field = entity.Fields.ElementAt(index) as MarketoFieldMetadata;
        switch (field.Name)
        {
          case "External Sales Person Id":
            // For an entity named Leads the relation is named
            // Leads_SalesPersons_ExternalSalesPersonId. ReferencedColumn keeps the display name
            // with its spaces; only the relation name removes them.
            AddRelation(field, "SalesPersons", "External Sales Person Id", false);
            break;
          case "Cookies":
            field.IsFilterable = false;
            field.IsUpdatable = false;
            break;
          case "External Company Id":
            field.IsFilterable = false;
            field.IsUpdatable = false;
            AddRelation(field, "Companies", "External Company Id", false);
            break;
          case "Urgency":
          case "Priority":
          case "Relative Score":
          case "Relative Urgency":
          case "Original Source Type":
          case "Original Source Info":
          case "Registration Source Type":
          case "Registration Source Info":
          case "Anonymous IP":
          case "Inferred Company":
          case "Inferred City":
          case "Inferred State Region":
          case "Inferred Postal Code":
          case "Inferred Country":
          case "Inferred Metropolitan Area":
          case "Inferred Phone Area Code":
          case "Original Search Engine":
          case "Original Search Phrase":
          case "Original Referrer":
          case "Acquisition Program Name":
          case "Do Not Call Cause":
          case "Unsubscribed Cause":
          case "Marketing Suspended Cause":
          case "Black Listed Cause":
          case "Lead Owner First Name":
          case "Lead Owner Last Name":
          case "Lead Owner Email Address":
          case "Lead Owner Phone Number":
          case "Lead Owner Job Title":
          case "Email Suspended":
          case "Email Suspended Cause":
          case "Email Suspended At":
          case "Last Interesting Moment Type":
          case "Last Interesting Moment Desc":
          case "Last Interesting Moment Date":
          case "Last Interesting Moment Source":
          case "Marketo Social Total Referred Enrollments":
          case "Marketo Social Total Referred Visits":
          case "Referred Visits":
          case "Geo segmentation Segment":
            field.IsFilterable = false;
            field.IsUpdatable = false;
            field.IsAutoIncrement = false;
            break;
        }
      }
    }

    /// <summary>
    /// Adjusts fields matched by ApiName: leadId gains a relation to Leads.Id, and
    /// externalOpportunityId and role get sizes 50 and 100. Cast&lt;MarketoFieldMetadata&gt; throws
    /// InvalidCastException if a field is of another type, whereas ApplyLeadAttributeRules gets
    /// null from its as cast.
    /// </summary>
    public static void ApplyOpportunityRoleRules(MarketoObject entity)
    {
      foreach (MarketoFieldMetadata field in entity.Fields.Cast<MarketoFieldMetadata>())
      {
        switch (field.ApiName)
        {
          case "leadId":
            AddRelation(field, "Leads", "Id", false);
            break;
          case "externalOpportunityId":
            field.Size = 50;
            break;
          case "role":
            field.Size = 100;
            break;
        }
      }
    }

    /// <summary>
    /// Looks up the entity's set of API names and marks each matching field auto-increment,
    /// filterable and not indexed. No field is removed, and fields not in the set are not changed.
    /// Example: for Companies, fields with ApiName externalCompanyId or company get the marks.
    /// Entities with no entry, such as Programs, are left as they are. IsFilterable is set directly
    /// here, so the entity gate that AddField applies does not limit it.
    /// </summary>
    public static void RestrictFieldsToAllowedNames(MarketoObject entity)
    {
      if (AllowedFieldNames.ContainsKey(entity.Name))
      {
        HashSet<string> allowedNames = AllowedFieldNames[entity.Name];
        foreach (MarketoFieldMetadata field in entity.Fields.Cast<MarketoFieldMetadata>().Where(candidate => allowedNames.Contains(candidate.ApiName)))
        {
          field.IsAutoIncrement = true;
          field.IsIndexed = false;
          field.IsFilterable = true;
        }
      }
    }

    /// <summary>
    /// Deleted lead rows. The key is marketoGUID, a String of 36 characters. ActivityDate is marked
    /// PageTokenParam by hand, which gives the same flags as AddPageTokenField. Attributes is an
    /// array with no structure table.
    /// </summary>
    private static void DefineDeletedLeadColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "marketoGUID", MarketoNativeType.String, 36, true, null);
      AddField(entity, "LeadId", "leadId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      MarketoFieldMetadata activityDateField = AddField(entity, "ActivityDate", "activityDate", MarketoNativeType.DateTime, -1, true, true, true, null, false);
      activityDateField.PageTokenParam = true;
      AddField(entity, "ActivityTypeId", "activityTypeId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddField(entity, "PrimaryAttributeValueId", "primaryAttributeValueId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddField(entity, "PrimaryAttributeValue", "primaryAttributeValue", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddArrayField(entity, "Attributes", "attributes", null, false, false);
    }

    /// <summary>
    /// Lead change rows, with the same key and page token column as deleted leads. LeadId gets a
    /// relation to Leads and ActivityTypeId a relation to ActivityTypes. The Fields and Attributes
    /// arrays name no structure type, although ConfigureNestedEntity ties LeadChangeFields and
    /// LeadChangeAttributes to them.
    /// </summary>
    private static void DefineLeadChangeColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "marketoGUID", MarketoNativeType.String, 36, true, null);
      MarketoFieldMetadata leadIdField = AddField(entity, "LeadId", "leadId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddRelation(leadIdField, "Leads", "Id", false);
      MarketoFieldMetadata activityDateField = AddField(entity, "ActivityDate", "activityDate", MarketoNativeType.DateTime, -1, true, true, true, null, false);
      activityDateField.PageTokenParam = true;
      MarketoFieldMetadata activityTypeIdField = AddField(entity, "ActivityTypeId", "activityTypeId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddRelation(activityTypeIdField, "ActivityTypes", "Id", false);
      AddArrayField(entity, "Fields", "fields", null, false, false);
      AddArrayField(entity, "Attributes", "attributes", null, false, false);
    }

    /// <summary>
    /// Rows of a lead change's fields array. NewValue and OldValue are sized int.MaxValue.
    /// </summary>
    private static void DefineLeadChangeFieldColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "NewValue", "newValue", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      AddField(entity, "OldValue", "oldValue", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
    }

    /// <summary>
    /// Attributes of a lead change have no id, so they are keyed by Name, a String of 100.
    /// </summary>
    private static void DefineLeadChangeAttributeColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Name", "name", MarketoNativeType.String, 100, true, null);
      AddField(entity, "Value", "value", MarketoNativeType.String, 2000, true, true, true, null, false);
    }

    /// <summary>
    /// Activity types: key, name, the nested primaryAttribute name and dataType, and an Attributes
    /// array described by ActivityTypeAttributes. Id is the target of child links from Activities,
    /// LeadChanges and ActivityTypeAttributes, each through its ActivityTypeId column.
    /// </summary>
    private static void DefineActivityTypeColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddNestedField(entity, "PrimaryAttribute_Name", "primaryAttribute", "name", MarketoNativeType.String, 100, true, false, false, null, null, true, true, false);
      AddNestedField(entity, "PrimaryAttribute_DataType", "primaryAttribute", "dataType", MarketoNativeType.String, 255, true, false, false, null, null, true, true, false);
      AddArrayField(entity, "Attributes", "attributes", "ActivityTypeAttributes", false, false);
      AddChildRelation(idField, "Activities", "ActivityTypeId", false);
      AddChildRelation(idField, "LeadChanges", "ActivityTypeId", false);
      AddChildRelation(idField, "ActivityTypeAttributes", "ActivityTypeId", false);
    }

    private static void DefineActivityTypeAttributeColumns(MarketoObject entity)
    {
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "DataType", "dataType", MarketoNativeType.String, 255, true, true, true, null, false);
      // ActivityTypeId reads the type's id and links to ActivityTypes.Id; its auto-increment flag
      // is set to false explicitly.
      AddForeignKeyField(entity, "ActivityTypeId", "id", "ActivityTypes", "Id", MarketoNativeType.Integer, -1, true, false, true).IsAutoIncrement = false;
    }

    /// <summary>
    /// Activity rows. LeadId and ActivityTypeId carry the filter names leadIds and activityTypeIds
    /// and link to Leads and ActivityTypes. ActivityDate is the page token column, and Attributes
    /// is described by ActivityAttributes.
    /// </summary>
    private static void DefineActivityColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      MarketoFieldMetadata leadIdField = AddField(entity, "LeadId", "leadId", MarketoNativeType.Integer, -1, true, true, true, "leadIds", false);
      AddRelation(leadIdField, "Leads", "Id", false);
      AddPageTokenField(entity, "ActivityDate", "activityDate");
      MarketoFieldMetadata activityTypeIdField = AddField(entity, "ActivityTypeId", "activityTypeId", MarketoNativeType.Integer, -1, true, true, true, "activityTypeIds", false);
      AddRelation(activityTypeIdField, "ActivityTypes", "Id", false);
      AddField(entity, "PrimaryAttributeValueId", "primaryAttributeValueId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddField(entity, "PrimaryAttributeValue", "primaryAttributeValue", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
      AddArrayField(entity, "Attributes", "attributes", "ActivityAttributes", false, false);
    }

    /// <summary>
    /// Name and Value pairs from one activity's attributes array; Value is sized int.MaxValue.
    /// </summary>
    private static void DefineActivityAttributeColumns(MarketoObject entity)
    {
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "Value", "value", MarketoNativeType.String, int.MaxValue, true, true, true, null, false);
    }

    /// <summary>
    /// Campaign columns match the list columns: a key with filter name id, Name and ProgramName
    /// with their own filter names, Description, and the two timestamps.
    /// </summary>
    private static void DefineCampaignColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, "id");
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, "name", false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddField(entity, "ProgramName", "programName", MarketoNativeType.String, 100, true, true, true, "programName", false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
    }

    /// <summary>
    /// Shared by Folders and FoldersAndPrograms. Both tables get the same columns; ConfigureFolders
    /// is where the two differ.
    /// </summary>
    private static void DefineFolderColumns(MarketoObject entity, bool withPrograms)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 255, true, true, true, null, true);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      // Url uses MarketoNativeType.Url with size -1, unlike the String URL columns of size 4096 in
      // other tables.
      AddReadOnlyField(entity, "Url", "url", MarketoNativeType.Url, -1, true, true, true, null, false);
      // Type is read from folderId.type and made neither updatable nor filterable. It is also the
      // source of a child link to FolderContents.Folder_Type.
      MarketoFieldMetadata typeField = AddNestedField(entity, "Type", "folderId", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, true, false);
      typeField.IsUpdatable = false;
      typeField.IsFilterable = false;
      AddReadOnlyField(entity, "FolderType", "folderType", MarketoNativeType.String, 64, true, true, true, null, false);
      // Parent_Id and Parent_Type read the nested parent object. They are never updatable
      // (isNotNull false) and are auto-increment. Parent_Type allows Folder or Program. Parent_Id
      // links to both Folders.Id and Programs.Id, and on the Folders table the two relations are
      // named Folders_Folders_Id and Folders_Programs_Id.
      MarketoFieldMetadata parentIdField = AddNestedField(entity, "Parent_Id", "parent", "id", MarketoNativeType.Integer, -1, true, false, false, null, null, true, false, true);
      MarketoFieldMetadata parentTypeField = AddNestedField(entity, "Parent_Type", "parent", "type", MarketoNativeType.String, 64, true, false, false, null, null, true, false, true);
      NamedValue folderType = new NamedValue();
      folderType.Name = "Folder";
      folderType.Value = "Folder";
      NamedValue programType = new NamedValue();
      programType.Name = "Program";
      programType.Value = "Program";
      parentTypeField.Columns = new NamedValue[] { folderType, programType };
      AddRelation(parentIdField, "Folders", "Id", true);
      AddRelation(parentIdField, "Programs", "Id", true);
      AddReadOnlyField(entity, "Path", "path", MarketoNativeType.String, 4096, true, true, true, null, false);
      AddReadOnlyField(entity, "IsArchive", "isArchive", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddReadOnlyField(entity, "IsSystem", "isSystem", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddReadOnlyField(entity, "AccessZoneId", "accessZoneId", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddReadOnlyField(entity, "Workspace", "workspace", MarketoNativeType.String, 100, true, true, true, null, false);
      // Child links from Id to each table with a folder column. On the Folders table, both links
      // to FolderContents, the one from Id and the one from Type, are named
      // Folders_FolderContents, because child link names carry no column.
      AddChildRelation(idField, "Folders", "Parent_Id", false);
      AddChildRelation(idField, "FolderContents", "FolderId", false);
      AddChildRelation(typeField, "FolderContents", "Folder_Type", false);
      AddChildRelation(idField, "Files", "Folder_Id", false);
      AddChildRelation(idField, "Tokens", "Folder_Id", false);
      AddChildRelation(idField, "FoldersAndPrograms", "Parent_Id", false);
      AddChildRelation(idField, "EmailTemplates", "Folder_Id", false);
      AddChildRelation(idField, "ApprovedEmailTemplates", "Folder_Id", false);
      AddChildRelation(idField, "DraftEmailTemplates", "Folder_Id", false);
      AddChildRelation(idField, "Emails", "Folder_Id", false);
      AddChildRelation(idField, "ApprovedEmails", "Folder_Id", false);
      AddChildRelation(idField, "DraftEmails", "Folder_Id", false);
      AddChildRelation(idField, "Snippets", "Folder_Id", false);
      AddChildRelation(idField, "ApprovedSnippets", "Folder_Id", false);
      AddChildRelation(idField, "DraftSnippets", "Folder_Id", false);
      AddChildRelation(idField, "ApprovedSegmentations", "Folder_Id", false);
      AddChildRelation(idField, "DraftSegmentations", "Folder_Id", false);
      AddChildRelation(idField, "LandingPageTemplates", "Folder_Id", false);
      AddChildRelation(idField, "LandingPages", "Folder_Id", false);
      AddChildRelation(idField, "DraftLandingPages", "Folder_Id", false);
      AddChildRelation(idField, "ApprovedLandingPages", "Folder_Id", false);
      AddChildRelation(idField, "Programs", "Folder_Id", false);
    }

    /// <summary>
    /// Folder contents rows, where Id is a plain column. FolderId links to Folders.Id and also to
    /// Programs.Id, and both relations have the relation flag set.
    /// </summary>
    private static void DefineFolderContentColumns(MarketoObject entity)
    {
      AddField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, true, true, null, false);
      MarketoFieldMetadata folderIdField = AddForeignKeyField(entity, "FolderId", "id", "Folders", "Id", MarketoNativeType.Integer, -1, true, true, true);
      AddRelation(folderIdField, "Programs", "Id", true);
      // Folder_Type reads folderId.type with filter name type and links to both Folders.Type and
      // Programs.Type, named for example FolderContents_Folders_Type and
      // FolderContents_Programs_Type.
      MarketoFieldMetadata folderTypeField = AddNestedForeignKeyField(entity, "Folder_Type", "folderId", "type", "Folders", "Type", MarketoNativeType.String, 64, true, false, false, null, true, true, true, true);
      folderTypeField.FilterName = "type";
      AddRelation(folderTypeField, "Programs", "Type", true);
      AddField(entity, "Type", "type", MarketoNativeType.String, 64, true, true, true, null, false);
    }

    /// <summary>
    /// Tokens have a four-part primary key: Name, Type, Folder_Id and Folder_Type.
    /// </summary>
    private static void DefineTokenColumns(MarketoObject entity)
    {
      MarketoFieldMetadata nameField = AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, true);
      nameField.HasDefault = true;
      nameField.IsPrimaryKey = true;
      // Type is required for update and lists six allowed values. The Value strings are lower case
      // and may contain spaces, such as "rich text".
      MarketoFieldMetadata typeField = AddField(entity, "Type", "type", MarketoNativeType.String, 64, true, true, true, null, true);
      typeField.RequiredForUpdate = true;
      typeField.IsPrimaryKey = true;
      NamedValue dateType = new NamedValue();
      dateType.Name = "Date";
      dateType.Value = "date";
      NamedValue numberType = new NamedValue();
      numberType.Name = "Number";
      numberType.Value = "number";
      NamedValue richTextType = new NamedValue();
      richTextType.Name = "RichText";
      richTextType.Value = "rich text";
      NamedValue scoreType = new NamedValue();
      scoreType.Name = "Score";
      scoreType.Value = "score";
      NamedValue campaignType = new NamedValue();
      campaignType.Name = "Salesforece campaign";
      campaignType.Value = "sfdc campaign";
      NamedValue textType = new NamedValue();
      textType.Name = "Text";
      textType.Value = "text";
      typeField.Columns = new NamedValue[] { dateType, numberType, richTextType, scoreType, campaignType, textType };
      // Folder_Id reads folderId.id and names FoldersAndPrograms in RelatedFkObject, but
      // addRelation is false. Its only relations are therefore the two added below, to Programs
      // and to Folders, both with the relation flag set.
      MarketoFieldMetadata folderIdField = AddNestedForeignKeyField(entity, "Folder_Id", "folderId", "id", "FoldersAndPrograms", "Id", MarketoNativeType.Integer, -1, true, false, false, null, false, true, true, false);
      folderIdField.IsAutoIncrement = true;
      folderIdField.IsPrimaryKey = true;
      AddRelation(folderIdField, "Programs", "Id", true);
      AddRelation(folderIdField, "Folders", "Id", true);
      // Folder_Type follows the same pattern with addRelation false and the filter name
      // folderType, so it gets RelatedFkObject but no relation.
      MarketoFieldMetadata folderTypeField = AddNestedForeignKeyField(entity, "Folder_Type", "folderId", "type", "FoldersAndPrograms", "Type", MarketoNativeType.String, 64, true, false, false, null, false, true, true, false);
      folderTypeField.FilterName = "folderType";
      folderTypeField.IsAutoIncrement = true;
      folderTypeField.IsPrimaryKey = true;
      // Value is sized int.MaxValue and passes isEnabled true.
      AddField(entity, "Value", "value", MarketoNativeType.String, int.MaxValue, true, true, true, null, true);
      AddField(entity, "ComputedUrl", "computedUrl", MarketoNativeType.String, 4096, true, true, true, null, false);
    }

    private static void DefineListColumns(MarketoObject entity)
    {
      AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, "id");
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, "name", false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddField(entity, "ProgramName", "programName", MarketoNativeType.String, 100, true, true, true, "programName", false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
    }

    /// <summary>
    /// List members. Id is a String key of 50 characters. ListId and LeadId both read the API
    /// property id, have HasDefault set, and link to Lists.Id and Leads.Id. The lead detail columns
    /// pass false for both gates, so they are never filterable or updatable.
    /// </summary>
    private static void DefineListMemberColumns(MarketoObject entity)
    {
      MarketoFieldMetadata field = AddKeyField(entity, "Id", "id", MarketoNativeType.String, 50, true, null);
      field = AddForeignKeyField(entity, "ListId", "id", "Lists", "Id", MarketoNativeType.Integer, -1, true, false, true);
      field.IsAutoIncrement = true;
      field.HasDefault = true;
      field = AddField(entity, "LeadId", "id", MarketoNativeType.Integer, -1, true, true, true, null, true);
      field.HasDefault = true;
      AddRelation(field, "Leads", "Id", false);
      AddField(entity, "LeadEmail", "email", MarketoNativeType.String, 255, true, false, false, null, false);
      AddField(entity, "LeadFirstName", "firstName", MarketoNativeType.String, 100, true, false, false, null, false);
      AddField(entity, "LeadLastName", "lastName", MarketoNativeType.String, 100, true, false, false, null, false);
    }

    /// <summary>
    /// Channel rows with a ProgressionStatuses array described by ChannelProgressionStatuses, whose
    /// ChannelId links back to Channels.Id.
    /// </summary>
    private static void DefineChannelColumns(MarketoObject entity)
    {
      MarketoFieldMetadata idField = AddKeyField(entity, "Id", "id", MarketoNativeType.Integer, -1, true, null);
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddField(entity, "ApplicableProgramType", "applicableProgramType", MarketoNativeType.String, 100, true, true, true, null, false);
      AddArrayField(entity, "ProgressionStatuses", "progressionStatuses", "ChannelProgressionStatuses", false, false);
      AddCreatedAtField(entity);
      AddUpdatedAtField(entity);
      AddChildRelation(idField, "ChannelProgressionStatuses", "ChannelId", false);
    }

    private static void DefineChannelProgressionStatusColumns(MarketoObject entity)
    {
      AddField(entity, "Name", "name", MarketoNativeType.String, 100, true, true, true, null, false);
      AddForeignKeyField(entity, "ChannelId", "id", "Channels", "Id", MarketoNativeType.Integer, -1, true, false, true);
      AddField(entity, "Step", "step", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddField(entity, "Description", "description", MarketoNativeType.String, 2000, true, true, true, null, false);
      AddField(entity, "Hidden", "hidden", MarketoNativeType.Boolean, -1, true, true, true, null, false);
      AddField(entity, "Success", "success", MarketoNativeType.Boolean, -1, true, true, true, null, false);
    }

    /// <summary>
    /// Each usage and error statistics table has Date, Total and one array naming a detail table.
    /// </summary>
    private static void DefineDailyUsageColumns(MarketoObject entity)
    {
      AddField(entity, "Date", "date", MarketoNativeType.Date, -1, true, true, true, null, false);
      AddField(entity, "Total", "total", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddArrayField(entity, "Users", "users", "DailyUsageDetails", false, false);
    }

    private static void DefineDailyUsageDetailColumns(MarketoObject entity)
    {
      // DailyUsageDate names DailyUsages in RelatedFkObject, but with addRelation false no
      // relation is recorded. The other three detail tables do the same with their own parent.
      AddForeignKeyField(entity, "DailyUsageDate", "date", "DailyUsages", "Date", MarketoNativeType.Date, -1, true, false, false);
      AddField(entity, "UserId", "userId", MarketoNativeType.String, 255, true, true, true, null, false);
      AddField(entity, "Count", "count", MarketoNativeType.Integer, -1, true, true, true, null, false);
    }

    private static void DefineLastSevenDaysUsageColumns(MarketoObject entity)
    {
      AddField(entity, "Date", "date", MarketoNativeType.Date, -1, true, true, true, null, false);
      AddField(entity, "Total", "total", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddArrayField(entity, "Users", "users", "DailyUsageDetails", false, false);
    }

    private static void DefineLastSevenDaysUsageDetailColumns(MarketoObject entity)
    {
      AddForeignKeyField(entity, "DailyUsageDate", "date", "LastSevenDaysUsages", "Date", MarketoNativeType.Date, -1, true, false, false);
      AddField(entity, "UserId", "userId", MarketoNativeType.String, 255, true, true, true, null, false);
      AddField(entity, "Count", "count", MarketoNativeType.Integer, -1, true, true, true, null, false);
    }

    private static void DefineDailyErrorColumns(MarketoObject entity)
    {
      AddField(entity, "Date", "date", MarketoNativeType.Date, -1, true, true, true, null, false);
      AddField(entity, "Total", "total", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddArrayField(entity, "Errors", "errors", "DailyErrorDetails", false, false);
    }

    private static void DefineDailyErrorDetailColumns(MarketoObject entity)
    {
      AddForeignKeyField(entity, "DailyErrorDate", "date", "DailyErrors", "Date", MarketoNativeType.Date, -1, true, false, false);
      AddField(entity, "ErrorCode", "errorCode", MarketoNativeType.String, 64, true, true, true, null, false);
      AddField(entity, "Count", "count", MarketoNativeType.Integer, -1, true, true, true, null, false);
    }

    private static void DefineLastSevenDaysErrorColumns(MarketoObject entity)
    {
      AddField(entity, "Date", "date", MarketoNativeType.Date, -1, true, true, true, null, false);
      AddField(entity, "Total", "total", MarketoNativeType.Integer, -1, true, true, true, null, false);
      AddArrayField(entity, "Errors", "errors", "DailyErrorDetails", false, false);
    }

    private static void DefineLastSevenDaysErrorDetailColumns(MarketoObject entity)
    {
      AddForeignKeyField(entity, "DailyErrorDate", "date", "LastSevenDaysErrors", "Date", MarketoNativeType.Date, -1, true, false, false);
      AddField(entity, "ErrorCode", "errorCode", MarketoNativeType.String, 64, true, true, true, null, false);
      AddField(entity, "Count", "count", MarketoNativeType.Integer, -1, true, true, true, null, false);
    }

    private static void ConfigureSalesPersons(MarketoObject entity)
    {
      // SalesPersons, Companies, Opportunities and OpportunityRoles share LoadMode.b, a limit of
      // 300, PagingMode.BatchSize and entity.IsSelectable = true. Leads uses the same settings with LoadMode.c.
      ConfigureEndpoint(entity, "v1/salespersons", null, LoadMode.b, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSelectable = true;
    }

    private static void ConfigureCompanies(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/companies", null, LoadMode.b, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSelectable = true;
    }

    /// <summary>
    /// Partitions are read from v1/leads/partitions with no limit and no paging, and cannot be
    /// inserted, updated or deleted.
    /// </summary>
    private static void ConfigurePartitions(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/leads/partitions", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureOpportunityRoles(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/opportunities/roles", null, LoadMode.b, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSelectable = true;
    }

    private static void ConfigureOpportunities(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/opportunities", null, LoadMode.b, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSelectable = true;
    }

    private static void ConfigureTags(MarketoObject entity)
    {
      // Asset endpoints use a limit of 200 with PagingMode.OffsetPaging; only Segmentations uses 100.
      ConfigureEndpoint(entity, "asset/v1/tagTypes", null, LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Programs use list URL asset/v1/programs and item URL asset/v1/program, offset paging of 200,
    /// query type d for insert and update, and AccessMode.SingleEntity. IsSynced ends true because
    /// an item URL is given; the permission flags keep the values the entity already had.
    /// </summary>
    private static void ConfigurePrograms(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "asset/v1/programs", "asset/v1/program", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
    }

    /// <summary>
    /// The tags and costs arrays of a program become the ProgramTags and ProgramCosts tables.
    /// </summary>
    private static void ConfigureProgramTags(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "Programs", "tags");
    }

    private static void ConfigureProgramCosts(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "Programs", "costs");
    }

    /// <summary>
    /// Same endpoint pattern as Programs, under asset/v1/landingPageTemplates; the permission flags
    /// keep the values the entity already had.
    /// </summary>
    private static void ConfigureLandingPageTemplates(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "asset/v1/landingPageTemplates", "asset/v1/landingPageTemplate", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
    }

    /// <summary>
    /// Only the plain LandingPages table, passed ApprovalState.Parameter, can insert, update or
    /// delete. DraftLandingPages and ApprovedLandingPages get false for all three, so their columns
    /// lose filter and update rights when DefineLandingPageColumns runs after this.
    /// </summary>
    private static void ConfigureLandingPages(MarketoObject entity, ApprovalState state)
    {
      ConfigureEndpoint(entity, "asset/v1/landingPages", "asset/v1/landingPage", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
      entity.Access = state;
      bool isAll = state == ApprovalState.Parameter;
      entity.IsUpdatable = isAll;
      entity.IsInsertable = isAll;
      entity.IsDeletable = isAll;
    }

    /// <summary>
    /// Content sections hang under LandingPages through the relative URL content, with update query
    /// g rather than d. IsSynced is cleared after ConfigureEndpoint, because the item URL content
    /// would have set it. Only the Draft table can insert, update or delete.
    /// </summary>
    private static void ConfigureLandingPageContents(MarketoObject entity, ApprovalState state)
    {
      ConfigureEndpoint(entity, "content", "content", LoadMode.Default, -1, PagingMode.None, "LandingPages", SpecialUpdateQueryType.d, SpecialUpdateQueryType.g, AccessMode.SingleEntity);
      entity.IsSynced = false;
      entity.Access = state;
      bool isDraft = state == ApprovalState.Draft;
      entity.IsUpdatable = isDraft;
      entity.IsInsertable = isDraft;
      entity.IsDeletable = isDraft;
    }

    /// <summary>
    /// Both segmentation tables use asset/v1/segmentation as list and item URL, a limit of 100, and
    /// no write rights. Access records Draft or Approved.
    /// </summary>
    private static void ConfigureSegmentations(MarketoObject entity, bool isDraft)
    {
      ConfigureEndpoint(entity, "asset/v1/segmentation", "asset/v1/segmentation", LoadMode.Default, 100, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      entity.Access = isDraft ? ApprovalState.Draft : ApprovalState.Approved;
    }

    /// <summary>
    /// Segments hang under the matching segmentation table through the relative URL segments.
    /// Setting the permissions before ConfigureEndpoint gives the same result as setting them
    /// after, because ConfigureEndpoint does not touch them.
    /// </summary>
    private static void ConfigureSegments(MarketoObject entity, bool isDraft)
    {
      string segmentationEntity = isDraft ? "DraftSegmentations" : "ApprovedSegmentations";
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      ConfigureEndpoint(entity, "segments", null, LoadMode.Default, -1, PagingMode.None, segmentationEntity, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.Access = isDraft ? ApprovalState.Draft : ApprovalState.Approved;
    }

    /// <summary>
    /// Snippets use asset/v1/snippets with item URL asset/v1/snippet; only the plain variant keeps
    /// write rights.
    /// </summary>
    private static void ConfigureSnippets(MarketoObject entity, ApprovalState state)
    {
      ConfigureEndpoint(entity, "asset/v1/snippets", "asset/v1/snippet", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
      entity.Access = state;
      // Draft variants get entity.IsSystem = true, as in ConfigureEmails and ConfigureEmailTemplates.
      entity.IsSystem = state == ApprovalState.Draft;
      bool isAll = state == ApprovalState.Parameter;
      entity.IsUpdatable = isAll;
      entity.IsInsertable = isAll;
      entity.IsDeletable = isAll;
    }

    /// <summary>
    /// Dynamic contents hang under the draft or approved snippet table through dynamicContent.
    /// DefaultValue is set to content and all write rights are cleared. IsSynced ends true from the
    /// item URL.
    /// </summary>
    private static void ConfigureSnippetDynamicContents(MarketoObject entity, bool isDraft)
    {
      string snippetEntity = isDraft ? "DraftSnippets" : "ApprovedSnippets";
      ConfigureEndpoint(entity, "dynamicContent", "dynamicContent", LoadMode.Default, -1, PagingMode.None, snippetEntity, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.DefaultValue = "content";
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Emails follow the snippet rules: Access records the state, the Draft table gets IsSystem,
    /// and only Parameter keeps insert, update and delete.
    /// </summary>
    private static void ConfigureEmails(MarketoObject entity, ApprovalState state)
    {
      ConfigureEndpoint(entity, "asset/v1/emails", "asset/v1/email", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
      entity.Access = state;
      entity.IsSystem = state == ApprovalState.Draft;
      bool isAll = state == ApprovalState.Parameter;
      entity.IsUpdatable = isAll;
      entity.IsInsertable = isAll;
      entity.IsDeletable = isAll;
    }

    /// <summary>
    /// Email templates differ from emails only in their URLs and in using insert query type b
    /// instead of d.
    /// </summary>
    private static void ConfigureEmailTemplates(MarketoObject entity, ApprovalState state)
    {
      ConfigureEndpoint(entity, "asset/v1/emailTemplates", "asset/v1/emailTemplate", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.b, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
      entity.Access = state;
      entity.IsSystem = state == ApprovalState.Draft;
      bool isAll = state == ApprovalState.Parameter;
      entity.IsUpdatable = isAll;
      entity.IsInsertable = isAll;
      entity.IsDeletable = isAll;
    }

    /// <summary>
    /// Email contents hang under DraftEmails or ApprovedEmails through content, with update query g
    /// and AccessMode.b. IsSynced ends true only for the approved table. Neither variant can write,
    /// so if this runs first, the gated columns of DefineEmailContentColumns end neither filterable
    /// nor updatable.
    /// </summary>
    private static void ConfigureEmailContents(MarketoObject entity, bool isDraft)
    {
      string emailEntity = isDraft ? "DraftEmails" : "ApprovedEmails";
      ConfigureEndpoint(entity, "content", "content", LoadMode.Default, -1, PagingMode.None, emailEntity, SpecialUpdateQueryType.d, SpecialUpdateQueryType.g, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      entity.IsSynced = !isDraft;
      entity.Access = isDraft ? ApprovalState.Draft : ApprovalState.Approved;
    }

    /// <summary>
    /// Files use query type b for both insert and update and cannot be deleted. Insert and update
    /// rights keep the values the entity already had.
    /// </summary>
    private static void ConfigureFiles(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "asset/v1/files", "asset/v1/file", LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.b, SpecialUpdateQueryType.b, AccessMode.b);
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Leads use LoadMode.c with the batch limit of 300 and an item URL, so IsSynced is true. Tags
    /// holds eleven API field names, starting with id, cookies and email.
    /// </summary>
    private static void ConfigureLeads(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/leads", "v1/lead", LoadMode.c, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSelectable = true;
      entity.Tags = new string[] { "id", "cookies", "email", "twitterId", "facebookId", "linkedInId", "sfdcAccountId", "sfdcContactId", "sfdcLeadId", "sfdcLeadOwnerId", "sfdcOpptyId" };
    }

    /// <summary>
    /// Deleted leads and lead changes both read activity endpoints in batches of 300 and have no
    /// write rights.
    /// </summary>
    private static void ConfigureDeletedLeads(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities/deletedleads", null, LoadMode.Default, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureLeadChanges(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities/leadchanges", null, LoadMode.Default, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// The fields and attributes arrays of a lead change become the LeadChangeFields and
    /// LeadChangeAttributes tables.
    /// </summary>
    private static void ConfigureLeadChangeFields(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "LeadChanges", "fields");
    }

    private static void ConfigureLeadChangeAttributes(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "LeadChanges", "attributes");
    }

    /// <summary>
    /// Activity types are read from v1/activities/types with no limit or paging and cannot be
    /// written.
    /// </summary>
    private static void ConfigureActivityTypes(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities/types", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Reads the same URL as ActivityTypes and, like ConfigureNestedEntity, stores ActivityTypes
    /// and attributes in Label and Description, so this table has both an endpoint and a container
    /// array. ConfigureEndpoint has already set Update to PagingMode.None.
    /// </summary>
    private static void ConfigureActivityTypeAttributes(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities/types", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
      entity.Label = "ActivityTypes";
      entity.Description = "attributes";
    }

    private static void ConfigureActivities(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities", null, LoadMode.Default, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Uses the activities URL with no limit or paging, marks the table IsSystem and not sortable,
    /// and clears write rights. Unlike ActivityTypeAttributes, it sets no container Label or
    /// Description.
    /// </summary>
    private static void ConfigureActivityAttributes(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/activities", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsSystem = true;
      entity.IsSortable = false;
      entity.IsDeletable = false;
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
    }

    /// <summary>
    /// Campaigns are read from v1/campaigns in batches of 300 and cannot be written.
    /// </summary>
    private static void ConfigureCampaigns(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/campaigns", null, LoadMode.Default, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureFolders(MarketoObject entity, bool withPrograms)
    {
      // PagingMode.PagePaging is used only by the two folder tables.
      ConfigureEndpoint(entity, "asset/v1/folders", "asset/v1/folder", LoadMode.Default, 200, PagingMode.PagePaging, null, SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.SingleEntity);
      // FoldersAndPrograms shares the URLs of Folders but is made read-only, not sortable and
      // IsSystem. Folders keeps whatever write rights the entity already had.
      if (withPrograms)
      {
        entity.IsUpdatable = false;
        entity.IsInsertable = false;
        entity.IsDeletable = false;
        entity.IsSortable = false;
        entity.IsSystem = true;
      }
    }

    /// <summary>
    /// Folder contents hang under Folders through content, with offset paging of 200. There is no
    /// item URL, so IsSynced is false, and all write rights are cleared.
    /// </summary>
    private static void ConfigureFolderContents(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "content", null, LoadMode.Default, 200, PagingMode.OffsetPaging, "Folders", SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsUpdatable = false;
      entity.IsInsertable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureTokens(MarketoObject entity)
    {
      // Tokens hang under FoldersAndPrograms, and this is the only table with AccessMode.d.
      ConfigureEndpoint(entity, "tokens", null, LoadMode.Default, -1, PagingMode.None, "FoldersAndPrograms", SpecialUpdateQueryType.d, SpecialUpdateQueryType.d, AccessMode.d);
      // Only insert is cleared; update and delete keep their prior values. DefaultValue is set to
      // tokens.
      entity.IsInsertable = false;
      entity.DefaultValue = "tokens";
    }

    /// <summary>
    /// Lists pass the same URL as list and item URL, so IsSynced is true, and they cannot be
    /// written.
    /// </summary>
    private static void ConfigureLists(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/lists", "v1/lists", LoadMode.Default, 300, PagingMode.BatchSize, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureListMembers(MarketoObject entity)
    {
      // A child of Lists through the relative URL "leads", and the only table with AccessMode.MultipleEntities.
      ConfigureEndpoint(entity, "leads", null, LoadMode.Default, 300, PagingMode.BatchSize, "Lists", SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.MultipleEntities);
      // Only insert is cleared for list members; update and delete keep their prior values.
      entity.IsInsertable = false;
    }

    /// <summary>
    /// Channels are read from asset/v1/channels with offset paging of 200 and cannot be written.
    /// </summary>
    private static void ConfigureChannels(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "asset/v1/channels", null, LoadMode.Default, 200, PagingMode.OffsetPaging, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// The progressionStatuses array of a channel becomes the ChannelProgressionStatuses table.
    /// </summary>
    private static void ConfigureChannelProgressionStatuses(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "Channels", "progressionStatuses");
    }

    private static void ConfigureDailyUsages(MarketoObject entity)
    {
      // Usage and error statistics have no limit and use PagingMode.None. Their detail tables read the
      // nested "users" and "errors" arrays.
      ConfigureEndpoint(entity, "v1/stats/usage", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    /// <summary>
    /// Each statistics detail table points back to its statistics table and to that table's users
    /// or errors array.
    /// </summary>
    private static void ConfigureDailyUsageDetails(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "DailyUsages", "users");
    }

    /// <summary>
    /// Same settings as DailyUsages, under v1/stats/usage/last7days.
    /// </summary>
    private static void ConfigureLastSevenDaysUsages(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/stats/usage/last7days", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsInsertable = false;
      entity.IsUpdatable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureLastSevenDaysUsageDetails(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "LastSevenDaysUsages", "users");
    }

    /// <summary>
    /// Daily errors are read from v1/stats/errors with no limit or paging and cannot be written.
    /// </summary>
    private static void ConfigureDailyErrors(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/stats/errors", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsUpdatable = false;
      entity.IsInsertable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureDailyErrorDetails(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "DailyErrors", "errors");
    }

    /// <summary>
    /// Same settings as DailyErrors, under v1/stats/errors/last7days.
    /// </summary>
    private static void ConfigureLastSevenDaysErrors(MarketoObject entity)
    {
      ConfigureEndpoint(entity, "v1/stats/errors/last7days", null, LoadMode.Default, -1, PagingMode.None, null, SpecialUpdateQueryType.h, SpecialUpdateQueryType.h, AccessMode.b);
      entity.IsUpdatable = false;
      entity.IsInsertable = false;
      entity.IsDeletable = false;
    }

    private static void ConfigureLastSevenDaysErrorDetails(MarketoObject entity)
    {
      ConfigureNestedEntity(entity, "LastSevenDaysErrors", "errors");
    }

    /// <summary>
    /// Runs once, before the first use of the class, and fills AllEntityNames and
    /// AllowedFieldNames. The Configure and Define methods read neither collection; of the methods
    /// here, only RestrictFieldsToAllowedNames depends on this having run.
    /// </summary>
    static EntityMetadataCatalog()
    {
      AllEntityNames = new string[] { "Leads", "Partitions", "Lists", "ListMembers", "Campaigns", "Activities", "ActivityTypes", "LeadChanges", "DeletedLeads", "Folders", "FolderContents", "Files", "Tokens", "FoldersAndPrograms", "EmailTemplates", "ApprovedEmailTemplates", "DraftEmailTemplates", "Emails", "ApprovedEmails", "DraftEmails", "ApprovedEmailContents", "DraftEmailContents", "Snippets", "ApprovedSnippets", "DraftSnippets", "ApprovedSnippetDynamicContents", "DraftSnippetDynamicContents", "ApprovedSegments", "DraftSegments", "ApprovedSegmentations", "DraftSegmentations", "LandingPageTemplates", "LandingPages", "DraftLandingPages", "ApprovedLandingPages", "DraftLandingPageContents", "ApprovedLandingPageContents", "Programs", "Channels", "Tags", "Opportunities", "OpportunityRoles", "Companies", "SalesPersons", "DailyUsages", "DailyErrors", "LastSevenDaysErrors", "LastSevenDaysUsages", "ChannelProgressionStatuses", "ActivityAttributes", "ActivityTypeAttributes", "DailyUsageDetails", "DailyErrorDetails", "LastSevenDaysErrorDetails", "LastSevenDaysUsageDetails", "ProgramTags", "ProgramCosts" };
      // Five entities get allowed API field names: Leads only email, Opportunities five names,
      // OpportunityRoles four, Companies two and SalesPersons one.
      AllowedFieldNames = new Dictionary<string, HashSet<string>>
      {
        { "Leads", new HashSet<string> { "email" } },
        { "Opportunities", new HashSet<string> { "externalOpportunityId", "name", "description", "amount", "source" } },
        { "OpportunityRoles", new HashSet<string> { "externalOpportunityId", "leadId", "role", "isPrimary" } },
        { "Companies", new HashSet<string> { "externalCompanyId", "company" } },
        { "SalesPersons", new HashSet<string> { "externalSalesPersonId" } }
      };
    }
  }
}

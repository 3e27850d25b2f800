/*
 * Describes a MailChimp account as a set of relational tables. PopulateObjects registers each
 * table with its API path, a result name and, for child tables, the parent table and linking
 * column. PopulateObject then dispatches by table name to a builder that adds that table's columns
 * and the key links between tables. Every builder goes through a few CreateField overloads that
 * end in one method, which sets the API name, native type, DbType, length, key and search flags;
 * ToDbType maps native types to DbType. ListMembers alone depends on account data:
 * BuildCustomFields queries the Lists and ListMergeFields tables through the stored connection and
 * reconciles merge fields across lists according to the merge-field options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Overrides PopulateObjects and PopulateObject instead of calling them. Nothing in this class
  /// invokes either one, so when tables and columns get built is decided by the SchemaObjectCache
  /// base. Its only state beyond the base is the connection and the merge-field options handed to
  /// the constructor.
  /// </summary>
  internal sealed class MailChimpSchemaBuilder : SchemaObjectCache
  {
    /// <summary>
    /// Used only by BuildCustomFields, which runs SELECT statements against this same schema's
    /// Lists and ListMergeFields tables through it. Building the ListMembers columns can therefore
    /// issue queries on this connection.
    /// </summary>
    private MailChimpConnection connection;
    /// <summary>
    /// Read by BuildFieldsForListMembers and BuildCustomFields. GetMergeFieldsBehavior decides
    /// whether merge fields are detected at all and how names shared between lists are reconciled
    /// (JoinCommon and JoinAll take distinct paths). GetUseMergeTagAsFieldName decides whether a
    /// custom column is named after the merge tag or after its display name. The options are
    /// queried on every use rather than copied into fields.
    /// </summary>
    private MailChimpConnection2 mergeFieldsOptions;

    /// <summary>
    /// The name mapper goes to the base class; the connection and the merge-field options are only
    /// stored. No tables or columns are built here.
    /// </summary>
    internal MailChimpSchemaBuilder(MailChimpConnection connection, INameMapper context, MailChimpConnection2 mergeFieldsOptions)
      : base(context)
    {
      this.mergeFieldsOptions = mergeFieldsOptions;
      this.connection = connection;
    }

    /// <summary>
    /// Every table created by CreateTable is a ApiTableInfo, so the casts in DefineTable and
    /// ConfigureTable rely on this override.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new ApiTableInfo(this);
    }

    /// <summary>
    /// Registers a table through AddObject and fills in its API data. api goes to TableApiName and
    /// returnApi to ReturnField, and the two can differ: Clicked uses click-details and
    /// urls_clicked. A child table also stores its parent table name in ValueLabel and the linking
    /// column in DefaultValue. ListMemberNotes, for example, gets ListMembers and EmailHash. A
    /// top-level table leaves both at null.
    /// </summary>
    internal ApiTableInfo DefineTable(string name, string api, string returnApi, string parentName = null, string parentFieldName = null)
    {
      ApiTableInfo obj = (ApiTableInfo)base.AddObject(name);
      obj.TableApiName = api;
      obj.ReturnField = returnApi;
      obj.ValueLabel = parentName;
      obj.DefaultValue = parentFieldName;
      return obj;
    }
    /// <summary>
    /// Same registration as DefineTable, plus IsReadOnly turned on and the delete, update and
    /// visibility flags turned off. Callers re-enable what they need afterwards: several report
    /// tables set IsSelectable back on, and some also clear IsInsertable. This method repeats the
    /// DefineTable assignments rather than calling DefineTable, so a property added to one must be
    /// added to the other by hand.
    /// </summary>
    internal ApiTableInfo DefineReadOnlyTable(string name, string api, string returnApi, string parentName = null, string parentFieldName = null)
    {
      ApiTableInfo obj = (ApiTableInfo)base.AddObject(name);
      obj.IsReadOnly = true;
      obj.IsDeletable = false;
      obj.IsUpdatable = false;
      obj.IsVisible = false;
      obj.TableApiName = api;
      obj.ReturnField = returnApi;
      obj.ValueLabel = parentName;
      obj.DefaultValue = parentFieldName;
      return obj;
    }

    /// <summary>
    /// Registers all 37 tables. Their columns are added separately, per table, by PopulateObject.
    /// Parent chains can be several levels deep: ListMemberNotes points to ListMembers by
    /// EmailHash, and ListMembers points to Lists by ListId. Several API paths repeat: members five
    /// times, segments twice, activity twice. For tables sharing a path, the parent table and
    /// column, or the table name, are what tell them apart.
    /// </summary>
    protected override void PopulateObjects()
    {
      // The two file-manager tables use a two-segment path; all the other tables here use a single
      // segment.
      var folders = DefineTable("Folders", "file-manager/folders", "folders");

      var files = DefineTable("Files", "file-manager/files", "files");

      var campaigns = DefineTable("Campaigns", "campaigns", "campaigns");

      var campaignFolders = DefineTable("CampaignFolders", "campaign-folders", "folders");

      // First child table. Its parent is Campaigns, linked through the CampaignId column that
      // BuildFieldsForCampaignFeedbacks defines.
      var campaignFeedbacks = DefineTable("CampaignFeedbacks", "feedback", "feedback", "Campaigns", "CampaignId");
      
      var templates = DefineTable("Templates", "templates", "templates");

      var templateFolders = DefineTable("TemplateFolders", "template-folders", "folders");

      var lists = DefineTable("Lists", "lists", "lists");

      var listMembers = DefineTable("ListMembers", "members", "members", "Lists", "ListId");

      var listMergeFields = DefineTable("ListMergeFields", "merge-fields", "merge_fields", "Lists", "ListId");

      // A grandchild of Lists: the parent is ListMembers and the linking column is EmailHash, not
      // ListId.
      var listMemberNotes = DefineTable("ListMemberNotes", "notes", "notes", "ListMembers", "EmailHash");

      var interestGroupCategories = DefineTable("InterestGroupCategories", "interest-categories", "categories", "Lists", "ListId");

      var interestGroups = DefineTable("InterestGroups", "interests", "interests", "InterestGroupCategories", "InterestGroupCategoryId");

      var staticSegments = DefineTable("StaticSegments", "segments", "segments", "Lists", "ListId");

      // Same path and result name as SavedSegmentMembers and ListMembers. Here the parent is
      // StaticSegments, linked by SegmentId.
      var staticSegmentMembers = DefineTable("StaticSegmentMembers", "members", "members", "StaticSegments", "SegmentId");
      // Only updates are turned off. DefineTable leaves every other table flag as the base
      // definition has it.
      staticSegmentMembers.IsUpdatable = false;

      // Same path, result name, parent and column as StaticSegments. The two tables differ only in
      // name and in the columns their builders add.
      var savedSegments = DefineTable("SavedSegments", "segments", "segments", "Lists", "ListId");

      // Writable but not insertable. UseParentFieldForSelect is cleared here and on ten of the
      // read-only tables below.
      var listWebhooks = DefineTable("ListWebhooks", "webhooks", "webhooks", "Lists", "ListId");
      listWebhooks.IsInsertable = false;
      listWebhooks.UseParentFieldForSelect = false;

      // Read-only counterpart of StaticSegmentMembers on the same members path, with SavedSegments
      // as the parent table.
      var savedSegmentMembers = DefineReadOnlyTable("SavedSegmentMembers", "members", "members", "SavedSegments", "SegmentId");

      var conversations = DefineReadOnlyTable("Conversations", "conversations", "conversations");

      // The result name conversation_messages differs from the path segment messages, so the two
      // DefineReadOnlyTable arguments are not interchangeable.
      var conversationMessages = DefineReadOnlyTable("ConversationMessages", "messages", "conversation_messages", "Conversations", "ConversationId");

      var automations = DefineReadOnlyTable("Automations", "automations", "automations");

      var automationEmails = DefineReadOnlyTable("AutomationEmails", "emails", "emails", "Automations", "AutomationId");

      // First of eight tables given the ParentApiName reports: Clicked, ClickedMembers, Locations,
      // SentTo, CampaignAbuses, CampaignAdvices, CampaignUnsubscribedMembers and
      // CampaignEmailActivities.
      var clicked = DefineReadOnlyTable("Clicked", "click-details", "urls_clicked", "Campaigns", "CampaignId");
      clicked.ParentApiName = "reports";
      // DefineReadOnlyTable does not set IsSelectable. Seven of the eight reports tables turn it
      // on explicitly; ClickedMembers is the one that does not.
      clicked.IsSelectable = true;

      // Its parent is Clicked, linked by LinkId. This makes it a grandchild of Campaigns under the
      // reports parent API name.
      var clickedMembers = DefineReadOnlyTable("ClickedMembers", "members", "members", "Clicked", "LinkId");
      // Gets the reports parent API name but, unlike its parent table Clicked, no explicit
      // IsSelectable.
      clickedMembers.ParentApiName = "reports";

      var listClients = DefineReadOnlyTable("ListClients", "clients", "clients", "Lists", "ListId");
      listClients.UseParentFieldForSelect = false;

      var listActivities = DefineReadOnlyTable("ListActivities", "activity", "activity", "Lists", "ListId");
      listActivities.UseParentFieldForSelect = false;

      // Read-only report table with all three extra settings: the reports parent API name,
      // IsSelectable on and UseParentFieldForSelect off.
      var locations = DefineReadOnlyTable("Locations", "locations", "locations", "Campaigns", "CampaignId");
      locations.ParentApiName = "reports";
      locations.IsSelectable = true;
      locations.UseParentFieldForSelect = false;


      // Read-only, but IsInsertable is cleared explicitly as well. DefineReadOnlyTable itself
      // never touches IsInsertable.
      var sentTo = DefineReadOnlyTable("SentTo", "sent-to", "sent_to", "Campaigns", "CampaignId");
      sentTo.IsInsertable = false;
      sentTo.ParentApiName = "reports";
      sentTo.IsSelectable = true;

      var listMemberGoals = DefineReadOnlyTable("ListMemberGoals", "goals", "goals", "ListMembers", "EmailHash");
      listMemberGoals.UseParentFieldForSelect = false;

      var listMemberActivities = DefineReadOnlyTable("ListMemberActivities", "activity", "activity", "ListMembers", "EmailHash");
      listMemberActivities.UseParentFieldForSelect = false;

      var listMemberTags = DefineReadOnlyTable("ListMemberTags", "tags", "tags", "ListMembers", "EmailHash");
      listMemberTags.UseParentFieldForSelect = false;

      var twitterLeadGenCards = DefineReadOnlyTable("TwitterLeadGenerationCards", "twitter-lead-gen-cards", "twitter_lead_gen_cards", "Lists", "ListId");
      twitterLeadGenCards.IsInsertable = false;
      twitterLeadGenCards.UseParentFieldForSelect = false;

      // The path abuse-reports and the result name abuse_reports differ only in separator, so each
      // must be passed in its own form.
      var campaignAbuses = DefineReadOnlyTable("CampaignAbuses", "abuse-reports", "abuse_reports", "Campaigns", "CampaignId");
      campaignAbuses.ParentApiName = "reports";
      campaignAbuses.IsSelectable = true;
      campaignAbuses.UseParentFieldForSelect = false;

      var campaignAdvices = DefineReadOnlyTable("CampaignAdvices", "advice", "advice", "Campaigns", "CampaignId");
      campaignAdvices.ParentApiName = "reports";
      campaignAdvices.IsSelectable = true;
      campaignAdvices.UseParentFieldForSelect = false;

      // The path segment is unsubscribed, while the result name is unsubscribes.
      var campaignUnsubscribedMembers = DefineReadOnlyTable("CampaignUnsubscribedMembers", "unsubscribed", "unsubscribes", "Campaigns", "CampaignId");
      campaignUnsubscribedMembers.ParentApiName = "reports";
      campaignUnsubscribedMembers.IsSelectable = true;

      // The path email-activity pairs with the result name emails, the same result name
      // AutomationEmails uses.
      var campaignEmailActivities = DefineReadOnlyTable("CampaignEmailActivities", "email-activity", "emails", "Campaigns", "CampaignId");
      campaignEmailActivities.ParentApiName = "reports";
      campaignEmailActivities.IsSelectable = true;
      campaignEmailActivities.IsInsertable = false;

      // Same path, result name, parent table and linking column as ListMembers. The two
      // definitions differ only in table name, the flags set here and the columns their builders
      // add.
      var listMemberInterests = DefineReadOnlyTable("ListMemberInterests", "members", "members", "Lists", "ListId");
      listMemberInterests.IsInsertable = false;
      listMemberInterests.UseParentFieldForSelect = false;
    }

    /// <summary>
    /// Dispatches on the table name to the matching builder. Each of the 37 names registered in
    /// PopulateObjects has a case here. Any other name throws NotSupportedException carrying that
    /// name, so a new table needs both a registration there and a case here.
    /// </summary>
    protected override void PopulateObject(EntityDefinition obj)
    {
      switch (obj.Name)
      {
        case "Folders":
          BuildFieldsForFolders((ApiTableInfo)obj);
          break;
        case "Files":
          BuildFieldsForFiles((ApiTableInfo)obj);
          break;
        case "Campaigns":
          BuildFieldsForCampaigns((ApiTableInfo)obj);
          break;
        case "CampaignFolders":
          BuildFieldsForCampaignFolders((ApiTableInfo)obj);
          break;
        case "CampaignFeedbacks":
          BuildFieldsForCampaignFeedbacks((ApiTableInfo)obj);
          break;
        case "Templates":
          BuildFieldsForTemplates((ApiTableInfo)obj);
          break;
        case "TemplateFolders":
          BuildFieldsForTemplateFolders((ApiTableInfo)obj);
          break;
        case "Lists":
          BuildFieldsForLists((ApiTableInfo)obj);
          break;
        case "ListMembers":
          BuildFieldsForListMembers((ApiTableInfo)obj);
          break;
        case "ListMergeFields":
          BuildFieldsForListMergeFields((ApiTableInfo)obj);
          break;
        case "ListMemberNotes":
          BuildFieldsForListMemberNotes((ApiTableInfo)obj);
          break;
        case "InterestGroupCategories":
          BuildFieldsForInterestGroupCategories((ApiTableInfo)obj);
          break;
        case "InterestGroups":
          BuildFieldsForInterestGroups((ApiTableInfo)obj);
          break;
        case "StaticSegments":
          BuildFieldsForStaticSegments((ApiTableInfo)obj);
          break;
        case "StaticSegmentMembers":
          BuildFieldsForStaticSegmentMembers((ApiTableInfo)obj);
          break;
        case "SavedSegments":
          BuildFieldsForSavedSegments((ApiTableInfo)obj);
          break;
        case "ListWebhooks":
          BuildFieldsForListWebhooks((ApiTableInfo)obj);
          break;
        case "SavedSegmentMembers":
          BuildFieldsForSavedSegmentMembers((ApiTableInfo)obj);
          break;
        case "ListMemberInterests":
          BuildFieldsForListMemberInterests((ApiTableInfo)obj);
          break;
        case "Clicked":
          BuildFieldsForClicked((ApiTableInfo)obj);
          break;
        case "ClickedMembers":
          BuildFieldsForClickedMembers((ApiTableInfo)obj);
          break;
        case "Conversations":
          BuildFieldsForConversations((ApiTableInfo)obj);
          break;
        case "ConversationMessages":
          BuildFieldsForConversationMessages((ApiTableInfo)obj);
          break;
        case "Automations":
          BuildFieldsForAutomations((ApiTableInfo)obj);
          break;
        case "AutomationEmails":
          BuildFieldsForAutomationEmails((ApiTableInfo)obj);
          break;
        case "ListClients":
          BuildFieldsForListClients((ApiTableInfo)obj);
          break;
        case "ListActivities":
          BuildFieldsForListActivities((ApiTableInfo)obj);
          break;
        case "SentTo":
          BuildFieldsForSentTo((ApiTableInfo)obj);
          break;
        case "ListMemberGoals":
          BuildFieldsForListMemberGoals((ApiTableInfo)obj);
          break;
        case "ListMemberActivities":
          BuildFieldsForListMemberActivities((ApiTableInfo)obj);
          break;
        case "ListMemberTags":
          BuildFieldsForListMemberTags((ApiTableInfo)obj);
          break;
        case "TwitterLeadGenerationCards":
          BuildFieldsForTwitterLeadGenerationCards((ApiTableInfo)obj);
          break;
        case "Locations":
          BuildFieldsForLocations((ApiTableInfo)obj);
          break;
        case "CampaignAbuses":
          BuildFieldsForCampaignAbuses((ApiTableInfo)obj);
          break;
        case "CampaignAdvices":
          BuildFieldsForCampaignAdvices((ApiTableInfo)obj);
          break;
        case "CampaignUnsubscribedMembers":
          BuildFieldsForCampaignUnsubscribedMembers((ApiTableInfo)obj);
          break;
        case "CampaignEmailActivities":
          BuildFieldsForCampaignEmailActivities((ApiTableInfo)obj);
          break;
        default:
          throw new NotSupportedException(obj.Name);
      }
    }

    /// <summary>
    /// The widest table. Top-level columns come first. Nested members come next, under settings,
    /// recipients, variate_settings, rss_opts, tracking, social_card, delivery_status and
    /// report_summary, added with the parent-name overload. Links run both ways: AddIndex entries
    /// here describe child tables that point at Campaigns.Id, and AddUniqueKey entries describe
    /// this table's own ListId, FolderId and TemplateId pointing at Lists, CampaignFolders and
    /// Templates.
    /// </summary>
    private void BuildFieldsForCampaigns(ApiTableInfo obj)
    {
      // Seven arguments ending in true select the shared overload with primary set. The field
      // becomes the key and is neither indexed, filterable nor updatable. The filter block runs
      // after the primary block, so the key is still searchable by Equality. Length 50 is kept
      // because String maps to DbType.String.
      var reference_FieldId = CreateField(obj, "Id", "id",
        MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      // Each AddIndex on this table stores this table's key field in ReferencedTable, the child
      // table's name in ParentColumn and the child's linking column in ReferencedColumn. Here that
      // is the CampaignFeedbacks column CampaignId. BuildFieldsForCampaignFeedbacks records the
      // same link from its side with AddUniqueKey("Campaigns").
      var reference_CampaignFeedbacks = obj.AddIndex("CampaignFeedbacks");
      reference_CampaignFeedbacks.ReferencedTable = reference_FieldId;
      reference_CampaignFeedbacks.ParentColumn = "CampaignFeedbacks";
      reference_CampaignFeedbacks.ReferencedColumn = "CampaignId";

      var reference_SentTo = obj.AddIndex("SentTo");
      reference_SentTo.ReferencedTable = reference_FieldId;
      reference_SentTo.ParentColumn = "SentTo";
      reference_SentTo.ReferencedColumn = "CampaignId";

      var reference_Clicked = obj.AddIndex("Clicked");
      reference_Clicked.ReferencedTable = reference_FieldId;
      reference_Clicked.ParentColumn = "Clicked";
      reference_Clicked.ReferencedColumn = "CampaignId";

      var reference_ClickedMembers = obj.AddIndex("ClickedMembers");
      reference_ClickedMembers.ReferencedTable = reference_FieldId;
      reference_ClickedMembers.ParentColumn = "ClickedMembers";
      reference_ClickedMembers.ReferencedColumn = "CampaignId";

      var reference_Locations = obj.AddIndex("Locations");
      reference_Locations.ReferencedTable = reference_FieldId;
      reference_Locations.ParentColumn = "Locations";
      reference_Locations.ReferencedColumn = "CampaignId";

      var reference_CampaignAbuses = obj.AddIndex("CampaignAbuses");
      reference_CampaignAbuses.ReferencedTable = reference_FieldId;
      reference_CampaignAbuses.ParentColumn = "CampaignAbuses";
      reference_CampaignAbuses.ReferencedColumn = "CampaignId";

      var reference_CampaignAdvices = obj.AddIndex("CampaignAdvices");
      reference_CampaignAdvices.ReferencedTable = reference_FieldId;
      reference_CampaignAdvices.ParentColumn = "CampaignAdvices";
      reference_CampaignAdvices.ReferencedColumn = "CampaignId";

      var reference_CampaignUnsubscribedMembers = obj.AddIndex("CampaignUnsubscribedMembers");
      reference_CampaignUnsubscribedMembers.ReferencedTable = reference_FieldId;
      reference_CampaignUnsubscribedMembers.ParentColumn = "CampaignUnsubscribedMembers";
      reference_CampaignUnsubscribedMembers.ReferencedColumn = "CampaignId";

      var reference_ListMemberActivities = obj.AddIndex("ListMemberActivities");
      reference_ListMemberActivities.ReferencedTable = reference_FieldId;
      reference_ListMemberActivities.ParentColumn = "ListMemberActivities";
      reference_ListMemberActivities.ReferencedColumn = "CampaignId";

      // ListMemberActivities points at Campaigns through two columns, CampaignId and
      // ParentCampaignId. The second link is registered under its own index name. On the child
      // side it pairs with AddUniqueKey("ParentCampaigns").
      var reference_ListMemberActivities_ParentCampaign = obj.AddIndex("ListMemberActivities_ParentCampaign");
      reference_ListMemberActivities_ParentCampaign.ReferencedTable = reference_FieldId;
      reference_ListMemberActivities_ParentCampaign.ParentColumn = "ListMemberActivities";
      reference_ListMemberActivities_ParentCampaign.ReferencedColumn = "ParentCampaignId";



      // The parent-name overload keeps the length of 150 because the type is String. It stores
      // settings as ParentFieldName, leaves the field filterable and updatable, and writes the
      // final false into IsAutoIncrement.
      int nameLength = 150;
      var field_Subject = CreateField(obj, "Subject", "subject_line", "settings", MailChimpNativeType.String, false, nameLength, false);
      // IsAutoIncrement carries the required flag throughout this class. Setting it here gives the
      // same result as passing true as the helper's last argument.
      field_Subject.IsAutoIncrement = true;

      int titleLength = 150;
      var field_Title = CreateField(obj, "Title", "title", "settings", MailChimpNativeType.String, false, titleLength, false);

      var field_FromName = CreateField(obj, "FromName", "from_name", "settings", MailChimpNativeType.String, false, 100, false);
      field_FromName.IsAutoIncrement = true;

      var field_ReplyTo = CreateField(obj, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, false, 100, false);
      field_ReplyTo.IsAutoIncrement = true;

      var field_ToName = CreateField(obj, "ToName", "to_name", "settings", MailChimpNativeType.String, false, 100, false);

      // CreateRequiredField's last argument is updateable, not primary. Passing false already
      // makes Type non-updatable, and the assignment after the choice list sets the same value
      // again.
      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, false);
      // Each NamedValue pairs a capitalised Name with the lower-case API string in Value, for
      // example Absplit with absplit.
      field_Type.Columns = new[] {
          new NamedValue {Name = "Regular", Value = "regular"},
          new NamedValue {Name = "Plaintext", Value = "plaintext"},
          new NamedValue {Name = "Absplit", Value = "absplit"},
          new NamedValue {Name = "Rss", Value = "rss"},
          new NamedValue {Name = "Variate", Value = "variate"}
      };
      field_Type.IsUpdatable = false;

      // Six arguments select the read-only overload, which clears IsFilterable and IsUpdatable.
      // The shared overload has already made the field searchable by Equality, so Status can be
      // filtered on but not written.
      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Status.Columns = new[] {
          new NamedValue {Name = "Save", Value = "save"},
          new NamedValue {Name = "Paused", Value = "paused"},
          new NamedValue {Name = "Schedule", Value = "schedule"},
          new NamedValue {Name = "Sending", Value = "sending"},
          new NamedValue {Name = "Sent", Value = "sent"}
      };

      // Comparison and Range are combined as flags, so date columns accept both kinds of filter.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "create_time",
        MailChimpNativeType.DateTime, FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_SendTime = CreateField(obj, "SendTime", "send_time",
        MailChimpNativeType.DateTime, FilterOperation.Comparison | FilterOperation.Range, 100);

      // Read-only through the six-argument overload. The length of 100 is dropped because Long
      // maps to Int64.
      var field_EmailsSent = CreateField(obj, "EmailsSent", "emails_sent",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_ArchiveUrl = CreateField(obj, "ArchiveUrl", "archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_LongArchiveUrl = CreateField(obj, "LongArchiveUrl", "long_archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_ContentType = CreateField(obj, "ContentType", "content_type",
        MailChimpNativeType.String, FilterOperation.None, 100);

      // Parent-name overload with readOnly true; length and required take their defaults of 100
      // and false. The length is ignored because only DbType.String fields keep one.
      var field_RecipientCount = CreateField(obj, "RecipientCount", "recipient_count", "recipients",
        MailChimpNativeType.Long, true);

      // Built as a writable member of recipients. It is then marked required, indexed and
      // searchable by Equality by hand, because the parent-name overload always passes
      // FilterOperation.None.
      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients",
        MailChimpNativeType.String, false, 50, false);
      field_ListId.IsAutoIncrement = true;
      field_ListId.IsIndexed = true;
      field_ListId.IsSearchable = true;
      field_ListId.SupportedFilterOperation = FilterOperation.Equality;

      // AddUniqueKey records the other direction: ReferencedTable is this table's own ListId
      // field, ParentColumn names the parent table Lists and ReferencedColumn its Id.
      // BuildFieldsForLists registers the matching AddIndex for Campaigns.ListId.
      var reference = obj.AddUniqueKey("Lists");
      reference.ReferencedTable = field_ListId;
      reference.ParentColumn = "Lists";
      reference.ReferencedColumn = "Id";

      // Searchable by Equality like ListId but not required, and not indexed by this builder.
      var field_FolderId = CreateField(obj, "FolderId", "folder_id", "settings",
        MailChimpNativeType.String, false, 50, false);
      field_FolderId.IsSearchable = true;
      field_FolderId.SupportedFilterOperation = FilterOperation.Equality;

      var reference2 = obj.AddUniqueKey("CampaignFolders");
      reference2.ReferencedTable = field_FolderId;
      reference2.ParentColumn = "CampaignFolders";
      reference2.ReferencedColumn = "Id";

      // Writable through the parent-name overload, then made non-updatable; it stays filterable.
      var field_TemplateId = CreateField(obj, "TemplateId", "template_id", "settings",
        MailChimpNativeType.Long, false, 100, false);
      field_TemplateId.IsUpdatable = false;

      var reference3 = obj.AddUniqueKey("Templates");
      reference3.ReferencedTable = field_TemplateId;
      reference3.ParentColumn = "Templates";
      reference3.ReferencedColumn = "Id";

      var field_UseConverstation = CreateField(obj, "UseConversation", "use_conversation", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_Authenticate = CreateField(obj, "Authenticate", "authenticate", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_AutoFooter = CreateField(obj, "AutoFooter", "auto_footer", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_InlineCss = CreateField(obj, "InlineCss", "inline_css", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_AutoTweet = CreateField(obj, "AutoTweet", "auto_tweet", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_FbComments = CreateField(obj, "FbComments", "fb_comments", "settings",
          MailChimpNativeType.Boolean, false, 100, false);

      // readOnly true here, so the field is neither filterable nor updatable, unlike the other
      // settings flags around it.
      var field_TimeWarp = CreateField(obj, "TimeWarp", "timewarp", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_DragAndDrop = CreateField(obj, "DragAndDrop", "drag_and_drop", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_Variate_WinningCominationId = CreateField(obj, "Variate_WinningCombinationId", "winning_combination_id", "variate_settings",
          MailChimpNativeType.String, false, 100, false);

      var field_Variate_WinningCampaignId = CreateField(obj, "Variate_WinningCampaignId", "winning_campaign_id", "variate_settings",
          MailChimpNativeType.String, false, 100, false);

      // The longest Value, total_revenue, is 13 characters, within the length of 20 given here.
      var field_Variate_WinningCriteria = CreateField(obj, "Variate_WinnerCriteria", "winner_criteria", "variate_settings",
          MailChimpNativeType.Enum, false, 20, false);
      field_Variate_WinningCriteria.Columns = new[] {
          new NamedValue {Name = "Opens", Value = "opens"},
          new NamedValue {Name = "Clicks", Value = "clicks"},
          new NamedValue {Name = "Manual", Value = "manual"},
          new NamedValue {Name = "TotalRevenue", Value = "total_revenue"}
      };

      var field_Variate_WaitTime = CreateField(obj, "Variate_WaitTime", "wait_time", "variate_settings",
          MailChimpNativeType.Long, false, 100, false);

      var field_Variate_TestSize = CreateField(obj, "Variate_TestSize", "test_size", "variate_settings",
          MailChimpNativeType.Long, false, 100, false);

      // JsonArray maps to DbType.String, so the length of 1000 is kept for these array-valued
      // members.
      var field_Variate_SubjectLines = CreateField(obj, "Variate_SubjectLines", "subject_lines", "variate_settings",
          MailChimpNativeType.JsonArray, false, 1000, false);

      var field_Variate_SendTimes = CreateField(obj, "Variate_SendTimes", "send_times", "variate_settings",
          MailChimpNativeType.JsonArray, false, 1000, false);

      var field_Variate_FromNames = CreateField(obj, "Variate_FromNames", "from_names", "variate_settings",
          MailChimpNativeType.JsonArray, false, 1000, false);

      var field_Variate_ReplyToAddresses = CreateField(obj, "Variate_ReplyToAddresses", "reply_to_addresses", "variate_settings",
          MailChimpNativeType.JsonArray, false, 1000, false);

      var field_RSS_FeedUrl = CreateField(obj, "RSS_FeedUrl", "feed_url", "rss_opts",
          MailChimpNativeType.String, false, 100, false);

      // The longest of the three values, monthly, is seven characters, within the length of 10.
      var field_RSS_Frequency = CreateField(obj, "RSS_Frequency", "frequency", "rss_opts",
          MailChimpNativeType.Enum, false, 10, false);
      field_RSS_Frequency.Columns = new[] {
          new NamedValue {Name = "Daily", Value = "daily"},
          new NamedValue {Name = "Weekly", Value = "weekly"},
          new NamedValue {Name = "Monthly", Value = "monthly"}
      };

      var field_RSS_ConstrainRSSImg = CreateField(obj, "RSS_ConstrainRSSImg", "constrain_rss_img", "rss_opts",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_RSS_LastSent = CreateField(obj, "RSS_LastSent", "last_sent", "rss_opts",
          MailChimpNativeType.DateTime, true, 100, false);

      var field_Tracking_Opens = CreateField(obj, "Tracking_Opens", "opens", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_Tracking_HtmlClicks = CreateField(obj, "Tracking_HtmlClicks", "html_clicks", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);
      // Wherever a field in this class gets a non-empty DefaultValue, IsForeignKey is set to true
      // with it. BuildCustomFields follows the same rule by deriving IsForeignKey from whether a
      // default exists. Defaults are stored as strings even for Boolean fields.
      field_Tracking_HtmlClicks.IsForeignKey = true;
      field_Tracking_HtmlClicks.DefaultValue = "true";

      var field_Tracking_TextClicks = CreateField(obj, "Tracking_TextClicks", "text_clicks", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);
      field_Tracking_TextClicks.IsForeignKey = true;
      field_Tracking_TextClicks.DefaultValue = "true";
      // Text clicks is also marked RequiredForUpdate; HTML clicks carries only the default.
      field_Tracking_TextClicks.RequiredForUpdate = true;

      var field_Tracking_GoalTracking = CreateField(obj, "Tracking_GoalTracking", "goal_tracking", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_Tracking_Ecomm360 = CreateField(obj, "Tracking_Ecomm360", "ecomm360", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_Tracking_GoogleAnalytics = CreateField(obj, "Tracking_GoogleAnalytics", "google_analytics", "tracking",
          MailChimpNativeType.String, false, 100, false);

      var field_Tracking_ClickTale = CreateField(obj, "Tracking_ClickTale", "clicktale", "tracking",
          MailChimpNativeType.String, false, 100, false);

      var field_SocialCard_ImageUrl = CreateField(obj, "SocialCard_ImageUrl", "image_url", "social_card",
          MailChimpNativeType.String, false, 100, false);

      var field_SocialCard_Description = CreateField(obj, "SocialCard_Description", "description", "social_card",
          MailChimpNativeType.String, false, 100, false);

      var field_SocialCard_Title = CreateField(obj, "SocialCard_Title", "title", "social_card",
          MailChimpNativeType.String, false, 100, false);

      // All delivery_status members are read-only, so the helper leaves them neither filterable
      // nor updatable.
      var field_DeliveryStatus_Enabled = CreateField(obj, "DeliveryStatus_Enabled", "enabled", "delivery_status",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_DeliveryStatus_CanCancel = CreateField(obj, "DeliveryStatus_CanCancel", "can_cancel", "delivery_status",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_DeliveryStatus_Status = CreateField(obj, "DeliveryStatus_Status", "status", "delivery_status",
          MailChimpNativeType.String, true, 100, false);

      var field_DeliveryStatus_EmailsSent = CreateField(obj, "DeliveryStatus_EmailsSent", "emails_sent", "delivery_status",
          MailChimpNativeType.Long, true, 100, false);

      var field_DeliveryStatus_EmailsCanceled = CreateField(obj, "DeliveryStatus_EmailsCanceled", "emails_canceled", "delivery_status",
          MailChimpNativeType.Long, true, 100, false);
      
      // The report_summary members are read-only counters and rates. Rates use Double and counts
      // use Long, so none of them keeps a length.
      var field_Summary_Opens = CreateField(obj, "Summary_Opens", "opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_UniqueOpens = CreateField(obj, "Summary_UniqueOpens", "unique_opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_OpenRate = CreateField(obj, "Summary_OpenRate", "open_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);

      var field_Summary_Clicks = CreateField(obj, "Summary_Clicks", "clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_SubscriberClicks = CreateField(obj, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_ClickRate = CreateField(obj, "Summary_ClickRate", "click_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);
      
      var field_SegmentText = CreateField(obj, "SegmentText", "segment_text", "recipients",
        MailChimpNativeType.String, true/*don't insert/update*/, int.MaxValue, false);

      var field_SegmentOpts = CreateField(obj, "SegmentOpts", "segment_opts", "recipients",
        MailChimpNativeType.JsonObject, true/*don't insert/update*/, int.MaxValue, false);

      // Seven arguments ending in false go straight to the shared overload, so IsFilterable and
      // IsUpdatable are not cleared, unlike the six-argument read-only form. No parent name is
      // passed, so plain_text is a top-level member.
      var field_Content = CreateField(obj, "ContentText", "plain_text", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, false);

      var field_HTML = CreateField(obj, "ContentHtml", "html", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, false);
    }

    /// <summary>
    /// Campaign folders use String ids. Campaigns.FolderId is also String, so both sides of the
    /// link share a type.
    /// </summary>
    private void BuildFieldsForCampaignFolders(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("Campaigns");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "FolderId";

      // The final true is CreateRequiredField's updateable argument. In the seven-argument shared
      // overload the same position means primary key, so the two forms cannot be swapped without
      // changing meaning.
      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      // The API member count is exposed under the clearer name CampaignCount and is read-only.
      var field_Count = CreateField(obj, "CampaignCount", "count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// File folders use Long ids, and Files.FolderId is Long as well. The AddIndex below links
    /// Files.FolderId to this Id.
    /// </summary>
    private void BuildFieldsForFolders(ApiTableInfo obj)
    {
      // Length -1 never reaches the field: Int64 is not DbType.String, so the shared overload
      // skips the Length assignment. The same holds for every Long key built with -1.
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.AddIndex("Files");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "Files";
      reference1.ReferencedColumn = "FolderId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_FileCount = CreateField(obj, "FileCount", "file_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// The only builder in this class that sets IsNullable. Most Files columns are marked nullable
    /// after creation.
    /// </summary>
    private void BuildFieldsForFiles(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);
      // IsNullable is added on top of the primary-key settings from the shared overload.
      field_Id.IsNullable = true;

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);
      // CreateRequiredField made Name updatable; this turns that off again, so Name is required
      // but cannot be changed afterwards.
      field_Name.IsUpdatable = false;
      field_Name.IsNullable = true;

      // Seven-argument call ending in false, so the filterable and updatable flags are left as
      // FindField returned them. FolderId is nullable and links to Folders through the
      // AddUniqueKey below.
      var field_FolderId = CreateField(obj, "FolderId", "folder_id", MailChimpNativeType.Long, FilterOperation.None, 100, false);
      field_FolderId.IsNullable = true;

      var reference = obj.AddUniqueKey("Folders");
      reference.ReferencedTable = field_FolderId;
      reference.ParentColumn = "Folders";
      reference.ReferencedColumn = "Id";

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10, false);
      field_Type.IsUpdatable = false;
      field_Type.IsNullable = true;
      field_Type.Columns = new[] {
          new NamedValue {Name = "Image", Value = "image"},
          new NamedValue {Name = "File", Value = "file"}
      };

      var field_Size = CreateField(obj, "Size", "size", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Size.IsNullable = true;

      var field_Width = CreateField(obj, "Width", "width", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Width.IsNullable = true;

      var field_Height = CreateField(obj, "Height", "height", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Height.IsNullable = true;

      var field_FullSizeUrl = CreateField(obj, "FullSizeUrl", "full_size_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_ThumbnailUrl = CreateField(obj, "ThumbnailUrl", "thumbnail_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.Equality, 100);
      field_CreatedBy.IsNullable = true;

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
      field_CreatedDate.IsNullable = true;

      var field_FileData = CreateRequiredField(obj, "FileData", "file_data", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, true);
      // CreateRequiredField always clears IsIndexed, so indexing has to be turned back on after
      // the call. Calling it in the other order would lose the setting. Templates.Html follows the
      // same pattern.
      field_FileData.IsIndexed = true;
    }

    /// <summary>
    /// Feedback rows link both to their campaign and to another feedback row. ParentId refers back
    /// to Id within the same table.
    /// </summary>
    private void BuildFieldsForCampaignFeedbacks(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "feedback_id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      // A self link: this table's Id is referenced by its own ParentId column. It pairs with the
      // AddUniqueKey on ParentId further down.
      var reference1 = obj.AddIndex("CampaignFeedbacks");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "CampaignFeedbacks";
      reference1.ReferencedColumn = "ParentId";

      // ApiName id is shared with other parent-key columns across this class. ReturningApiName
      // holds campaign_id, a separate name kept for this column.
      var field_CampaignId = CreateRequiredField(obj, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, true);
      field_CampaignId.IsUpdatable = false;
      // The ApiName id plus a parent-specific ReturningApiName pattern recurs on ListId, EmailHash
      // and category columns in the list child tables.
      field_CampaignId.ReturningApiName = "campaign_id";

      var reference2 = obj.AddUniqueKey("Campaigns");
      reference2.ReferencedTable = field_CampaignId;
      reference2.ParentColumn = "Campaigns";
      reference2.ReferencedColumn = "Id";

      var field_Message = CreateRequiredField(obj, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_ParentId = CreateField(obj, "ParentId", "parent_id", MailChimpNativeType.Long, FilterOperation.None, 100);

      // The reverse side of the self link, registered under its own key name. ParentColumn and
      // ReferencedColumn point at CampaignFeedbacks.Id.
      var reference3 = obj.AddUniqueKey("CampaignFeedbackss");
      reference3.ReferencedTable = field_ParentId;
      reference3.ParentColumn = "CampaignFeedbacks";
      reference3.ReferencedColumn = "Id";

      // Both BlockId and IsComplete go through the shared overload with primary false, so they are
      // not cleared to read-only the way six-argument columns are.
      var field_BlockId = CreateField(obj, "BlockId", "block_id", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      var field_IsComplete = CreateField(obj, "IsComplete", "is_complete", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);

      var field_Source = CreateField(obj, "Source", "source", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Source.Columns = new[] {
            new NamedValue {Name = "Api", Value = "api"},
            new NamedValue {Name = "Email", Value = "email"},
            new NamedValue {Name = "Sms", Value = "sms"},
            new NamedValue {Name = "Web", Value = "web"},
            new NamedValue {Name = "iOS", Value = "ios"},
            new NamedValue {Name = "Android", Value = "android"}
        };

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }
    
    /// <summary>
    /// Templates use Long ids. Campaigns.TemplateId and AutomationEmails.TemplateId are Long as
    /// well, matching the link target.
    /// </summary>
    private void BuildFieldsForTemplates(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.AddIndex("Campaigns");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "TemplateId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_FolderId = CreateField(obj, "FolderId", "folder_id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.AddUniqueKey("TemplateFolders");
      reference2.ReferencedTable = field_FolderId;
      reference2.ParentColumn = "TemplateFolders";
      reference2.ReferencedColumn = "Id";

      var field_Html = CreateRequiredField(obj, "Html", "html", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, true);
      // CreateRequiredField turned indexing off; it is switched back on here, after the call, as
      // in Files.FileData.
      field_Html.IsIndexed = true;

      var field_Active = CreateField(obj, "Active", "active", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Type.Columns = new[] {
            new NamedValue {Name = "User", Value = "user"},
            new NamedValue {Name = "Gallery", Value = "gallery"},
            new NamedValue {Name = "Base", Value = "base"}
        };

      var field_DragAndDrop = CreateField(obj, "DragAndDrop", "drag_and_drop",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);

      var field_Responsive = CreateField(obj, "Responsive", "responsive",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);

      var field_Category = CreateField(obj, "Category", "category",
        MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Thumbnail = CreateField(obj, "Thumbnail", "thumbnail",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_ShareUrl = CreateField(obj, "ShareUrl", "share_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "date_created", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// String ids here match Templates.FolderId, which is String. File folders, by contrast, use
    /// Long on both sides.
    /// </summary>
    private void BuildFieldsForTemplateFolders(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("Templates");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "Templates";
      reference1.ReferencedColumn = "FolderId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Count = CreateField(obj, "TemplateCount", "count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// The most referenced table, with 25 AddIndex entries for child tables that carry a list id.
    /// Each entry's ReferencedColumn has to name the column as the child builder spells it.
    /// </summary>
    private void BuildFieldsForLists(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      // Same AddIndex pattern as in Campaigns: this table's Id, the child table name and the
      // child's column.
      var reference1 = obj.AddIndex("Campaigns");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "ListId";

      var reference2 = obj.AddIndex("Conversations");
      reference2.ReferencedTable = field_Id;
      reference2.ParentColumn = "Conversations";
      reference2.ReferencedColumn = "ListId";

      var reference3 = obj.AddIndex("ConversationMessages");
      reference3.ReferencedTable = field_Id;
      reference3.ParentColumn = "ConversationMessages";
      reference3.ReferencedColumn = "ListId";

      var reference4 = obj.AddIndex("ClickedMembers");
      reference4.ReferencedTable = field_Id;
      reference4.ParentColumn = "ClickedMembers";
      reference4.ReferencedColumn = "ListId";

      var reference5 = obj.AddIndex("Automations");
      reference5.ReferencedTable = field_Id;
      reference5.ParentColumn = "Automations";
      reference5.ReferencedColumn = "ListId";

      var reference6 = obj.AddIndex("AutomationEmails");
      reference6.ReferencedTable = field_Id;
      reference6.ParentColumn = "AutomationEmails";
      reference6.ReferencedColumn = "ListId";

      var reference7 = obj.AddIndex("ListClients");
      reference7.ReferencedTable = field_Id;
      reference7.ParentColumn = "ListClients";
      reference7.ReferencedColumn = "ListId";

      var reference8 = obj.AddIndex("ListActivities");
      reference8.ReferencedTable = field_Id;
      reference8.ParentColumn = "ListActivities";
      reference8.ReferencedColumn = "ListId";

      // The column name here matches the field name BuildFieldsForSentTo gives its list column,
      // which is spelled Listd.
      var reference9 = obj.AddIndex("SentTo");
      reference9.ReferencedTable = field_Id;
      reference9.ParentColumn = "SentTo";
      reference9.ReferencedColumn = "Listd";

      var reference10 = obj.AddIndex("ListMembers");
      reference10.ReferencedTable = field_Id;
      reference10.ParentColumn = "ListMembers";
      reference10.ReferencedColumn = "ListId";

      var reference11 = obj.AddIndex("ListMergeFields");
      reference11.ReferencedTable = field_Id;
      reference11.ParentColumn = "ListMergeFields";
      reference11.ReferencedColumn = "ListId";

      var reference12 = obj.AddIndex("ListMemberNotes");
      reference12.ReferencedTable = field_Id;
      reference12.ParentColumn = "ListMemberNotes";
      reference12.ReferencedColumn = "ListId";

      var reference13 = obj.AddIndex("ListMemberGoals");
      reference13.ReferencedTable = field_Id;
      reference13.ParentColumn = "ListMemberGoals";
      reference13.ReferencedColumn = "ListId";

      var reference14 = obj.AddIndex("ListMemberActivities");
      reference14.ReferencedTable = field_Id;
      reference14.ParentColumn = "ListMemberActivities";
      reference14.ReferencedColumn = "ListId";

      var reference15 = obj.AddIndex("ListMemberTags");
      reference15.ReferencedTable = field_Id;
      reference15.ParentColumn = "ListMemberTags";
      reference15.ReferencedColumn = "ListId";

      var reference16 = obj.AddIndex("InterestGroupCategories");
      reference16.ReferencedTable = field_Id;
      reference16.ParentColumn = "InterestGroupCategories";
      reference16.ReferencedColumn = "ListId";

      var reference17 = obj.AddIndex("InterestGroups");
      reference17.ReferencedTable = field_Id;
      reference17.ParentColumn = "InterestGroups";
      reference17.ReferencedColumn = "ListId";

      var reference18 = obj.AddIndex("StaticSegments");
      reference18.ReferencedTable = field_Id;
      reference18.ParentColumn = "StaticSegments";
      reference18.ReferencedColumn = "ListId";

      var reference19 = obj.AddIndex("StaticSegmentMembers");
      reference19.ReferencedTable = field_Id;
      reference19.ParentColumn = "StaticSegmentMembers";
      reference19.ReferencedColumn = "ListId";

      var reference20 = obj.AddIndex("SavedSegments");
      reference20.ReferencedTable = field_Id;
      reference20.ParentColumn = "SavedSegments";
      reference20.ReferencedColumn = "ListId";

      var reference21 = obj.AddIndex("ListWebhooks");
      reference21.ReferencedTable = field_Id;
      reference21.ParentColumn = "ListWebhooks";
      reference21.ReferencedColumn = "ListId";

      var reference22 = obj.AddIndex("TwitterLeadGenerationCards");
      reference22.ReferencedTable = field_Id;
      reference22.ParentColumn = "TwitterLeadGenerationCards";
      reference22.ReferencedColumn = "ListId";

      var reference23 = obj.AddIndex("CampaignAbuses");
      reference23.ReferencedTable = field_Id;
      reference23.ParentColumn = "CampaignAbuses";
      reference23.ReferencedColumn = "ListId";

      var reference24 = obj.AddIndex("CampaignUnsubscribedMembers");
      reference24.ReferencedTable = field_Id;
      reference24.ParentColumn = "CampaignUnsubscribedMembers";
      reference24.ReferencedColumn = "ListId";

      var reference25 = obj.AddIndex("ListMemberInterests");
      reference25.ReferencedTable = field_Id;
      reference25.ParentColumn = "ListMemberInterests";
      reference25.ReferencedColumn = "ListId";


      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      // The parent-name overload's last argument goes into IsAutoIncrement. These
      // campaign_defaults and contact fields are therefore marked required, except Address2 and
      // Phone, which pass false.
      var field_DefaultFromName = CreateField(obj, "FromName", "from_name", "campaign_defaults", MailChimpNativeType.String, false, 100, true);

      var field_DefaultFromEmail = CreateField(obj, "FromEmail", "from_email", "campaign_defaults", MailChimpNativeType.String, false, 100, true);

      var field_DefaultSubject = CreateField(obj, "Subject", "subject", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      // A required field that also has a default, a single space, so IsForeignKey is set along
      // with it. State below follows the same pattern.
      field_DefaultSubject.IsForeignKey = true;
      field_DefaultSubject.DefaultValue = " ";

      var field_DefaultLanguage = CreateField(obj, "Language", "language", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      
      var field_Company = CreateField(obj, "Company", "company", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Address1 = CreateField(obj, "Address1", "address1", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Address2 = CreateField(obj, "Address2", "address2", "contact", MailChimpNativeType.String, false, 100, false);

      var field_City = CreateField(obj, "City", "city", "contact", MailChimpNativeType.String, false, 100, true);

      var field_State = CreateField(obj, "State", "state", "contact", MailChimpNativeType.String, false, 100, true);
      field_State.IsForeignKey = true;
      field_State.DefaultValue = " ";

      var field_Zip = CreateField(obj, "Zip", "zip", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Country = CreateField(obj, "Country", "country", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Phone = CreateField(obj, "Phone", "phone", "contact", MailChimpNativeType.String, false, 100, false);

      // Required through CreateRequiredField and updatable, since updateable is passed as true.
      var field_PermissionReminder = CreateRequiredField(obj, "PermissionReminder", "permission_reminder",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_UserSelectableEmailType = CreateField(obj, "EmailTypeOption", "email_type_option",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      field_UserSelectableEmailType.IsForeignKey = true;
      field_UserSelectableEmailType.DefaultValue = "false";

      // The shared overload with an Equality filter and primary false: the field is searchable,
      // and its filterable and updatable flags are not cleared.
      var field_Visibility = CreateField(obj, "Visibility", "visibility", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10, false);
      field_Visibility.Columns = new[] {
        new NamedValue {Name="Pub", Value="pub"},
        new NamedValue {Name="Prv", Value="prv"}
       };

      var field_UseArchiveBar = CreateField(obj, "UseArchiveBar", "use_archive_bar",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);

      var field_NotifyOnSubscribe = CreateField(obj, "NotifyOnSubscribe", "notify_on_subscribe",
        MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_NotifyOnUnsubscribe = CreateField(obj, "NotifyOnUnsubscribe", "notify_on_unsubscribe",
        MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_ListRating = CreateField(obj, "ListRating", "list_rating",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_SubscribeUrlShort = CreateField(obj, "SubscribeUrlShort", "subscribe_url_short",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_SubscribeUrlLong = CreateField(obj, "SubscribeUrlLong", "subscribe_url_long",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_BeamerAddress = CreateField(obj, "BeamerAddress", "beamer_address",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "date_created", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_Stats_MemberCount = CreateField(obj, "Stats_MemberCount", "member_count", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_UnsubscribeCount = CreateField(obj, "Stats_UnsubscribeCount", "unsubscribe_count", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_CleanedCount = CreateField(obj, "Stats_CleanedCount", "cleaned_count", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_MemberCountSinceSend = CreateField(obj, "Stats_MemberCountSinceSend", "member_count_since_send", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_UnsubscribeCountSinceSend = CreateField(obj, "Stats_UnsubscribeCountSinceSend", "unsubscribe_count_since_send", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_CleanedCountSinceSend = CreateField(obj, "Stats_CleanedCountSinceSend", "cleaned_count_since_send", "stats",
        MailChimpNativeType.Long, true, 100, false);
      
      var field_Stats_CampaignCount = CreateField(obj, "Stats_CampaignCount", "campaign_count", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_CampaignLastSent = CreateField(obj, "Stats_CampaignLastSent", "campaign_last_sent", "stats",
        MailChimpNativeType.Date, true, 100, false);
      // Only SupportedFilterOperation is assigned. IsSearchable is left as the parent-name helper
      // left it, because that helper always passes FilterOperation.None and so never sets it.
      field_Stats_CampaignLastSent.SupportedFilterOperation = FilterOperation.Comparison | FilterOperation.Range;

      var field_Stats_MergeVarCount = CreateField(obj, "Stats_MergeVarCount", "merge_field_count", "stats",
        MailChimpNativeType.Long, true, 100, false);

      var field_Stats_AvgSubRate = CreateField(obj, "Stats_AvgSubRate", "avg_sub_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_Stats_AvgUnsubRate = CreateField(obj, "Stats_AvgUnsubRate", "avg_unsub_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_Stats_TargetSubRate = CreateField(obj, "Stats_TargetSubRate", "target_sub_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_Stats_OpenRate = CreateField(obj, "Stats_OpenRate", "open_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_Stats_ClickRate = CreateField(obj, "Stats_ClickRate", "click_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_Stats_LastSubDate = CreateField(obj, "Stats_LastSubDate", "last_sub_date", "stats",
        MailChimpNativeType.Date, true, 100, false);

      var field_Stats_LastUnsubDate = CreateField(obj, "Stats_LastUnsubDate", "last_unsub_date", "stats",
        MailChimpNativeType.Date, true, 100, false);
    }

    /// <summary>
    /// Fixed member columns come first. Then, depending on the options, columns for the account's
    /// merge fields are added through BuildCustomFields, and the two timestamp columns follow.
    /// </summary>
    private void BuildFieldsForListMembers(ApiTableInfo obj)
    {
      // The key reads unique_email_id. UniqueEmailId below reads the same API member as a separate
      // column.
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference = obj.AddIndex("ListMemberInterests");
      reference.ReferencedTable = field_Id;
      reference.ParentColumn = "ListMemberInterests";
      reference.ReferencedColumn = "ListMemberId";

      var field_Email = CreateRequiredField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);
      field_Email.IsUpdatable = false;
      // Required when created but never updatable. It is also marked IsComputed.
      field_Email.IsComputed = true;

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";
      // ListId and EmailHash both get the key name UK_ListMembers, so the two columns share one
      // key name. Both also use ApiName id.
      field_ListId.KeyName = "UK_" + obj.Name;

      var reference1 = obj.AddUniqueKey("Lists");
      reference1.ReferencedTable = field_ListId;
      reference1.ParentColumn = "Lists";
      reference1.ReferencedColumn = "Id";

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);
      field_EmailHash.KeyName = "UK_" + obj.Name;
      // Read-only through the six-argument overload, searchable by Equality, and flagged
      // RequiredForUpdate.
      field_EmailHash.RequiredForUpdate = true;

      var field_EmailType = CreateField(obj, "EmailType", "email_type", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10, false);
      field_EmailType.Columns = new[] {
            new NamedValue {Name = "Html", Value = "html"},
            new NamedValue {Name = "Text", Value = "text"}
        };

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.Equality, 20, false);
      field_Status.Columns = new[] {
            new NamedValue {Name = "Subscribed", Value = "subscribed", Flag = true},
            new NamedValue {Name = "Unsubscribed", Value = "unsubscribed"},
            new NamedValue {Name = "Cleaned", Value = "cleaned"},
            new NamedValue {Name = "Pending", Value = "pending"}
        };
      // The default is written as the Name, Subscribed, not the Value subscribed.
      // SavedSegments.Match does the same with Any. In BuildCustomFields, Name and Value of each
      // choice are identical.
      field_Status.DefaultValue = "Subscribed";
      field_Status.IsForeignKey = true;

      // Reads the same API member as the key column Id. It is built read-only through the
      // six-argument overload instead of the primary path.
      var field_UniqueEmailId = CreateField(obj, "UniqueEmailId", "unique_email_id",
        MailChimpNativeType.String, FilterOperation.Equality, 50);

      var field_Language = CreateField(obj, "Language", "language", MailChimpNativeType.String,
        FilterOperation.None, 100, false);

      var field_VIP = CreateField(obj, "VIP", "vip", MailChimpNativeType.Boolean,
        FilterOperation.None, 100, false);

      var field_SignupIP = CreateField(obj, "SignupIP", "ip_signup", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_SignupTimestamp = CreateField(obj, "SignupTimestamp", "timestamp_signup", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_OptinIP = CreateField(obj, "OptinIP", "ip_opt", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_OptinTimestamp = CreateField(obj, "OptinTimestamp", "timestamp_opt", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_MemberRating = CreateField(obj, "MemberRating", "member_rating", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_EmailClient = CreateField(obj, "EmailClient", "email_client", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_UnsubscribeReason = CreateField(obj, "UnsubscribeReason", "unsubscribe_reason",
        MailChimpNativeType.String, FilterOperation.None, 255);

      // Interests and Tags hold JSON, an object and an array. Both map to String, so their length
      // of 1000 is kept.
      var field_Interests = CreateField(obj, "Interests", "interests",
        MailChimpNativeType.JsonObject, FilterOperation.None, 1000, false);

      var field_Tags = CreateField(obj, "Tags", "tags",
        MailChimpNativeType.JsonArray, FilterOperation.None, 1000, false);

      var field_TagsCount = CreateField(obj, "TagsCount", "tags_count",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      // Latitude and longitude are writable members of location; the offset, time zone and country
      // members below are read-only.
      var field_Location_Latitude = CreateField(obj, "Location_Latitude", "latitude",
        "location", MailChimpNativeType.Double, false, 100, false);

      var field_Location_Longitude = CreateField(obj, "Location_Longitude", "longitude",
        "location", MailChimpNativeType.Double, false, 100, false);

      // Long members of location, so the length passed is dropped.
      var field_Location_GMTOffset = CreateField(obj, "Location_GMTOffset", "gmtoff",
        "location", MailChimpNativeType.Long, true, 100, false);

      var field_Location_DSTOffset = CreateField(obj, "Location_DSTOffset", "dstoff",
        "location", MailChimpNativeType.Long, true, 100, false);

      var field_Location_TimeZone = CreateField(obj, "Location_Timezone", "timezone",
        "location", MailChimpNativeType.String, true, 100, false);

      var field_Location_CountryCode = CreateField(obj, "Location_CountryCode", "country_code",
        "location", MailChimpNativeType.String, true, 100, false);

      var field_AverageOpenRate = CreateField(obj, "AverageOpenRate", "avg_open_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      var field_AverageClickRate = CreateField(obj, "AverageClickRate", "avg_click_rate", "stats",
        MailChimpNativeType.Double, true, 100, false);

      // Read-only link to the member's last note. BuildFieldsForListMemberNotes registers the
      // matching AddIndex with ReferencedColumn LastNoteId.
      var field_LastNoteId = CreateField(obj, "LastNoteId", "note_id", "last_note",
        MailChimpNativeType.Long, true, 100, false);

      var lastNoteReference = obj.AddUniqueKey("ListMemberNotes");
      lastNoteReference.ReferencedTable = field_LastNoteId;
      lastNoteReference.ParentColumn = "ListMemberNotes";
      lastNoteReference.ReferencedColumn = "Id";

      // Anything thrown during detection is caught and discarded, including a failed query, an
      // unknown merge-field type from ConvertType or a malformed Choices value. The queries and
      // conversions all run before any column is created, so a failure there leaves ListMembers
      // with only its fixed columns.
      try
      {
        // With the behavior set to None, no Lists or ListMergeFields query is issued and no
        // merge-field columns are added.
        if (mergeFieldsOptions.GetMergeFieldsBehavior() != MergeFieldsDetectionBehavior.None)
          BuildCustomFields(obj);
      }
      catch(Exception) 
      {
      }


      var field_LastUpdate = CreateField(obj, "LastUpdate", "last_changed", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      // Reads timestamp_opt, the same API member as OptinTimestamp, under a second column name.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp_opt", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// Turns the account's merge fields into extra ListMembers columns under merge_fields, in three
    /// phases. First it reads the list ids. Then it reads each list's merge fields and converts
    /// every row into a candidate ApiFieldInfo, kept in local lists. Last it reconciles same-named
    /// candidates across lists according to GetMergeFieldsBehavior and creates columns only for the
    /// survivors. Only the last phase calls CreateField, so nothing touches obj until
    /// reconciliation is done.
    /// </summary>
    private void BuildCustomFields(ApiTableInfo obj)
    {
      // An empty parameter collection, passed to both reads; the list id is sent as a SqlConstant,
      // not as a parameter.
      var parameters = new ParameterCollection();

      // Tags in this array never become columns. The check compares the exact tag string, so it is
      // case-sensitive: EMAIL is skipped, but a tag email would not be.
      string[] excludeFields = new[] {
          "INTERESTS", "UNSUB", "FORWARD", "REWARDS",
          "ARCHIVE", "USER_URL", "DATE", "EMAIL", "EMAIL_TYPE", "TO"
        };

      // One inner list per list id, in the order the Lists query returned them. In the
      // reconciliation loop, index i is a position in that order, and i greater than 0 means a
      // list after the first.
      List<List<ApiFieldInfo>> customListFields = new List<List<ApiFieldInfo>>();

      GetColumn("Lists");

      // The ListMergeFields definition supplies the column names used by both SELECTs. Only names
      // found among its fields are added, so renaming a field in BuildFieldsForListMergeFields
      // changes what these queries select.
      var mlistfieldsObj = (EntityDefinition)GetColumn("ListMergeFields");

      List<string> lists = new List<string>();
      // Filtering the merge-field definition's fields by the name Id yields its Id column. Lists
      // also names its key Id, so this query selects the list ids.
      var selectStatement1 = new SqlSelect();
      selectStatement1.From = new SqlTable("Lists");
      foreach (ColumnMetadata keyField in mlistfieldsObj.Fields.Where(delegate(ColumnMetadata f) { return f.Name == "Id"; }))
        selectStatement1.AddColumn(new SqlColumn() { Name = keyField.Name });

      var r1 = connection.Execute(selectStatement1, true);

      // Buffered read of the list ids. Each NextResult call in the loop yields one row, and column
      // 0 is the only selected column.
      var listReader = r1.Read(parameters, FetchMode.Buffered);
      while (listReader.NextResult())
      {
        lists.Add(listReader.GetString(0));
      }


      // An account with no lists adds no columns and issues no ListMergeFields queries.
      if (lists.Count == 0)
        return;


      // One ListMergeFields query per list, so n lists cost n+1 queries in all. The candidates for
      // list k land in customListFields[k].
      foreach (string list in lists)
      {
        List<ApiFieldInfo> fields = new List<ApiFieldInfo>();
        customListFields.Add(fields);
        var selectStatement2 = new SqlSelect();
        // A fresh statement per list. Its column list is the merge-field definition filtered to
        // the seven names read below, and the Where clause limits rows to the current list id.
        selectStatement2.From = new SqlTable("ListMergeFields");
        foreach (ColumnMetadata keyField in mlistfieldsObj.Fields.Where(delegate(ColumnMetadata f) {
          return f.Name == "ListId" || f.Name == "Tag" || f.Name == "Name" || f.Name == "Required" ||
                f.Name == "DefaultValue" || f.Name == "Type" || f.Name == "Choices";
        }))
          selectStatement2.AddColumn(new SqlColumn() { Name = keyField.Name });
        // Compares ListId with the current list id as a constant, so each result holds only that
        // list's merge fields.
        selectStatement2.Where = new SqlBinary()
        {
          Left = new SqlColumn() { Name = "ListId" },
          Operation = BinaryOperation.Equals,
          Right = new SqlConstant(list)
        };

        var r2 = connection.Execute(selectStatement2, true);

        var fieldReader = r2.Read(parameters, FetchMode.Buffered);

        while (fieldReader.NextResult())
        {
          // Excluded tags never become candidates. The tag is read again just below for ApiName.
          if (!excludeFields.Contains(fieldReader.GetString(fieldReader.GetOrdinal("Tag"))))
          {
            ApiFieldInfo column = new ApiFieldInfo();
            column.ApiName = fieldReader.GetString(fieldReader.GetOrdinal("Tag"));

            // With UseMergeTagAsFieldName on, a merge field with tag SHIRT and name Shirt size
            // becomes the column SHIRT; with it off, the column is named Shirt size.
            if (mergeFieldsOptions.GetUseMergeTagAsFieldName())
              column.Name = column.ApiName;
            else
              column.Name = fieldReader.GetString(fieldReader.GetOrdinal("Name"));
            // The merge field's Required value goes into IsAutoIncrement, the same flag
            // CreateField helpers use for required columns.
            column.IsAutoIncrement = fieldReader.GetBoolean(fieldReader.GetOrdinal("Required"));
            column.DefaultValue = fieldReader.GetString(fieldReader.GetOrdinal("DefaultValue"));
            // Turning an empty default into null makes an empty default and a missing one compare
            // equal during reconciliation.
            if (String.IsNullOrEmpty(column.DefaultValue))
              column.DefaultValue = null;
            // IsForeignKey is true exactly when a non-empty default remains, matching the fixed
            // fields that pair a default with IsForeignKey.
            column.IsForeignKey = !String.IsNullOrEmpty(column.DefaultValue);

            // Ordinal stores the native type as an int, the same encoding the shared CreateField
            // overload uses; the final loop casts it back.
            var type = ConvertType(fieldReader.GetString(fieldReader.GetOrdinal("Type")));
            column.Ordinal = (int)type;
            column.DbType = ToDbType((MailChimpNativeType)column.Ordinal);
            // Only String-mapped types get a length here: Enum 50 and the text-like types 255.
            // Number and date fields map to Double and Date and keep the Length a new ApiFieldInfo
            // starts with.
            if (column.DbType == DbType.String)
              column.Length = type == MailChimpNativeType.Enum ? 50 : 255;

            // Address also maps to DbType.String, so it first receives 255 above and is then
            // raised to 2000.
            if (type == MailChimpNativeType.Address)
              column.Length = 2000;

            if (type == MailChimpNativeType.Enum)
            {
              // IsIdentity marks Enum columns, matching what the shared CreateField overload does
              // for native Enum fields.
              column.IsIdentity = true;
              string choice = fieldReader.GetString(fieldReader.GetOrdinal("Choices"));
              if (!String.IsNullOrEmpty(choice))
              {
                // Choices must be a JSON array. Text that is not a JSON array makes JArray.Parse
                // throw, which ends detection for every list through the catch in
                // BuildFieldsForListMembers. An empty Choices string leaves Columns unset.
                JArray result = JArray.Parse(choice);

                column.Columns = new NamedValue[result.Count];
                for (int i = 0; i < result.Count; i++)
                {
                  // Name and Value are both the choice text. For choices S, M and L with default
                  // M, only the middle entry gets Flag true. The match with the default is exact
                  // and case-sensitive.
                  column.Columns[i] = new NamedValue {
                    Name = result[i].Value<string>(),
                    Value = result[i].Value<string>(),
                    Flag = string.Equals(result[i].Value<string>(), column.DefaultValue)
                  };

                }
              }
            }

            // Only JoinAll records which list a candidate came from. Under JoinAll these ids are
            // merged later, so one column can list several source lists.
            if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll)
              column.CustomFieldLists.Add(fieldReader.GetString(fieldReader.GetOrdinal("ListId")));

            fields.Add(column);
          }
        }
      }

      // fieldNames collects names rejected because lists disagree about them, compared ignoring
      // case. addedFields collects the kept candidates, at most one per name, also ignoring case.
      List<string> fieldNames = new List<string>();
      List<ApiFieldInfo> addedFields = new List<ApiFieldInfo>();
      // Walks the lists in query order. Each candidate is compared only with lists after its own,
      // because earlier pairs were checked when the earlier list was processed.
      for (int i = 0; i < customListFields.Count; i++)
      {
        foreach (ApiFieldInfo field1 in customListFields[i])
        {
          // A name rejected while processing an earlier candidate is skipped here, and in every
          // later list as well.
          if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
          {
            // Compares the candidate with each later list in turn. The first rejection breaks out,
            // so later lists are not searched for a name already rejected.
            for (int j = i + 1; j < customListFields.Count; j++)
            {
              if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
              {
                // Looks for the same name in list j, ignoring case; tags are compared separately
                // below.
                ApiFieldInfo field2 = customListFields[j].FirstOrDefault(delegate(ApiFieldInfo f)
                  {
                    return String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase);
                  });
                if (field2 != null)
                {
                  // Rejected when the two lists disagree on the tag (ignoring case), the native
                  // type, the default (exact, with null equal to null) or the choice list (one
                  // null and the other not, or unequal sequences). Example: Age is a number in
                  // list A and text in list B. The ordinals differ, Age goes into fieldNames, and
                  // no Age column is created for any list.
                  if (!String.Equals(field1.ApiName, field2.ApiName, StringComparison.OrdinalIgnoreCase) ||
                      !object.Equals(field1.Ordinal, field2.Ordinal) ||
                      !String.Equals(field1.DefaultValue, field2.DefaultValue) ||
                       (field1.Columns == null ? field2.Columns != null : (field2.Columns == null || !field1.Columns.SequenceEqual(field2.Columns))))
                  {
                    fieldNames.Add(field1.Name);
                    break;
                  }

                  // The definitions match, but only one list requires the field.
                  if (field1.IsAutoIncrement != field2.IsAutoIncrement)
                  {
                    // JoinCommon rejects the name. Any other behavior keeps it and clears the
                    // required flag on both candidates, so the merged column is required for
                    // neither list.
                    if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
                    {
                      fieldNames.Add(field1.Name);
                      break;
                    }
                    else
                      field1.IsAutoIncrement = field2.IsAutoIncrement = false;
                  }
                }
                else
                {
                  // The name is missing from list j. JoinCommon keeps only names present in every
                  // list, so the name is rejected. Other behaviors keep it but drop its required
                  // flag. Under JoinCommon with lists A, B and C, a field found in A and B but not
                  // in C is rejected when C is searched.
                  if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
                  {
                    fieldNames.Add(field1.Name);
                    break;
                  }
                  else
                    field1.IsAutoIncrement = false;
                }
              }
            }
            // The candidate survived every comparison with later lists. It is now added, merged or
            // dropped according to whether an earlier list already supplied the name.
            if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
            {
              // Looks for a kept candidate with the same name from an earlier list, ignoring case.
              var sameNameField = addedFields.FirstOrDefault(
                delegate(ApiFieldInfo f) {
                  return String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase);
                });

              // The first occurrence of the name becomes the kept candidate; later same-named
              // candidates are merged into it under JoinAll or dropped otherwise.
              if (sameNameField == null)
              {
                // In JoinAll, a name first seen in any list after the first appears in no earlier
                // list, so it cannot be required for every list's rows.
                if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll && (i > 0))
                  field1.IsAutoIncrement = false;

                addedFields.Add(field1);
              }
              else if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll)
              {
                // JoinAll merges the source list ids, so SHIRT defined in lists A and B ends with
                // CustomFieldLists [A, B]. A mismatch in the required flag clears it on both.
                sameNameField.CustomFieldLists.AddRange(field1.CustomFieldLists);
                if (sameNameField.IsAutoIncrement !=field1.IsAutoIncrement)
                  sameNameField.IsAutoIncrement = field1.IsAutoIncrement = false;
              }
            }
          }
        }

        // Under JoinCommon only the first list's candidates are considered. Each one has already
        // been checked against every later list, and a name common to all lists must appear in the
        // first.
        if (mergeFieldsOptions.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
          break;
      }

      // Creates the actual columns from the kept candidates, skipping names rejected during
      // reconciliation.
      foreach (ApiFieldInfo field1 in addedFields)
      {
        if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
        {
          // A candidate whose name obj.HasTable reports as present is not created.
          if (!obj.HasTable(field1.Name))
          {
            // Kept candidates with different names but the same tag, compared ignoring case, are
            // both skipped, because each finds the other. Under JoinAll with display names, Shirt
            // in list A and Tee in list B can both carry tag SHIRT; neither becomes a column.
            if (addedFields.Exists(delegate(ApiFieldInfo f) { return String.Equals(f.ApiName, field1.ApiName, StringComparison.OrdinalIgnoreCase) && !Object.ReferenceEquals(f, field1); }))
              continue;
            else
            {
              // Created with the parent-name overload under merge_fields, with readOnly false and
              // required false. The type's length is kept only when it maps to DbType.String.
              var field = CreateField(obj, field1.Name, field1.ApiName, "merge_fields",
                (MailChimpNativeType)field1.Ordinal, false, field1.Length, false);
              // The column is then marked read-only and not searchable, and the reconciled
              // required flag, default, IsForeignKey and choice list are copied from the
              // candidate.
              field.IsReadOnly = true;
              field.IsSearchable = false;

              field.IsAutoIncrement = field1.IsAutoIncrement;
              field.IsForeignKey = field1.IsForeignKey;
              field.DefaultValue = field1.DefaultValue;
              field.Columns = field1.Columns;

              // Copies the source list ids; the list is filled only under JoinAll.
              field.CustomFieldLists.AddRange(field1.CustomFieldLists);
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps a merge-field type string to a native type. The six text-like types text, phone, url,
    /// imageurl, zip and birthday become String; radio and dropdown become Enum; number becomes
    /// Double; date becomes Date; address becomes Address. Any other string throws
    /// ArgumentException, which BuildFieldsForListMembers catches, abandoning all merge-field
    /// columns.
    /// </summary>
    private MailChimpNativeType ConvertType(string type)
    {
      // Lower-casing makes the match case-insensitive, so Dropdown and DROPDOWN both map to Enum.
      // A null type throws before any case is tried.
      switch (type.ToLowerInvariant())
      {
        case "text":
          return MailChimpNativeType.String;

        case "phone":
          return MailChimpNativeType.String;

        case "url":
          return MailChimpNativeType.String;

        case "imageurl":
          return MailChimpNativeType.String;

        case "zip":
          return MailChimpNativeType.String;

        case "birthday":
          return MailChimpNativeType.String;

        case "address":
          return MailChimpNativeType.Address;

        case "radio":
          return MailChimpNativeType.Enum;

        case "dropdown":
          return MailChimpNativeType.Enum;

        case "number":
          return MailChimpNativeType.Double;

        case "date":
          return MailChimpNativeType.Date;

        default:
          throw new ArgumentException(String.Format("Invalid merge field type '{0}'.", type));
      }
    }

    /// <summary>
    /// Defines the table that BuildCustomFields queries. The names Id, ListId, Tag, Name, Required,
    /// DefaultValue, Type and Choices given here are exactly the ones it looks up, so renaming any
    /// of them changes what detection reads.
    /// </summary>
    private void BuildFieldsForListMergeFields(ApiTableInfo obj)
    {
      // Long key read from merge_id. Its length of -1 is dropped as for every non-String field.
      var field_Id = CreateField(obj, "Id", "merge_id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);
      // The shared overload already set the key flag because primary was true, so this assignment
      // repeats it. With Id also a key, the key spans two columns.
      field_ListId.IsPrimaryKey = true;
      field_ListId.IsAutoIncrement = true;
      // The primary block cleared IsFilterable; it is set again here, so ListId is both part of
      // the key and filterable. IsAutoIncrement marks it required.
      field_ListId.IsFilterable = true;
      field_ListId.ReturningApiName = "list_id";

      var reference1 = obj.AddUniqueKey("Lists");
      reference1.ReferencedTable = field_ListId;
      reference1.ParentColumn = "Lists";
      reference1.ReferencedColumn = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Tag = CreateField(obj, "Tag", "tag", MailChimpNativeType.String, FilterOperation.None, 10, false);

      // Required but not updatable: the shared overload sets updatable from the true argument, and
      // the next assignment turns it off.
      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, true);
      field_Type.IsUpdatable = false;
      // The eleven values are exactly the strings ConvertType accepts. A type added here without a
      // matching case there makes merge-field detection throw for any list that uses it.
      field_Type.Columns = new[] {
            new NamedValue {Name = "Text", Value = "text", Flag = true},
            new NamedValue {Name = "Number", Value = "number"},
            new NamedValue {Name = "Radio", Value = "radio"},
            new NamedValue {Name = "Dropdown", Value = "dropdown"},
            new NamedValue {Name = "Date", Value = "date"},
            new NamedValue {Name = "Address", Value = "address"},
            new NamedValue {Name = "Phone", Value = "phone"},
            new NamedValue {Name = "Url", Value = "url"},
            new NamedValue {Name = "Imageurl", Value = "imageurl"},
            new NamedValue {Name = "Zip", Value = "zip"},
            new NamedValue {Name = "Birthday", Value = "birthday"}
          };
      field_Type.IsIndexed = false;

      var field_Required = CreateField(obj, "Required", "required", MailChimpNativeType.Boolean, FilterOperation.Equality, 100, false);
      // Boolean defaults are stored as the strings false and true, each paired with IsForeignKey.
      field_Required.DefaultValue = "false";
      field_Required.IsForeignKey = true;

      var field_Public = CreateField(obj, "Public", "public", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      field_Public.DefaultValue = "true";
      field_Public.IsForeignKey = true;

      var field_DefaultValue = CreateField(obj, "DefaultValue", "default_value", MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      // The options group holds type-specific settings; Choices in it is the JSON array that
      // BuildCustomFields parses with JArray.Parse.
      var field_DefaultCountry = CreateField(obj, "DefaultCountry", "default_country", "options", MailChimpNativeType.Long, false, 100, false);

      var field_PhoneFormat = CreateField(obj, "PhoneFormat", "phone_format", "options", MailChimpNativeType.String, false, 100, false);

      var field_DateFormat = CreateField(obj, "DateFormat", "date_format", "options", MailChimpNativeType.String, false, 100, false);

      // JsonArray maps to DbType.String, so the length of 500 is kept.
      var field_Choices = CreateField(obj, "Choices", "choices", "options", MailChimpNativeType.JsonArray, false, 500, false);

      var field_Size = CreateField(obj, "Size", "size", "options", MailChimpNativeType.Long, false, 100, false);

      var field_HelpText = CreateField(obj, "HelpText", "help_text", MailChimpNativeType.String, FilterOperation.None, 2000, false);
    }

    /// <summary>
    /// Notes belong to a member of a list, so both EmailHash and ListId use ApiName id, told apart
    /// by their ReturningApiName values email_id and list_id.
    /// </summary>
    private void BuildFieldsForListMemberNotes(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.AddIndex("ListMembers");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "ListMembers";
      reference1.ReferencedColumn = "LastNoteId";

      // Required with updateable false, so the member link cannot be changed on update.
      var field_EmailHash = CreateRequiredField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_EmailHash.ReturningApiName = "email_id";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Note = CreateRequiredField(obj, "Note", "note", MailChimpNativeType.String, FilterOperation.None, 2000, true);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Title and Type are both required on create and flagged RequiredForUpdate.
    /// </summary>
    private void BuildFieldsForInterestGroupCategories(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("InterestGroups");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "InterestGroups";
      reference1.ReferencedColumn = "InterestGroupCategoryId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Title = CreateRequiredField(obj, "Title", "title", MailChimpNativeType.String, FilterOperation.None, 100, true);
      // RequiredForUpdate is set in addition to the required flag from CreateRequiredField.
      field_Title.RequiredForUpdate = true;

      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, true);
      field_Type.RequiredForUpdate = true;
      field_Type.Columns = new[] {
            new NamedValue {Name = "CheckBoxes", Value = "checkboxes"},
            new NamedValue {Name = "DropDown", Value = "dropdown"},
            new NamedValue {Name = "Radio", Value = "radio"},
            new NamedValue {Name = "Hidden", Value = "hidden"}
        };

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order",
        MailChimpNativeType.Long, FilterOperation.None, 100, false);

    }

    /// <summary>
    /// Three columns read the API member id. Id is the key; ListId and InterestGroupCategoryId are
    /// told apart by their ReturningApiName values list_id and category_id.
    /// </summary>
    private void BuildFieldsForInterestGroups(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("ListMemberInterests");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "ListMemberInterests";
      reference1.ReferencedColumn = "InterestGroupId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      // Required and not updatable, since updateable is passed as false. It links to
      // InterestGroupCategories.Id through the key below.
      var field_InterestGroupCategoryId = CreateRequiredField(obj, "InterestGroupCategoryId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_InterestGroupCategoryId.ReturningApiName = "category_id";

      var reference3 = obj.AddUniqueKey("InterestGroupCategories");
      reference3.ReferencedTable = field_InterestGroupCategoryId;
      reference3.ParentColumn = "InterestGroupCategories";
      reference3.ReferencedColumn = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);
      field_Name.RequiredForUpdate = true;

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      var field_SubscriberCount = CreateField(obj, "SubscriberCount", "subscriber_count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Long key, searchable by Equality because a filter is passed with primary true.
    /// </summary>
    private void BuildFieldsForStaticSegments(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.AddIndex("StaticSegmentMembers");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "StaticSegmentMembers";
      reference1.ReferencedColumn = "SegmentId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_MemberCount = CreateField(obj, "MemberCount", "member_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// Members of a static segment. SegmentId is made part of the key by hand, so the key spans Id
    /// and SegmentId.
    /// </summary>
    private void BuildFieldsForStaticSegmentMembers(ApiTableInfo obj)
    {
      // The primary path with FilterOperation.None, so this key is not searchable, unlike the
      // segment key below.
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      // The last argument false means not updatable. The key flag and filterability are set
      // separately afterwards.
      var field_StaticSegmentId = CreateRequiredField(obj, "SegmentId", "id", MailChimpNativeType.Long,
        FilterOperation.Equality, -1, false);
      field_StaticSegmentId.IsPrimaryKey = true;
      field_StaticSegmentId.IsFilterable = true;
      field_StaticSegmentId.ReturningApiName = "segment_id";

      var reference1 = obj.AddUniqueKey("StaticSegments");
      reference1.ReferencedTable = field_StaticSegmentId;
      reference1.ParentColumn = "StaticSegments";
      reference1.ReferencedColumn = "Id";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Email = CreateRequiredField(obj, "EmailAddress", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Long key built with FilterOperation.None, so unlike StaticSegments.Id it is not made
    /// searchable.
    /// </summary>
    private void BuildFieldsForSavedSegments(ApiTableInfo obj)
    {
      // The only child reference is SavedSegmentMembers.SegmentId, registered below.
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var reference = obj.AddIndex("SavedSegmentMembers");
      reference.ReferencedTable = field_Id;
      reference.ParentColumn = "SavedSegmentMembers";
      reference.ReferencedColumn = "SegmentId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference1 = obj.AddUniqueKey("Lists");
      reference1.ReferencedTable = field_ListId;
      reference1.ParentColumn = "Lists";
      reference1.ReferencedColumn = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Match = CreateField(obj, "Match", "match", "options", MailChimpNativeType.Enum, false, 10, false);
      field_Match.Columns = new[] {
            new NamedValue {Name = "Any", Value = "any", Flag = true},
            new NamedValue {Name = "All", Value = "all"},
        };
      // The default uses the Name Any, not the Value any, and the Any entry also carries Flag.
      field_Match.DefaultValue = "Any";
      field_Match.IsForeignKey = true;

      // Required member of options, holding a JSON array with a length of 8000.
      var field_Conditions = CreateField(obj, "Conditions", "conditions", "options", MailChimpNativeType.JsonArray, false, 8000, true);

      var field_MemberCount = CreateField(obj, "MemberCount", "member_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// Webhook events and sources are Boolean members of the events and sources groups. Several
    /// column names differ from their API names, for example EmailAddressUpdated for upemail.
    /// </summary>
    private void BuildFieldsForListWebhooks(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";
      var reference1 = obj.AddUniqueKey("Lists");
      reference1.ReferencedTable = field_ListId;
      reference1.ParentColumn = "Lists";
      reference1.ReferencedColumn = "Id";

      var field_Url = CreateRequiredField(obj, "Url", "url", MailChimpNativeType.String, FilterOperation.None, 1000, true);

      // Writable through the parent-name overload with readOnly false, so each event flag is
      // filterable and updatable.
      var field_EventSubscribe = CreateField(obj, "Subscribed", "subscribe", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_EventUnsubscribe = CreateField(obj, "Unsubscribed", "unsubscribe", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_EventProfileUpdate = CreateField(obj, "ProfileUpdated", "profile", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_EventCleaned = CreateField(obj, "Cleaned", "cleaned", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_EventEmailAddressUpdated = CreateField(obj, "EmailAddressUpdated", "upemail", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_EventCampaign = CreateField(obj, "CampaignSent", "campaign", "events", MailChimpNativeType.Boolean, false, 100, false);

      var field_SourceUser = CreateField(obj, "User", "user", "sources", MailChimpNativeType.Boolean, false, 100, false);

      var field_SourceAdmin = CreateField(obj, "Admin", "admin", "sources", MailChimpNativeType.Boolean, false, 100, false);

      var field_SourceApi = CreateField(obj, "API", "api", "sources", MailChimpNativeType.Boolean, false, 100, false);
    }

    private void BuildFieldsForSavedSegmentMembers(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var field_SegmentId = CreateField(obj, "SegmentId", "id", MailChimpNativeType.Long, FilterOperation.Equality, 100);
      // Built read-only through the six-argument overload, then added to the key by hand together
      // with Id.
      field_SegmentId.IsPrimaryKey = true;

      var reference1 = obj.AddUniqueKey("SavedSegments");
      reference1.ReferencedTable = field_SegmentId;
      reference1.ParentColumn = "SavedSegments";
      reference1.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    /// <summary>
    /// Same API path and parent as ListMembers. The key spans ListMemberId and InterestGroupId,
    /// both created through the primary path.
    /// </summary>
    private void BuildFieldsForListMemberInterests(ApiTableInfo obj)
    {
      var field_ListMemberId = CreateField(obj, "ListMemberId", "unique_email_id",
        MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference2 = obj.AddUniqueKey("ListMembers");
      reference2.ReferencedTable = field_ListMemberId;
      reference2.ParentColumn = "ListMembers";
      reference2.ReferencedColumn = "Id";

      // A second primary-path column, so each row is keyed by member and interest group together.
      var field_InterestGroupId = CreateField(obj, "InterestGroupId", "interest_group_id", MailChimpNativeType.String,
        FilterOperation.None, 50, true);

      var reference3 = obj.AddUniqueKey("InterestGroups");
      reference3.ReferencedTable = field_InterestGroupId;
      reference3.ParentColumn = "InterestGroups";
      reference3.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference4 = obj.AddUniqueKey("Lists");
      reference4.ReferencedTable = field_ListId;
      reference4.ParentColumn = "Lists";
      reference4.ReferencedColumn = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    /// <summary>
    /// LinkId is the key, reading the API member id; CampaignId also reads id, through the
    /// non-primary shared overload.
    /// </summary>
    private void BuildFieldsForClicked(ApiTableInfo obj)
    {
      var field_LinkId = CreateField(obj, "LinkId", "id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var reference1 = obj.AddIndex("ClickedMembers");
      reference1.ReferencedTable = field_LinkId;
      reference1.ParentColumn = "ClickedMembers";
      reference1.ReferencedColumn = "LinkId";

      // The shared overload with primary false and an Equality filter, so CampaignId is searchable
      // and its filterable and updatable flags are not cleared.
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.AddUniqueKey("Campaigns");
      reference2.ReferencedTable = field_CampaignId;
      reference2.ParentColumn = "Campaigns";
      reference2.ReferencedColumn = "Id";

      var field_Url = CreateField(obj, "Url", "url", MailChimpNativeType.String, FilterOperation.None, 255, false);

      var field_TotalClicks = CreateField(obj, "TotalClicks", "total_clicks", MailChimpNativeType.Long,
        FilterOperation.None, 100, false);

      var field_ClickPercentage = CreateField(obj, "ClickPercentage", "click_percentage", MailChimpNativeType.Double,
        FilterOperation.None, 100, false);

      var field_UniqueClicks = CreateField(obj, "UniqueClicks", "unique_clicks", MailChimpNativeType.Long,
        FilterOperation.None, 100, false);

      var field_UniqueClickPercentage = CreateField(obj, "UniqueClickPercentage", "unique_click_percentage", MailChimpNativeType.Double,
        FilterOperation.None, 100, false);

      var field_LastClick = CreateField(obj, "LastClick", "last_click", MailChimpNativeType.DateTime,
        FilterOperation.None, 100, false);
    }

    /// <summary>
    /// The key spans LinkId and Email, both built through the primary path.
    /// </summary>
    private void BuildFieldsForClickedMembers(ApiTableInfo obj)
    {
      var field_LinkId = CreateField(obj, "LinkId", "id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var reference1 = obj.AddUniqueKey("Clicked");
      reference1.ReferencedTable = field_LinkId;
      reference1.ParentColumn = "Clicked";
      reference1.ReferencedColumn = "LinkId";

      // Primary path without a filter, so Email is part of the key but not searchable.
      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.AddUniqueKey("Campaigns");
      reference2.ReferencedTable = field_CampaignId;
      reference2.ParentColumn = "Campaigns";
      reference2.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.None, 50, false);

      var reference3 = obj.AddUniqueKey("Lists");
      reference3.ReferencedTable = field_ListId;
      reference3.ParentColumn = "Lists";
      reference3.ReferencedColumn = "Id";

      var field_TotalClicks = CreateField(obj, "TotalClicks", "clicks", MailChimpNativeType.Long,
        FilterOperation.None, 100, false);
    }

    /// <summary>
    /// Top-level conversation columns are read-only six-argument fields; the last_message group
    /// below is read-only through the parent-name overload.
    /// </summary>
    private void BuildFieldsForConversations(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("ConversationMessages");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "ConversationMessages";
      reference1.ReferencedColumn = "ConversationId";

      var field_CampaignId = CreateField(obj, "CampaignId", "campaign_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.AddUniqueKey("Campaigns");
      reference2.ReferencedTable = field_CampaignId;
      reference2.ParentColumn = "Campaigns";
      reference2.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference3 = obj.AddUniqueKey("Lists");
      reference3.ReferencedTable = field_ListId;
      reference3.ParentColumn = "Lists";
      reference3.ReferencedColumn = "Id";

      var field_MessageCount = CreateField(obj, "MessageCount", "message_count", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_UnreadMessages = CreateField(obj, "UnreadMessages", "unread_messages", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_FromLabel = CreateField(obj, "FromLabel", "from_label", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_FromEmail = CreateField(obj, "FromEmail", "from_email", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_Subject = CreateField(obj, "Subject", "subject", MailChimpNativeType.String,
        FilterOperation.None, 100);

      // The from_label, from_email and subject members also exist at the top level; the
      // last_message parent name keeps these columns distinct.
      var field_LastMessage_FromLabel = CreateField(obj, "LastMessage_FromLabel", "from_label", "last_message", MailChimpNativeType.String,
         true, 100, false);

      var field_LastMessage_FromEmail = CreateField(obj, "LastMessage_FromEmail", "from_email", "last_message", MailChimpNativeType.String,
          true, 100, false);

      var field_LastMessage_Subject = CreateField(obj, "LastMessage_Subject", "subject", "last_message", MailChimpNativeType.String,
          true, 100, false);

      var field_LastMessage_Message = CreateField(obj, "LastMessage_Message", "message", "last_message", MailChimpNativeType.String,
          true, 8000, false);

      var field_LastMessage_Read = CreateField(obj, "LastMessage_Read", "read", "last_message", MailChimpNativeType.Boolean,
          true, 100, false);

      var field_LastMessage_Timestamp = CreateField(obj, "LastMessage_Timestamp", "timestamp", "last_message", MailChimpNativeType.DateTime,
          true, 100, false);
    }

    /// <summary>
    /// ConversationId reads the API member id with indexing turned off, and links to
    /// Conversations.Id.
    /// </summary>
    private void BuildFieldsForConversationMessages(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_ConversationId = CreateField(obj, "ConversationId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      // The six-argument overload does not touch IsIndexed, so turning it off here is explicit.
      field_ConversationId.IsIndexed = false;

      var reference1 = obj.AddUniqueKey("Conversations");
      reference1.ReferencedTable = field_ConversationId;
      reference1.ParentColumn = "Conversations";
      reference1.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_FromLabel = CreateField(obj, "FromLabel", "from_label", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_FromEmail = CreateField(obj, "FromEmail", "from_email", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_Subject = CreateField(obj, "Subject", "subject", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_Message = CreateField(obj, "Message", "message", MailChimpNativeType.String,
        FilterOperation.None, 8000);

      var field_Read = CreateField(obj, "Read", "read", MailChimpNativeType.Boolean,
        FilterOperation.None, 100);

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// A read-only table in which nearly every column is built read-only, either through the
    /// six-argument overload or through the parent-name overload with readOnly true.
    /// </summary>
    private void BuildFieldsForAutomations(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.AddIndex("AutomationEmails");
      reference1.ReferencedTable = field_Id;
      reference1.ParentColumn = "AutomationEmails";
      reference1.ReferencedColumn = "AutomationId";

      // Settings members are read-only here, unlike the writable settings members in Campaigns.
      var field_Title = CreateField(obj, "Title", "title", "settings", MailChimpNativeType.String, true, 100, false);

      var field_FromName = CreateField(obj, "FromName", "from_name", "settings", MailChimpNativeType.String, true, 100, false);

      var field_ReplyTo = CreateField(obj, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, true, 100, false);

      var field_ToName = CreateField(obj, "ToName", "to_name", "settings", MailChimpNativeType.String, true, 100, false);
      
      var field_UseConverstation = CreateField(obj, "UseConversation", "use_conversation", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_Authenticate = CreateField(obj, "Authenticate", "authenticate", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_AutoFooter = CreateField(obj, "AutoFooter", "auto_footer", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_InlineCss = CreateField(obj, "InlineCss", "inline_css", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "create_time", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_StartTime = CreateField(obj, "StartTime", "start_time", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_EmailsSent = CreateField(obj, "EmailsSent", "emails_sent", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_Status.Columns = new[] {
          new NamedValue {Name = "Save", Value = "save"},
          new NamedValue {Name = "Paused", Value = "paused"},
          new NamedValue {Name = "Sending", Value = "sending"}
      };

      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";
      
      var field_Tracking_Opens = CreateField(obj, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_HtmlClicks = CreateField(obj, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_TextClicks = CreateField(obj, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_GoalTracking = CreateField(obj, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_Ecomm360 = CreateField(obj, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_GoogleAnalytics = CreateField(obj, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, true, 100, false);

      var field_Tracking_ClickTale = CreateField(obj, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, true, 100, false);
      
      var field_Summary_Opens = CreateField(obj, "Summary_Opens", "opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_UniqueOpens = CreateField(obj, "Summary_UniqueOpens", "unique_opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_OpenRate = CreateField(obj, "Summary_OpenRate", "open_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);

      var field_Summary_Clicks = CreateField(obj, "Summary_Clicks", "clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_SubscriberClicks = CreateField(obj, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_ClickRate = CreateField(obj, "Summary_ClickRate", "click_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);
      
      // A JSON object kept whole in one String column of maximum length.
      var field_TriggerSettings = CreateField(obj, "TriggerSettings",
        "trigger_settings",
        MailChimpNativeType.JsonObject, FilterOperation.None, int.MaxValue);

      var field_SegmentOpts = CreateField(obj, "SegmentOpts", "segment_opts", "recipients",
          MailChimpNativeType.JsonObject, true, int.MaxValue, false);
    }

    /// <summary>
    /// Automation emails link to Automations, Lists and Templates. AutomationId reads the API
    /// member id with indexing turned off.
    /// </summary>
    private void BuildFieldsForAutomationEmails(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_AutomationId = CreateField(obj, "AutomationId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      field_AutomationId.IsIndexed = false;
      
      var reference1 = obj.AddUniqueKey("Automations");
      reference1.ReferencedTable = field_AutomationId;
      reference1.ParentColumn = "Automations";
      reference1.ReferencedColumn = "Id";

      var field_Subject = CreateField(obj, "Subject", "subject_line", "settings", MailChimpNativeType.String, true, 100, false);

      var field_Title = CreateField(obj, "Title", "title", "settings", MailChimpNativeType.String, true, 100, false);

      var field_FromName = CreateField(obj, "FromName", "from_name", "settings", MailChimpNativeType.String, true, 100, false);

      var field_ReplyTo = CreateField(obj, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, true, 100, false);

      var field_Authenticate = CreateField(obj, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_AutoFooter = CreateField(obj, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_InlineCss = CreateField(obj, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, true, 100, false);

      // AutoTweet and FbComments pass readOnly false, so the helper leaves them filterable and
      // updatable. The table-level read-only flags still apply.
      var field_AutoTweet = CreateField(obj, "AutoTweet", "auto_tweet", "settings", MailChimpNativeType.Boolean, false, 100, false);

      var field_FbComments = CreateField(obj, "FbComments", "fb_comments", "settings", MailChimpNativeType.Boolean, false, 100, false);

      var field_DragAndDrop = CreateField(obj, "DragAndDrop", "drag_and_drop", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_TemplateId = CreateField(obj, "TemplateId", "template_id", "settings", MailChimpNativeType.Long, false, 100, false);

      var reference3 = obj.AddUniqueKey("Templates");
      reference3.ReferencedTable = field_TemplateId;
      reference3.ParentColumn = "Templates";
      reference3.ReferencedColumn = "Id";

      var field_Position = CreateField(obj, "Position", "position",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "create_time", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_StartTime = CreateField(obj, "StartTime", "start_time", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_SendTime = CreateField(obj, "SendTime", "send_time", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_EmailsSent = CreateField(obj, "EmailsSent", "emails_sent", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_ArchiveUrl = CreateField(obj, "ArchiveUrl", "archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_Status.Columns = new[] {
          new NamedValue {Name = "Save", Value = "save"},
          new NamedValue {Name = "Paused", Value = "paused"},
          new NamedValue {Name = "Sending", Value = "sending"}
      };

      var field_ContentType = CreateField(obj, "ContentType", "content_type", MailChimpNativeType.Enum, FilterOperation.None, 20);
      field_ContentType.Columns = new[] {
            new NamedValue {Name = "Template", Value = "template"},
            new NamedValue {Name = "DragAndDrop", Value = "drag_and_drop"},
            new NamedValue {Name = "Html", Value = "html"},
            new NamedValue {Name = "Url", Value = "url"}
        };

      // The delay group's amount, type, direction and action members are all read-only; the three
      // enums list their allowed values.
      var field_DelayAmount = CreateField(obj, "DelayAmount", "amount", "delay", MailChimpNativeType.Long, true, 100, false);

      var field_DelayType = CreateField(obj, "DelayType", "type", "delay", MailChimpNativeType.Enum, true, 10, false);
      field_DelayType.Columns = new[] {
            new NamedValue {Name = "Now", Value = "now"},
            new NamedValue {Name = "Day", Value = "day"},
            new NamedValue {Name = "Hour", Value = "hour"},
            new NamedValue {Name = "Week", Value = "week"}
        };

      var field_DelayDirection = CreateField(obj, "DelayDirection", "direction", "delay", MailChimpNativeType.Enum, true, 10, false);
      field_DelayDirection.Columns = new[] {
            new NamedValue {Name = "Before", Value = "before"},
            new NamedValue {Name = "After", Value = "after"}
        };

      var field_DelayAction = CreateField(obj, "DelayAction", "action", "delay", MailChimpNativeType.Enum, true, 20, false);
      field_DelayAction.Columns = new[] {
            new NamedValue {Name = "Signup", Value = "signup"},
            new NamedValue {Name = "SentEmail", Value = "sent_email"},
            new NamedValue {Name = "ClickedEmail", Value = "clicked_email"},
            new NamedValue {Name = "NotClickedEmail", Value = "not_clicked_email"},
            new NamedValue {Name = "OpenedEmail", Value = "opened_email"},
            new NamedValue {Name = "NotOpenedEmail", Value = "not_opened_email"},
            new NamedValue {Name = "API", Value = "api"}
        };

      var field_Tracking_Opens = CreateField(obj, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_HtmlClicks = CreateField(obj, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_TextClicks = CreateField(obj, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_GoalTracking = CreateField(obj, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_Ecomm360 = CreateField(obj, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, true, 100, false);

      var field_Tracking_GoogleAnalytics = CreateField(obj, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, true, 100, false);

      var field_Tracking_ClickTale = CreateField(obj, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, true, 100, false);

      var field_SocialCard_ImageUrl = CreateField(obj, "SocialCard_ImageUrl", "image_url", "social_card", MailChimpNativeType.String, false, 100, false);

      var field_SocialCard_Description = CreateField(obj, "SocialCard_Description", "description", "social_card", MailChimpNativeType.String, false, 100, false);

      var field_SocialCard_Title = CreateField(obj, "SocialCard_Title", "title", "social_card", MailChimpNativeType.String, false, 100, false);
      
      var field_Summary_Opens = CreateField(obj, "Summary_Opens", "opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_UniqueOpens = CreateField(obj, "Summary_UniqueOpens", "unique_opens", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_OpenRate = CreateField(obj, "Summary_OpenRate", "open_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);

      var field_Summary_Clicks = CreateField(obj, "Summary_Clicks", "clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_SubscriberClicks = CreateField(obj, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary",
          MailChimpNativeType.Long, true, 100, false);

      var field_Summary_ClickRate = CreateField(obj, "Summary_ClickRate", "click_rate", "report_summary",
          MailChimpNativeType.Double, true, 100, false);
      
      var field_TriggerSettings = CreateField(obj, "TriggerSettings",
        "trigger_settings",
        MailChimpNativeType.JsonObject, FilterOperation.None, int.MaxValue);

      var field_SegmentOpts = CreateField(obj, "SegmentOpts", "segment_opts", "recipients",
          MailChimpNativeType.JsonObject, true, int.MaxValue, false);
    }

    /// <summary>
    /// No key column. ListId reads the API member id with indexing turned off and links to Lists.
    /// </summary>
    private void BuildFieldsForListClients(ApiTableInfo obj)
    {
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_ListId.IsIndexed = false;
      
      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Name = CreateField(obj, "Name", "client", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_TotalMembers = CreateField(obj, "TotalMembers", "members", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    /// <summary>
    /// No key column. Day is a Date, so its length is dropped.
    /// </summary>
    private void BuildFieldsForListActivities(ApiTableInfo obj)
    {
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_ListId.IsIndexed = false;
      
      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Day = CreateField(obj, "Day", "day", MailChimpNativeType.Date, FilterOperation.None, 100);

      var field_EmailsSent = CreateField(obj, "EmailsSent", "emails_sent", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_UniqueOpens = CreateField(obj, "UniqueOpens", "unique_opens", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_RecipientClicks = CreateField(obj, "RecipientClicks", "recipient_clicks", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_HardBounce = CreateField(obj, "HardBounce", "hard_bounce", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_SoftBounce = CreateField(obj, "SoftBounce", "soft_bounce", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_Subscribes = CreateField(obj, "Subscribes", "subs", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_Unsubscribes = CreateField(obj, "Unsubscribes", "unsubs", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_OtherAdds = CreateField(obj, "OtherAdds", "other_adds", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_OtherRemoves = CreateField(obj, "OtherRemoves", "other_removes", MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    /// <summary>
    /// No key column; each row carries the campaign id together with the country, region and opens
    /// values.
    /// </summary>
    private void BuildFieldsForLocations(ApiTableInfo obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.IsIndexed = false;
      
      var reference3 = obj.AddUniqueKey("Campaigns");
      reference3.ReferencedTable = field_CampaignId;
      reference3.ParentColumn = "Campaigns";
      reference3.ReferencedColumn = "Id";

      var field_CountryCode = CreateField(obj, "CountryCode", "country_code", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Region = CreateField(obj, "Region", "region", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Opens = CreateField(obj, "Opens", "opens", MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    /// <summary>
    /// The key spans CampaignId and Email, both built through the primary path.
    /// </summary>
    private void BuildFieldsForSentTo(ApiTableInfo obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference3 = obj.AddUniqueKey("Campaigns");
      reference3.ReferencedTable = field_CampaignId;
      reference3.ParentColumn = "Campaigns";
      reference3.ReferencedColumn = "Id";

      // Part of the key; FilterOperation.None leaves it not searchable.
      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10);
      // Status is searchable by Equality, with indexing turned off explicitly.
      field_Status.IsIndexed = false;
      field_Status.Columns = new[] {
            new NamedValue {Name = "Sent", Value = "sent"},
            new NamedValue {Name = "Hard", Value = "hard"},
            new NamedValue {Name = "Soft", Value = "soft"}
        };


      var field_OpenCount = CreateField(obj, "OpenCcount", "open_count", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_LastOpen = CreateField(obj, "LastOpen", "last_open", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_SplitGroup = CreateField(obj, "SplitGroup", "absplit_group", MailChimpNativeType.Enum,
        FilterOperation.None, 10);
      field_SplitGroup.Columns = new[] {
            new NamedValue {Name = "A", Value = "a"},
            new NamedValue {Name = "B", Value = "b"},
            new NamedValue {Name = "Winner", Value = "winner"}
        };

      // The API member gmt_offset is exposed as the Long column TimezoneGroup.
      var field_TimezoneGroup = CreateField(obj, "TimezoneGroup", "gmt_offset", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Id reads goal_id and is the only key column. EmailHash and ListId both read the API member
    /// id.
    /// </summary>
    private void BuildFieldsForListMemberGoals(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "goal_id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Event = CreateField(obj, "Event", "event", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_LastVisitedAt = CreateField(obj, "LastVisitedAt", "last_visited_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_Data = CreateField(obj, "Data", "data", MailChimpNativeType.String,
        FilterOperation.None, 2000);
    }

    /// <summary>
    /// No column here goes through the primary path. Four columns are marked as key by hand,
    /// EmailHash, ListId, Action and Timestamp, so they keep their search settings.
    /// </summary>
    private void BuildFieldsForListMemberActivities(ApiTableInfo obj)
    {
      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      // Made a key column after creation, which leaves the Equality search intact, unlike
      // primary-path keys.
      field_EmailHash.IsPrimaryKey = true;

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      field_ListId.IsPrimaryKey = true;

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Action = CreateField(obj, "Action", "action", MailChimpNativeType.Enum,
        FilterOperation.None, 10);
      // The Unsubscribe entry's Value is unsub, shorter than its Name.
      field_Action.IsPrimaryKey = true;
      field_Action.Columns = new[] {
            new NamedValue {Name = "Open", Value = "open"},
            new NamedValue {Name = "Click", Value = "click"},
            new NamedValue {Name = "Bounce", Value = "bounce"},
            new NamedValue {Name = "Sent", Value = "sent"},
            new NamedValue {Name = "Unsubscribe", Value = "unsub"}
        };

      // Timestamp is the fourth key column, built read-only and without a filter.
      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
      field_Timestamp.IsPrimaryKey = true;

      var field_Url = CreateField(obj, "Url", "url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CampaignId = CreateField(obj, "CampaignId", "campaign_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference1 = obj.AddUniqueKey("Campaigns");
      reference1.ReferencedTable = field_CampaignId;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "Id";

      var field_CampaignTitle = CreateField(obj, "CampaignTitle", "title", MailChimpNativeType.String,
        FilterOperation.None, 150);

      var field_CampaignType = CreateField(obj, "CampaignType", "type", MailChimpNativeType.String,
        FilterOperation.None, 20);

      var field_ParentCampaignId = CreateField(obj, "ParentCampaignId", "parent_campaign", MailChimpNativeType.String,
        FilterOperation.None, 50);

      // The second link to Campaigns, registered under its own key name. It pairs with the
      // ListMemberActivities_ParentCampaign index in BuildFieldsForCampaigns.
      var reference3 = obj.AddUniqueKey("ParentCampaigns");
      reference3.ReferencedTable = field_ParentCampaignId;
      reference3.ParentColumn = "Campaigns";
      reference3.ReferencedColumn = "Id";

      // CreatedDate and LastUpdate both read timestamp, the same member as Timestamp, so three
      // columns carry one value.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Long key built without a filter, so it is not searchable. EmailHash and ListId both read the
    /// API member id.
    /// </summary>
    private void BuildFieldsForListMemberTags(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Name = CreateField(obj, "Name", "name", MailChimpNativeType.String,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Card id is the key. ListId reads id with ReturningApiName list_id, the same pairing used in
    /// the other list child tables.
    /// </summary>
    private void BuildFieldsForTwitterLeadGenerationCards(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      // The shared overload with primary false and an Equality filter, so ListId stays searchable
      // without being made read-only.
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Name = CreateField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Title = CreateField(obj, "Title", "title", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_CTA = CreateField(obj, "CallActionText", "cta_text", MailChimpNativeType.String,
        FilterOperation.None, 20);

      var field_PrivacyURL = CreateField(obj, "PrivacyPolicyURL", "privacy_policy_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CustomLabel = CreateField(obj, "CustomKeyName", "custom_key_name", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_ImageURL = CreateField(obj, "ImageURL", "image_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CardId = CreateField(obj, "TwitterLeadGenerationCardID", "twitter_card_id", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_AccountId = CreateField(obj, "TwitterAccountID", "twitter_account_id", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_PreviewUrl = CreateField(obj, "PreviewUrl", "preview_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);
    }

    /// <summary>
    /// Long key read from id; CampaignId also reads id, with indexing turned off.
    /// </summary>
    private void BuildFieldsForCampaignAbuses(ApiTableInfo obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.IsIndexed = false;
      
      var reference1 = obj.AddUniqueKey("Campaigns");
      reference1.ReferencedTable = field_CampaignId;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.None, 50);

      var reference2 = obj.AddUniqueKey("Lists");
      reference2.ReferencedTable = field_ListId;
      reference2.ParentColumn = "Lists";
      reference2.ReferencedColumn = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_Date = CreateField(obj, "Date", "date", MailChimpNativeType.Date,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// No key column; each advice row carries its campaign id, type and message.
    /// </summary>
    private void BuildFieldsForCampaignAdvices(ApiTableInfo obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.IsIndexed = false;
      
      var reference1 = obj.AddUniqueKey("Campaigns");
      reference1.ReferencedTable = field_CampaignId;
      reference1.ParentColumn = "Campaigns";
      reference1.ReferencedColumn = "Id";

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Type.IsIndexed = false;
      // The Neutral entry's Value does not follow the lower-cased Name pattern used by the other
      // entries, so it must be kept exactly as written.
      field_Type.Columns = new[] {
            new NamedValue {Name = "Negative", Value = "negative"},
            new NamedValue {Name = "Positive", Value = "positive"},
            new NamedValue {Name = "Neutral", Value = "advice-neutralstat"}
        };

      var field_Message = CreateField(obj, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 2000);
    }

    /// <summary>
    /// The key spans CampaignId and Email, both built through the primary path.
    /// </summary>
    private void BuildFieldsForCampaignUnsubscribedMembers(ApiTableInfo obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference4 = obj.AddUniqueKey("Campaigns");
      reference4.ReferencedTable = field_CampaignId;
      reference4.ParentColumn = "Campaigns";
      reference4.ReferencedColumn = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference3 = obj.AddUniqueKey("Lists");
      reference3.ReferencedTable = field_ListId;
      reference3.ParentColumn = "Lists";
      reference3.ReferencedColumn = "Id";

      var field_Reason = CreateField(obj, "Reason", "reason", MailChimpNativeType.String,
        FilterOperation.None, 2000);

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// No key column: CampaignId and Email are built with primary false. BounceType reads the API
    /// member type.
    /// </summary>
    private void BuildFieldsForCampaignEmailActivities(ApiTableInfo obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference5 = obj.AddUniqueKey("Campaigns");
      reference5.ReferencedTable = field_CampaignId;
      reference5.ParentColumn = "Campaigns";
      reference5.ReferencedColumn = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String, FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference3 = obj.AddUniqueKey("Lists");
      reference3.ReferencedTable = field_ListId;
      reference3.ParentColumn = "Lists";
      reference3.ReferencedColumn = "Id";

      var field_Action = CreateField(obj, "Action", "action", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_Action.Columns = new[] {
            new NamedValue {Name = "Open", Value = "open"},
            new NamedValue {Name = "Click", Value = "click"},
            new NamedValue {Name = "Bounce", Value = "bounce"}
        };

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_BounceType = CreateField(obj, "BounceType", "type", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_BounceType.Columns = new[] {
           new NamedValue {Name = "Hard", Value = "hard"},
           new NamedValue {Name = "Soft", Value = "soft"}
      };
      
      var field_ClickedURL = CreateField(obj, "ClickedUrl", "url", MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_IP = CreateField(obj, "IP", "ip", MailChimpNativeType.String, FilterOperation.None, 20);

      // CreatedDate and LastUpdate both read timestamp, like the Timestamp column above.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// The overload for members nested under a parent object. It always passes
    /// FilterOperation.None, so it never makes a field searchable, and readOnly drives both
    /// IsFilterable and IsUpdatable while required goes into IsAutoIncrement. Example: Subject,
    /// subject_line, settings, String, false, 150, false yields length 150, ParentFieldName
    /// settings, filterable, updatable, and not required.
    /// </summary>
    private ApiFieldInfo CreateField(ApiTableInfo obj, string name,
      string apiName, string parentName, MailChimpNativeType nativeType, bool readOnly = false, int length = 100, bool required = false)
    {
      var field = CreateField(obj, name, apiName, nativeType, FilterOperation.None, length, false);
      field.ParentFieldName = parentName;
      field.IsAutoIncrement = required;
      // These assignments run after the shared overload, so they override its results; the primary
      // block is never reached from here.
      field.IsFilterable = !readOnly;
      field.IsUpdatable = !readOnly;
      return field;
    }

    /// <summary>
    /// Builds a required top-level field: IsAutoIncrement on, IsIndexed off, and the last argument
    /// deciding IsUpdatable. Callers that need an index, such as FileData and Html, turn IsIndexed
    /// back on after this returns.
    /// </summary>
    private ApiFieldInfo CreateRequiredField(ApiTableInfo obj, string name, string apiName,
      MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100, bool updateable = true)
    {
      var field = CreateField(obj, name, apiName, nativeType, filter, length, false);
      field.IsAutoIncrement = true;
      field.IsIndexed = false;
      field.IsUpdatable = updateable;
      return field;
    }

    /// <summary>
    /// Builds a read-only top-level field: whatever the filter, IsFilterable and IsUpdatable end
    /// false. C# picks this six-parameter form whenever exactly six arguments are passed, because
    /// the seven-parameter overload would need its optional primary filled in. Passing a seventh
    /// bool, even false, selects the shared overload and skips these two assignments.
    /// </summary>
    private ApiFieldInfo CreateField(ApiTableInfo obj, string name,
      string apiName, MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100)
    {
      var field = CreateField(obj, name, apiName, nativeType, filter, length, false);
      field.IsFilterable = false;
      field.IsUpdatable = false;
      return field;
    }

    /// <summary>
    /// Every other overload calls this one. The field object comes from obj.FindField(name); its
    /// API name, native type (stored as an int in Ordinal) and DbType are set. The primary block
    /// runs before the filter block, so a key given a filter, like Campaigns.Id with Equality, is
    /// still searchable.
    /// </summary>
    private ApiFieldInfo CreateField(ApiTableInfo obj, string name, string apiName,
      MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100, bool primary = false)
    {
      // The field is looked up by its column name, so all the settings below apply to whatever
      // obj.FindField returns for that name.
      ApiFieldInfo field = obj.FindField(name);
      field.ApiName = apiName;
      field.Ordinal = (int)nativeType;
      field.DbType = ToDbType(nativeType);
      field.IsIdentity = nativeType == MailChimpNativeType.Enum;
      // A key column loses indexing, filterability and updatability. Callers such as
      // BuildFieldsForListMergeFields set some of these back afterwards.
      if (primary)
      {
        field.IsPrimaryKey = true;
        field.IsIndexed = false;
        field.IsFilterable = false;
        field.IsUpdatable = false;
      }
      // Length is kept only for DbType.String. A -1 or 100 passed for a Long, Double, Date,
      // DateTime or Boolean field is dropped.
      if (field.DbType == DbType.String)
        field.Length = length;
      // With FilterOperation.None, IsSearchable and SupportedFilterOperation are left as FindField
      // returned them.
      if (filter != FilterOperation.None)
      {
        field.IsSearchable = true;
        field.SupportedFilterOperation = filter;
      }
      return field;
    }

    /// <summary>
    /// Address, String, JsonObject, JsonArray and Enum all become DbType.String, which is why these
    /// types receive a Length. Long maps to Int64; Boolean, Double, Date and DateTime map to their
    /// DbType namesakes. A native type without a case throws NotSupportedException with its name.
    /// </summary>
    internal static DbType ToDbType(MailChimpNativeType nativeType)
    {
      switch (nativeType)
      {
        case MailChimpNativeType.Boolean:
          return DbType.Boolean;
        case MailChimpNativeType.Address:
        case MailChimpNativeType.String:
        case MailChimpNativeType.JsonObject:
        case MailChimpNativeType.JsonArray:
          return DbType.String;
        case MailChimpNativeType.Long:
          return DbType.Int64;
        case MailChimpNativeType.DateTime:
          return DbType.DateTime;
        case MailChimpNativeType.Date:
          return DbType.Date;
        case MailChimpNativeType.Double:
          return DbType.Double;
        case MailChimpNativeType.Enum:
          return DbType.String;
        default:
          throw new NotSupportedException(nativeType.ToString());
      }
    }
  }
}

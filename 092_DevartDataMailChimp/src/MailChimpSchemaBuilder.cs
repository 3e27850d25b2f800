using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpSchemaBuilder : SchemaObjectCache
  {
    private MailChimpConnection connection;
    private MergeFieldsOptions mergeFieldsOptions;

    internal MailChimpSchemaBuilder(MailChimpConnection connection, SchemaContext context, MergeFieldsOptions mergeFieldsOptions)
      : base(context)
    {
      this.mergeFieldsOptions = mergeFieldsOptions;
      this.connection = connection;
    }

    /// <summary>
    /// Every table created by CreateTable is a MailChimpTable, so the casts in DefineTable and
    /// ConfigureTable rely on this override.
    /// </summary>
    protected override TableDefinition CreateTableInstance()
    {
      return new MailChimpTable(this);
    }

    /// <summary>
    /// api is the path segment used for requests. returnApi is the JSON property that holds the
    /// rows in responses, for example "file-manager/files" returns rows under "files". parentName
    /// and parentFieldName name the parent table and the child column that holds the parent key in
    /// the path.
    /// </summary>
    internal MailChimpTable DefineTable(string name, string api, string returnApi, string parentName = null, string parentFieldName = null)
    {
      MailChimpTable obj = (MailChimpTable)base.CreateTable(name);
      obj.ApiName = api;
      obj.ReturnApiName = returnApi;
      obj.ParentName = parentName;
      obj.ParentFieldName = parentFieldName;
      return obj;
    }
    /// <summary>
    /// Same as DefineTable, but the table accepts no delete or update and sets UseReadPrefix to
    /// false. Insert is still toggled per table below where it is set explicitly.
    /// </summary>
    internal MailChimpTable DefineReadOnlyTable(string name, string api, string returnApi, string parentName = null, string parentFieldName = null)
    {
      MailChimpTable obj = (MailChimpTable)base.CreateTable(name);
      obj.IsReadOnly = true;
      obj.SupportsDelete = false;
      obj.SupportsUpdate = false;
      obj.UseReadPrefix = false;
      obj.ApiName = api;
      obj.ReturnApiName = returnApi;
      obj.ParentName = parentName;
      obj.ParentFieldName = parentFieldName;
      return obj;
    }

    /// <summary>
    /// Names here must match the cases in ConfigureTable, or configuration throws
    /// NotSupportedException.
    /// </summary>
    protected override void DefineAllTables()
    {
      var folders = DefineTable("Folders", "file-manager/folders", "folders");

      var files = DefineTable("Files", "file-manager/files", "files");

      var campaigns = DefineTable("Campaigns", "campaigns", "campaigns");

      var campaignFolders = DefineTable("CampaignFolders", "campaign-folders", "folders");

      var campaignFeedbacks = DefineTable("CampaignFeedbacks", "feedback", "feedback", "Campaigns", "CampaignId");
      
      var templates = DefineTable("Templates", "templates", "templates");

      var templateFolders = DefineTable("TemplateFolders", "template-folders", "folders");

      var lists = DefineTable("Lists", "lists", "lists");

      var listMembers = DefineTable("ListMembers", "members", "members", "Lists", "ListId");

      var listMergeFields = DefineTable("ListMergeFields", "merge-fields", "merge_fields", "Lists", "ListId");

      var listMemberNotes = DefineTable("ListMemberNotes", "notes", "notes", "ListMembers", "EmailHash");

      var interestGroupCategories = DefineTable("InterestGroupCategories", "interest-categories", "categories", "Lists", "ListId");

      var interestGroups = DefineTable("InterestGroups", "interests", "interests", "InterestGroupCategories", "InterestGroupCategoryId");

      var staticSegments = DefineTable("StaticSegments", "segments", "segments", "Lists", "ListId");

      var staticSegmentMembers = DefineTable("StaticSegmentMembers", "members", "members", "StaticSegments", "SegmentId");
      staticSegmentMembers.SupportsUpdate = false;

      var savedSegments = DefineTable("SavedSegments", "segments", "segments", "Lists", "ListId");

      var listWebhooks = DefineTable("ListWebhooks", "webhooks", "webhooks", "Lists", "ListId");
      listWebhooks.SupportsInsert = false;
      listWebhooks.UseParentFieldForSelect = false;

      var savedSegmentMembers = DefineReadOnlyTable("SavedSegmentMembers", "members", "members", "SavedSegments", "SegmentId");

      var conversations = DefineReadOnlyTable("Conversations", "conversations", "conversations");

      var conversationMessages = DefineReadOnlyTable("ConversationMessages", "messages", "conversation_messages", "Conversations", "ConversationId");

      var automations = DefineReadOnlyTable("Automations", "automations", "automations");

      var automationEmails = DefineReadOnlyTable("AutomationEmails", "emails", "emails", "Automations", "AutomationId");

      // Report tables are requested under the "reports" prefix rather than the parent's own path.
      var clicked = DefineReadOnlyTable("Clicked", "click-details", "urls_clicked", "Campaigns", "CampaignId");
      clicked.ApiPrefix = "reports";
      clicked.UseApiPrefix = true;

      // ClickedMembers sets ApiPrefix but leaves UseApiPrefix unset, unlike the other report
      // tables.
      var clickedMembers = DefineReadOnlyTable("ClickedMembers", "members", "members", "Clicked", "LinkId");
      clickedMembers.ApiPrefix = "reports";

      var listClients = DefineReadOnlyTable("ListClients", "clients", "clients", "Lists", "ListId");
      listClients.UseParentFieldForSelect = false;

      var listActivities = DefineReadOnlyTable("ListActivities", "activity", "activity", "Lists", "ListId");
      listActivities.UseParentFieldForSelect = false;

      var locations = DefineReadOnlyTable("Locations", "locations", "locations", "Campaigns", "CampaignId");
      locations.ApiPrefix = "reports";
      locations.UseApiPrefix = true;
      locations.UseParentFieldForSelect = false;


      var sentTo = DefineReadOnlyTable("SentTo", "sent-to", "sent_to", "Campaigns", "CampaignId");
      sentTo.SupportsInsert = false;
      sentTo.ApiPrefix = "reports";
      sentTo.UseApiPrefix = true;

      var listMemberGoals = DefineReadOnlyTable("ListMemberGoals", "goals", "goals", "ListMembers", "EmailHash");
      listMemberGoals.UseParentFieldForSelect = false;

      var listMemberActivities = DefineReadOnlyTable("ListMemberActivities", "activity", "activity", "ListMembers", "EmailHash");
      listMemberActivities.UseParentFieldForSelect = false;

      var listMemberTags = DefineReadOnlyTable("ListMemberTags", "tags", "tags", "ListMembers", "EmailHash");
      listMemberTags.UseParentFieldForSelect = false;

      var twitterLeadGenCards = DefineReadOnlyTable("TwitterLeadGenerationCards", "twitter-lead-gen-cards", "twitter_lead_gen_cards", "Lists", "ListId");
      twitterLeadGenCards.SupportsInsert = false;
      twitterLeadGenCards.UseParentFieldForSelect = false;

      var campaignAbuses = DefineReadOnlyTable("CampaignAbuses", "abuse-reports", "abuse_reports", "Campaigns", "CampaignId");
      campaignAbuses.ApiPrefix = "reports";
      campaignAbuses.UseApiPrefix = true;
      campaignAbuses.UseParentFieldForSelect = false;

      var campaignAdvices = DefineReadOnlyTable("CampaignAdvices", "advice", "advice", "Campaigns", "CampaignId");
      campaignAdvices.ApiPrefix = "reports";
      campaignAdvices.UseApiPrefix = true;
      campaignAdvices.UseParentFieldForSelect = false;

      var campaignUnsubscribedMembers = DefineReadOnlyTable("CampaignUnsubscribedMembers", "unsubscribed", "unsubscribes", "Campaigns", "CampaignId");
      campaignUnsubscribedMembers.ApiPrefix = "reports";
      campaignUnsubscribedMembers.UseApiPrefix = true;

      var campaignEmailActivities = DefineReadOnlyTable("CampaignEmailActivities", "email-activity", "emails", "Campaigns", "CampaignId");
      campaignEmailActivities.ApiPrefix = "reports";
      campaignEmailActivities.UseApiPrefix = true;
      campaignEmailActivities.SupportsInsert = false;

      // Shares the "members" segment with ListMembers but reads it as per-interest rows.
      var listMemberInterests = DefineReadOnlyTable("ListMemberInterests", "members", "members", "Lists", "ListId");
      listMemberInterests.SupportsInsert = false;
      listMemberInterests.UseParentFieldForSelect = false;
    }

    /// <summary>
    /// Dispatches by native name. Any table defined in DefineAllTables without a case here throws.
    /// </summary>
    protected override void ConfigureTable(TableDefinition obj)
    {
      switch (obj.GetNativeName())
      {
        case "Folders":
          BuildFieldsForFolders((MailChimpTable)obj);
          break;
        case "Files":
          BuildFieldsForFiles((MailChimpTable)obj);
          break;
        case "Campaigns":
          BuildFieldsForCampaigns((MailChimpTable)obj);
          break;
        case "CampaignFolders":
          BuildFieldsForCampaignFolders((MailChimpTable)obj);
          break;
        case "CampaignFeedbacks":
          BuildFieldsForCampaignFeedbacks((MailChimpTable)obj);
          break;
        case "Templates":
          BuildFieldsForTemplates((MailChimpTable)obj);
          break;
        case "TemplateFolders":
          BuildFieldsForTemplateFolders((MailChimpTable)obj);
          break;
        case "Lists":
          BuildFieldsForLists((MailChimpTable)obj);
          break;
        case "ListMembers":
          BuildFieldsForListMembers((MailChimpTable)obj);
          break;
        case "ListMergeFields":
          BuildFieldsForListMergeFields((MailChimpTable)obj);
          break;
        case "ListMemberNotes":
          BuildFieldsForListMemberNotes((MailChimpTable)obj);
          break;
        case "InterestGroupCategories":
          BuildFieldsForInterestGroupCategories((MailChimpTable)obj);
          break;
        case "InterestGroups":
          BuildFieldsForInterestGroups((MailChimpTable)obj);
          break;
        case "StaticSegments":
          BuildFieldsForStaticSegments((MailChimpTable)obj);
          break;
        case "StaticSegmentMembers":
          BuildFieldsForStaticSegmentMembers((MailChimpTable)obj);
          break;
        case "SavedSegments":
          BuildFieldsForSavedSegments((MailChimpTable)obj);
          break;
        case "ListWebhooks":
          BuildFieldsForListWebhooks((MailChimpTable)obj);
          break;
        case "SavedSegmentMembers":
          BuildFieldsForSavedSegmentMembers((MailChimpTable)obj);
          break;
        case "ListMemberInterests":
          BuildFieldsForListMemberInterests((MailChimpTable)obj);
          break;
        case "Clicked":
          BuildFieldsForClicked((MailChimpTable)obj);
          break;
        case "ClickedMembers":
          BuildFieldsForClickedMembers((MailChimpTable)obj);
          break;
        case "Conversations":
          BuildFieldsForConversations((MailChimpTable)obj);
          break;
        case "ConversationMessages":
          BuildFieldsForConversationMessages((MailChimpTable)obj);
          break;
        case "Automations":
          BuildFieldsForAutomations((MailChimpTable)obj);
          break;
        case "AutomationEmails":
          BuildFieldsForAutomationEmails((MailChimpTable)obj);
          break;
        case "ListClients":
          BuildFieldsForListClients((MailChimpTable)obj);
          break;
        case "ListActivities":
          BuildFieldsForListActivities((MailChimpTable)obj);
          break;
        case "SentTo":
          BuildFieldsForSentTo((MailChimpTable)obj);
          break;
        case "ListMemberGoals":
          BuildFieldsForListMemberGoals((MailChimpTable)obj);
          break;
        case "ListMemberActivities":
          BuildFieldsForListMemberActivities((MailChimpTable)obj);
          break;
        case "ListMemberTags":
          BuildFieldsForListMemberTags((MailChimpTable)obj);
          break;
        case "TwitterLeadGenerationCards":
          BuildFieldsForTwitterLeadGenerationCards((MailChimpTable)obj);
          break;
        case "Locations":
          BuildFieldsForLocations((MailChimpTable)obj);
          break;
        case "CampaignAbuses":
          BuildFieldsForCampaignAbuses((MailChimpTable)obj);
          break;
        case "CampaignAdvices":
          BuildFieldsForCampaignAdvices((MailChimpTable)obj);
          break;
        case "CampaignUnsubscribedMembers":
          BuildFieldsForCampaignUnsubscribedMembers((MailChimpTable)obj);
          break;
        case "CampaignEmailActivities":
          BuildFieldsForCampaignEmailActivities((MailChimpTable)obj);
          break;
        default:
          throw new NotSupportedException(obj.GetNativeName());
      }
    }

    private void BuildFieldsForCampaigns(MailChimpTable obj)
    {
      // Campaign id is the key every child reference below joins on.
      var reference_FieldId = CreateField(obj, "Id", "id",
        MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference_CampaignFeedbacks = obj.CreateChildReference("CampaignFeedbacks");
      reference_CampaignFeedbacks.AddUniqueKey(reference_FieldId);
      reference_CampaignFeedbacks.ReferenceObjectName = "CampaignFeedbacks";
      reference_CampaignFeedbacks.ReferenceObjectFieldName = "CampaignId";

      var reference_SentTo = obj.CreateChildReference("SentTo");
      reference_SentTo.AddUniqueKey(reference_FieldId);
      reference_SentTo.ReferenceObjectName = "SentTo";
      reference_SentTo.ReferenceObjectFieldName = "CampaignId";

      var reference_Clicked = obj.CreateChildReference("Clicked");
      reference_Clicked.AddUniqueKey(reference_FieldId);
      reference_Clicked.ReferenceObjectName = "Clicked";
      reference_Clicked.ReferenceObjectFieldName = "CampaignId";

      var reference_ClickedMembers = obj.CreateChildReference("ClickedMembers");
      reference_ClickedMembers.AddUniqueKey(reference_FieldId);
      reference_ClickedMembers.ReferenceObjectName = "ClickedMembers";
      reference_ClickedMembers.ReferenceObjectFieldName = "CampaignId";

      var reference_Locations = obj.CreateChildReference("Locations");
      reference_Locations.AddUniqueKey(reference_FieldId);
      reference_Locations.ReferenceObjectName = "Locations";
      reference_Locations.ReferenceObjectFieldName = "CampaignId";

      var reference_CampaignAbuses = obj.CreateChildReference("CampaignAbuses");
      reference_CampaignAbuses.AddUniqueKey(reference_FieldId);
      reference_CampaignAbuses.ReferenceObjectName = "CampaignAbuses";
      reference_CampaignAbuses.ReferenceObjectFieldName = "CampaignId";

      var reference_CampaignAdvices = obj.CreateChildReference("CampaignAdvices");
      reference_CampaignAdvices.AddUniqueKey(reference_FieldId);
      reference_CampaignAdvices.ReferenceObjectName = "CampaignAdvices";
      reference_CampaignAdvices.ReferenceObjectFieldName = "CampaignId";

      var reference_CampaignUnsubscribedMembers = obj.CreateChildReference("CampaignUnsubscribedMembers");
      reference_CampaignUnsubscribedMembers.AddUniqueKey(reference_FieldId);
      reference_CampaignUnsubscribedMembers.ReferenceObjectName = "CampaignUnsubscribedMembers";
      reference_CampaignUnsubscribedMembers.ReferenceObjectFieldName = "CampaignId";

      var reference_ListMemberActivities = obj.CreateChildReference("ListMemberActivities");
      reference_ListMemberActivities.AddUniqueKey(reference_FieldId);
      reference_ListMemberActivities.ReferenceObjectName = "ListMemberActivities";
      reference_ListMemberActivities.ReferenceObjectFieldName = "CampaignId";

      // A second link to ListMemberActivities, through ParentCampaignId, so activity rows reached
      // through a child campaign can also be tied to their parent.
      var reference_ListMemberActivities_ParentCampaign = obj.CreateChildReference("ListMemberActivities_ParentCampaign");
      reference_ListMemberActivities_ParentCampaign.AddUniqueKey(reference_FieldId);
      reference_ListMemberActivities_ParentCampaign.ReferenceObjectName = "ListMemberActivities";
      reference_ListMemberActivities_ParentCampaign.ReferenceObjectFieldName = "ParentCampaignId";



      int nameLength = 150;
      var field_Subject = CreateField(obj, "Subject", "subject_line", "settings", MailChimpNativeType.String, false, nameLength, false);
      field_Subject.Required = true;

      int titleLength = 150;
      var field_Title = CreateField(obj, "Title", "title", "settings", MailChimpNativeType.String, false, titleLength, false);

      var field_FromName = CreateField(obj, "FromName", "from_name", "settings", MailChimpNativeType.String, false, 100, false);
      field_FromName.Required = true;

      var field_ReplyTo = CreateField(obj, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, false, 100, false);
      field_ReplyTo.Required = true;

      var field_ToName = CreateField(obj, "ToName", "to_name", "settings", MailChimpNativeType.String, false, 100, false);

      // The campaign type is required on insert and cannot be changed afterwards.
      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, false);
      field_Type.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Regular", NativeValue = "regular"},
          new MailChimpEnumValue {Value = "Plaintext", NativeValue = "plaintext"},
          new MailChimpEnumValue {Value = "Absplit", NativeValue = "absplit"},
          new MailChimpEnumValue {Value = "Rss", NativeValue = "rss"},
          new MailChimpEnumValue {Value = "Variate", NativeValue = "variate"}
      };
      field_Type.Updateable = false;

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Status.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Save", NativeValue = "save"},
          new MailChimpEnumValue {Value = "Paused", NativeValue = "paused"},
          new MailChimpEnumValue {Value = "Schedule", NativeValue = "schedule"},
          new MailChimpEnumValue {Value = "Sending", NativeValue = "sending"},
          new MailChimpEnumValue {Value = "Sent", NativeValue = "sent"}
      };

      var field_CreatedDate = CreateField(obj, "CreatedDate", "create_time",
        MailChimpNativeType.DateTime, FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_SendTime = CreateField(obj, "SendTime", "send_time",
        MailChimpNativeType.DateTime, FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_EmailsSent = CreateField(obj, "EmailsSent", "emails_sent",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_ArchiveUrl = CreateField(obj, "ArchiveUrl", "archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_LongArchiveUrl = CreateField(obj, "LongArchiveUrl", "long_archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_ContentType = CreateField(obj, "ContentType", "content_type",
        MailChimpNativeType.String, FilterOperation.None, 100);

      // RecipientCount is read-only, nested under "recipients".
      var field_RecipientCount = CreateField(obj, "RecipientCount", "recipient_count", "recipients",
        MailChimpNativeType.Long, true);

      // ListId is nested under recipients. It is required on insert but nullable for reads, and it
      // is the only nested field here made filterable, by equality.
      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients",
        MailChimpNativeType.String, false, 50, false);
      field_ListId.Required = true;
      field_ListId.Nullable = true;
      field_ListId.Filterable = true;
      field_ListId.SupportedFilterOperation = FilterOperation.Equality;

      var reference = obj.CreateReference("Lists");
      reference.AddUniqueKey(field_ListId);
      reference.ReferenceObjectName = "Lists";
      reference.ReferenceObjectFieldName = "Id";

      var field_FolderId = CreateField(obj, "FolderId", "folder_id", "settings",
        MailChimpNativeType.String, false, 50, false);
      field_FolderId.Filterable = true;
      field_FolderId.SupportedFilterOperation = FilterOperation.Equality;

      var reference2 = obj.CreateReference("CampaignFolders");
      reference2.AddUniqueKey(field_FolderId);
      reference2.ReferenceObjectName = "CampaignFolders";
      reference2.ReferenceObjectFieldName = "Id";

      var field_TemplateId = CreateField(obj, "TemplateId", "template_id", "settings",
        MailChimpNativeType.Long, false, 100, false);
      field_TemplateId.Updateable = false;

      var reference3 = obj.CreateReference("Templates");
      reference3.AddUniqueKey(field_TemplateId);
      reference3.ReferenceObjectName = "Templates";
      reference3.ReferenceObjectFieldName = "Id";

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

      var field_TimeWarp = CreateField(obj, "TimeWarp", "timewarp", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_DragAndDrop = CreateField(obj, "DragAndDrop", "drag_and_drop", "settings",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_Variate_WinningCominationId = CreateField(obj, "Variate_WinningCombinationId", "winning_combination_id", "variate_settings",
          MailChimpNativeType.String, false, 100, false);

      var field_Variate_WinningCampaignId = CreateField(obj, "Variate_WinningCampaignId", "winning_campaign_id", "variate_settings",
          MailChimpNativeType.String, false, 100, false);

      var field_Variate_WinningCriteria = CreateField(obj, "Variate_WinnerCriteria", "winner_criteria", "variate_settings",
          MailChimpNativeType.Enum, false, 20, false);
      field_Variate_WinningCriteria.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Opens", NativeValue = "opens"},
          new MailChimpEnumValue {Value = "Clicks", NativeValue = "clicks"},
          new MailChimpEnumValue {Value = "Manual", NativeValue = "manual"},
          new MailChimpEnumValue {Value = "TotalRevenue", NativeValue = "total_revenue"}
      };

      var field_Variate_WaitTime = CreateField(obj, "Variate_WaitTime", "wait_time", "variate_settings",
          MailChimpNativeType.Long, false, 100, false);

      var field_Variate_TestSize = CreateField(obj, "Variate_TestSize", "test_size", "variate_settings",
          MailChimpNativeType.Long, false, 100, false);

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

      var field_RSS_Frequency = CreateField(obj, "RSS_Frequency", "frequency", "rss_opts",
          MailChimpNativeType.Enum, false, 10, false);
      field_RSS_Frequency.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Daily", NativeValue = "daily"},
          new MailChimpEnumValue {Value = "Weekly", NativeValue = "weekly"},
          new MailChimpEnumValue {Value = "Monthly", NativeValue = "monthly"}
      };

      var field_RSS_ConstrainRSSImg = CreateField(obj, "RSS_ConstrainRSSImg", "constrain_rss_img", "rss_opts",
          MailChimpNativeType.Boolean, true, 100, false);

      var field_RSS_LastSent = CreateField(obj, "RSS_LastSent", "last_sent", "rss_opts",
          MailChimpNativeType.DateTime, true, 100, false);

      var field_Tracking_Opens = CreateField(obj, "Tracking_Opens", "opens", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);

      var field_Tracking_HtmlClicks = CreateField(obj, "Tracking_HtmlClicks", "html_clicks", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);
      // Only a default value is given here. HasDefault is not set, unlike TextClicks below.
      field_Tracking_HtmlClicks.DefaultValue = "true";

      var field_Tracking_TextClicks = CreateField(obj, "Tracking_TextClicks", "text_clicks", "tracking",
          MailChimpNativeType.Boolean, false, 100, false);
      field_Tracking_TextClicks.HasDefault = true;
      field_Tracking_TextClicks.DefaultValue = "true";
      // TextClicks is sent on every update, so the tracking object is not written without it.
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
      
      // Segment data is read-only (readOnly = true), so it is returned but never sent.
      var field_SegmentText = CreateField(obj, "SegmentText", "segment_text", "recipients",
        MailChimpNativeType.String, true/*don't insert/update*/, int.MaxValue, false);

      var field_SegmentOpts = CreateField(obj, "SegmentOpts", "segment_opts", "recipients",
        MailChimpNativeType.JsonObject, true/*don't insert/update*/, int.MaxValue, false);

      // Content is read through the six-argument overload, so it is never written from this table.
      var field_Content = CreateField(obj, "ContentText", "plain_text", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, false);

      var field_HTML = CreateField(obj, "ContentHtml", "html", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, false);
    }

    private void BuildFieldsForCampaignFolders(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("Campaigns");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "FolderId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Count = CreateField(obj, "CampaignCount", "count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForFolders(MailChimpTable obj)
    {
      // Numeric id. The -1 length is ignored because lengths apply only to strings.
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.CreateChildReference("Files");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "Files";
      reference1.ReferenceObjectFieldName = "FolderId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_FileCount = CreateField(obj, "FileCount", "file_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    private void BuildFieldsForFiles(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);
      field_Id.Sortable = true;

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);
      field_Name.Updateable = false;
      field_Name.Sortable = true;

      var field_FolderId = CreateField(obj, "FolderId", "folder_id", MailChimpNativeType.Long, FilterOperation.None, 100, false);
      field_FolderId.Sortable = true;

      var reference = obj.CreateReference("Folders");
      reference.AddUniqueKey(field_FolderId);
      reference.ReferenceObjectName = "Folders";
      reference.ReferenceObjectFieldName = "Id";

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10, false);
      field_Type.Updateable = false;
      field_Type.Sortable = true;
      field_Type.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Image", NativeValue = "image"},
          new MailChimpEnumValue {Value = "File", NativeValue = "file"}
      };

      var field_Size = CreateField(obj, "Size", "size", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Size.Sortable = true;

      var field_Width = CreateField(obj, "Width", "width", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Width.Sortable = true;

      var field_Height = CreateField(obj, "Height", "height", MailChimpNativeType.Long, FilterOperation.None, 100);
      field_Height.Sortable = true;

      var field_FullSizeUrl = CreateField(obj, "FullSizeUrl", "full_size_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_ThumbnailUrl = CreateField(obj, "ThumbnailUrl", "thumbnail_url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.Equality, 100);
      field_CreatedBy.Sortable = true;

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
      field_CreatedDate.Sortable = true;

      // File content is required on insert but may be null when read back.
      var field_FileData = CreateRequiredField(obj, "FileData", "file_data", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, true);
      field_FileData.Nullable = true;
    }

    private void BuildFieldsForCampaignFeedbacks(MailChimpTable obj)
    {
      // Feedback rows can reply to other feedback. The self-reference through ParentId expresses
      // that thread.
      var field_Id = CreateField(obj, "Id", "feedback_id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.CreateChildReference("CampaignFeedbacks");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "CampaignFeedbacks";
      reference1.ReferenceObjectFieldName = "ParentId";

      // The campaign id goes into the request path as "id", while responses return it as
      // "campaign_id".
      var field_CampaignId = CreateRequiredField(obj, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, true);
      field_CampaignId.Updateable = false;
      field_CampaignId.ReturningApiName = "campaign_id";

      var reference2 = obj.CreateReference("Campaigns");
      reference2.AddUniqueKey(field_CampaignId);
      reference2.ReferenceObjectName = "Campaigns";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Message = CreateRequiredField(obj, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_ParentId = CreateField(obj, "ParentId", "parent_id", MailChimpNativeType.Long, FilterOperation.None, 100);

      var reference3 = obj.CreateReference("CampaignFeedbackss");
      reference3.AddUniqueKey(field_ParentId);
      reference3.ReferenceObjectName = "CampaignFeedbacks";
      reference3.ReferenceObjectFieldName = "Id";

      var field_BlockId = CreateField(obj, "BlockId", "block_id", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      var field_IsComplete = CreateField(obj, "IsComplete", "is_complete", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);

      var field_Source = CreateField(obj, "Source", "source", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Source.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Api", NativeValue = "api"},
            new MailChimpEnumValue {Value = "Email", NativeValue = "email"},
            new MailChimpEnumValue {Value = "Sms", NativeValue = "sms"},
            new MailChimpEnumValue {Value = "Web", NativeValue = "web"},
            new MailChimpEnumValue {Value = "iOS", NativeValue = "ios"},
            new MailChimpEnumValue {Value = "Android", NativeValue = "android"}
        };

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }
    
    private void BuildFieldsForTemplates(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.CreateChildReference("Campaigns");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "TemplateId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_FolderId = CreateField(obj, "FolderId", "folder_id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.CreateReference("TemplateFolders");
      reference2.AddUniqueKey(field_FolderId);
      reference2.ReferenceObjectName = "TemplateFolders";
      reference2.ReferenceObjectFieldName = "Id";

      // Template HTML is required on insert but can come back null.
      var field_Html = CreateRequiredField(obj, "Html", "html", MailChimpNativeType.String,
        FilterOperation.None, int.MaxValue, true);
      field_Html.Nullable = true;

      var field_Active = CreateField(obj, "Active", "active", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Type.EnumValues = new[] {
            new MailChimpEnumValue {Value = "User", NativeValue = "user"},
            new MailChimpEnumValue {Value = "Gallery", NativeValue = "gallery"},
            new MailChimpEnumValue {Value = "Base", NativeValue = "base"}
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

    private void BuildFieldsForTemplateFolders(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("Templates");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "Templates";
      reference1.ReferenceObjectFieldName = "FolderId";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Count = CreateField(obj, "TemplateCount", "count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForLists(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("Campaigns");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "ListId";

      var reference2 = obj.CreateChildReference("Conversations");
      reference2.AddUniqueKey(field_Id);
      reference2.ReferenceObjectName = "Conversations";
      reference2.ReferenceObjectFieldName = "ListId";

      var reference3 = obj.CreateChildReference("ConversationMessages");
      reference3.AddUniqueKey(field_Id);
      reference3.ReferenceObjectName = "ConversationMessages";
      reference3.ReferenceObjectFieldName = "ListId";

      var reference4 = obj.CreateChildReference("ClickedMembers");
      reference4.AddUniqueKey(field_Id);
      reference4.ReferenceObjectName = "ClickedMembers";
      reference4.ReferenceObjectFieldName = "ListId";

      var reference5 = obj.CreateChildReference("Automations");
      reference5.AddUniqueKey(field_Id);
      reference5.ReferenceObjectName = "Automations";
      reference5.ReferenceObjectFieldName = "ListId";

      var reference6 = obj.CreateChildReference("AutomationEmails");
      reference6.AddUniqueKey(field_Id);
      reference6.ReferenceObjectName = "AutomationEmails";
      reference6.ReferenceObjectFieldName = "ListId";

      var reference7 = obj.CreateChildReference("ListClients");
      reference7.AddUniqueKey(field_Id);
      reference7.ReferenceObjectName = "ListClients";
      reference7.ReferenceObjectFieldName = "ListId";

      var reference8 = obj.CreateChildReference("ListActivities");
      reference8.AddUniqueKey(field_Id);
      reference8.ReferenceObjectName = "ListActivities";
      reference8.ReferenceObjectFieldName = "ListId";

      var reference9 = obj.CreateChildReference("SentTo");
      reference9.AddUniqueKey(field_Id);
      reference9.ReferenceObjectName = "ListId";
      reference9.ReferenceObjectFieldName = "CampaignId";

      var reference10 = obj.CreateChildReference("ListMembers");
      reference10.AddUniqueKey(field_Id);
      reference10.ReferenceObjectName = "ListMembers";
      reference10.ReferenceObjectFieldName = "ListId";

      var reference11 = obj.CreateChildReference("ListMergeFields");
      reference11.AddUniqueKey(field_Id);
      reference11.ReferenceObjectName = "ListMergeFields";
      reference11.ReferenceObjectFieldName = "ListId";

      var reference12 = obj.CreateChildReference("ListMemberNotes");
      reference12.AddUniqueKey(field_Id);
      reference12.ReferenceObjectName = "ListMemberNotes";
      reference12.ReferenceObjectFieldName = "ListId";

      var reference13 = obj.CreateChildReference("ListMemberGoals");
      reference13.AddUniqueKey(field_Id);
      reference13.ReferenceObjectName = "ListMemberGoals";
      reference13.ReferenceObjectFieldName = "ListId";

      var reference14 = obj.CreateChildReference("ListMemberActivities");
      reference14.AddUniqueKey(field_Id);
      reference14.ReferenceObjectName = "ListMemberActivities";
      reference14.ReferenceObjectFieldName = "ListId";

      var reference15 = obj.CreateChildReference("ListMemberTags");
      reference15.AddUniqueKey(field_Id);
      reference15.ReferenceObjectName = "ListMemberTags";
      reference15.ReferenceObjectFieldName = "ListId";

      var reference16 = obj.CreateChildReference("InterestGroupCategories");
      reference16.AddUniqueKey(field_Id);
      reference16.ReferenceObjectName = "InterestGroupCategories";
      reference16.ReferenceObjectFieldName = "ListId";

      var reference17 = obj.CreateChildReference("InterestGroups");
      reference17.AddUniqueKey(field_Id);
      reference17.ReferenceObjectName = "InterestGroups";
      reference17.ReferenceObjectFieldName = "ListId";

      var reference18 = obj.CreateChildReference("StaticSegments");
      reference18.AddUniqueKey(field_Id);
      reference18.ReferenceObjectName = "StaticSegments";
      reference18.ReferenceObjectFieldName = "ListId";

      var reference19 = obj.CreateChildReference("StaticSegmentMembers");
      reference19.AddUniqueKey(field_Id);
      reference19.ReferenceObjectName = "StaticSegmentMembers";
      reference19.ReferenceObjectFieldName = "ListId";

      var reference20 = obj.CreateChildReference("SavedSegments");
      reference20.AddUniqueKey(field_Id);
      reference20.ReferenceObjectName = "SavedSegments";
      reference20.ReferenceObjectFieldName = "ListId";

      var reference21 = obj.CreateChildReference("ListWebhooks");
      reference21.AddUniqueKey(field_Id);
      reference21.ReferenceObjectName = "ListWebhooks";
      reference21.ReferenceObjectFieldName = "ListId";

      var reference22 = obj.CreateChildReference("TwitterLeadGenerationCards");
      reference22.AddUniqueKey(field_Id);
      reference22.ReferenceObjectName = "TwitterLeadGenerationCards";
      reference22.ReferenceObjectFieldName = "ListId";

      var reference23 = obj.CreateChildReference("CampaignAbuses");
      reference23.AddUniqueKey(field_Id);
      reference23.ReferenceObjectName = "CampaignAbuses";
      reference23.ReferenceObjectFieldName = "ListId";

      var reference24 = obj.CreateChildReference("CampaignUnsubscribedMembers");
      reference24.AddUniqueKey(field_Id);
      reference24.ReferenceObjectName = "CampaignUnsubscribedMembers";
      reference24.ReferenceObjectFieldName = "ListId";

      var reference25 = obj.CreateChildReference("ListMemberInterests");
      reference25.AddUniqueKey(field_Id);
      reference25.ReferenceObjectName = "ListMemberInterests";
      reference25.ReferenceObjectFieldName = "ListId";


      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_DefaultFromName = CreateField(obj, "FromName", "from_name", "campaign_defaults", MailChimpNativeType.String, false, 100, true);

      var field_DefaultFromEmail = CreateField(obj, "FromEmail", "from_email", "campaign_defaults", MailChimpNativeType.String, false, 100, true);

      var field_DefaultSubject = CreateField(obj, "Subject", "subject", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      field_DefaultSubject.HasDefault = true;
      // A single-space default keeps the nested value non-empty when the user gives none.
      field_DefaultSubject.DefaultValue = " ";

      var field_DefaultLanguage = CreateField(obj, "Language", "language", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      
      var field_Company = CreateField(obj, "Company", "company", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Address1 = CreateField(obj, "Address1", "address1", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Address2 = CreateField(obj, "Address2", "address2", "contact", MailChimpNativeType.String, false, 100, false);

      var field_City = CreateField(obj, "City", "city", "contact", MailChimpNativeType.String, false, 100, true);

      var field_State = CreateField(obj, "State", "state", "contact", MailChimpNativeType.String, false, 100, true);
      field_State.HasDefault = true;
      field_State.DefaultValue = " ";

      var field_Zip = CreateField(obj, "Zip", "zip", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Country = CreateField(obj, "Country", "country", "contact", MailChimpNativeType.String, false, 100, true);

      var field_Phone = CreateField(obj, "Phone", "phone", "contact", MailChimpNativeType.String, false, 100, false);

      var field_PermissionReminder = CreateRequiredField(obj, "PermissionReminder", "permission_reminder",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_UserSelectableEmailType = CreateField(obj, "EmailTypeOption", "email_type_option",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      field_UserSelectableEmailType.HasDefault = true;
      field_UserSelectableEmailType.DefaultValue = "false";

      var field_Visibility = CreateField(obj, "Visibility", "visibility", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10, false);
      field_Visibility.EnumValues = new[] {
        new MailChimpEnumValue {Value="Pub", NativeValue="pub"},
        new MailChimpEnumValue {Value="Prv", NativeValue="prv"}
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
      // A read-only stats date can still be compared and filtered by range.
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

    private void BuildFieldsForListMembers(MailChimpTable obj)
    {
      // The row id is the member's unique_email_id. The EmailHash ("id") and ListId pair forms the
      // unique key used for updates.
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference = obj.CreateChildReference("ListMemberInterests");
      reference.AddUniqueKey(field_Id);
      reference.ReferenceObjectName = "ListMemberInterests";
      reference.ReferenceObjectFieldName = "ListMemberId";

      var field_Email = CreateRequiredField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);
      field_Email.Updateable = false;
      // Email cannot be updated. It is the DML key used to address the member on insert.
      field_Email.DMLKey = true;

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";
      // ListId and EmailHash share one unique key name, so together they identify a member.
      field_ListId.UniqueKeyName = "UK_" + obj.GetNativeName();

      var reference1 = obj.CreateReference("Lists");
      reference1.AddUniqueKey(field_ListId);
      reference1.ReferenceObjectName = "Lists";
      reference1.ReferenceObjectFieldName = "Id";

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);
      field_EmailHash.UniqueKeyName = "UK_" + obj.GetNativeName();
      // Updates need EmailHash because it addresses the member in the path.
      field_EmailHash.RequiredForUpdate = true;

      var field_EmailType = CreateField(obj, "EmailType", "email_type", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10, false);
      field_EmailType.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Html", NativeValue = "html"},
            new MailChimpEnumValue {Value = "Text", NativeValue = "text"}
        };

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum, FilterOperation.Equality, 20, false);
      field_Status.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Subscribed", NativeValue = "subscribed", IsDefault = true},
            new MailChimpEnumValue {Value = "Unsubscribed", NativeValue = "unsubscribed"},
            new MailChimpEnumValue {Value = "Cleaned", NativeValue = "cleaned"},
            new MailChimpEnumValue {Value = "Pending", NativeValue = "pending"}
        };
      // The default is expressed by display name, not native value, matching the IsDefault entry.
      field_Status.DefaultValue = "Subscribed";
      field_Status.HasDefault = true;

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

      var field_Interests = CreateField(obj, "Interests", "interests",
        MailChimpNativeType.JsonObject, FilterOperation.None, 1000, false);

      var field_Tags = CreateField(obj, "Tags", "tags",
        MailChimpNativeType.JsonArray, FilterOperation.None, 1000, false);

      var field_TagsCount = CreateField(obj, "TagsCount", "tags_count",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_Location_Latitude = CreateField(obj, "Location_Latitude", "latitude",
        "location", MailChimpNativeType.Double, false, 100, false);

      var field_Location_Longitude = CreateField(obj, "Location_Longitude", "longitude",
        "location", MailChimpNativeType.Double, false, 100, false);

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

      var field_LastNoteId = CreateField(obj, "LastNoteId", "note_id", "last_note",
        MailChimpNativeType.Long, true, 100, false);

      var lastNoteReference = obj.CreateReference("ListMemberNotes");
      lastNoteReference.AddUniqueKey(field_LastNoteId);
      lastNoteReference.ReferenceObjectName = "ListMemberNotes";
      lastNoteReference.ReferenceObjectFieldName = "Id";

      // The custom columns depend on live data. If reading or merging fails, the exception is
      // swallowed so that the rest of the schema still builds. When the behavior is None, the
      // lists are not queried at all.
      try
      {
        // Custom fields are inserted before LastUpdate and CreatedDate, so those two columns
        // follow the merge fields in column order.
        if (mergeFieldsOptions.JoinMergeFieldsBehavior != MergeFieldsDetectionBehavior.None)
          BuildCustomFields(obj);
      }
      catch(Exception) 
      {
      }


      var field_LastUpdate = CreateField(obj, "LastUpdate", "last_changed", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp_opt", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    /// <summary>
    /// Reads every list's merge fields through the connection and adds to ListMembers the ones that
    /// can share one column across lists. Each list's fields are gathered into their own inner
    /// list, merged by name, and then turned into table fields. Any exception raised here reaches
    /// the empty catch in BuildFieldsForListMembers, so ListMembers then gets no custom fields
    /// rather than a partial error.
    /// </summary>
    private void BuildCustomFields(MailChimpTable obj)
    {
      var parameters = new QueryParameters();

      // These tags are never turned into columns, even when a list defines them.
      string[] excludeFields = new[] {
          "INTERESTS", "UNSUB", "FORWARD", "REWARDS",
          "ARCHIVE", "USER_URL", "DATE", "EMAIL", "EMAIL_TYPE", "TO"
        };

      List<List<MailChimpField>> customListFields = new List<List<MailChimpField>>();

      FindTable("Lists");

      var mlistfieldsObj = (TableDefinition)FindTable("ListMergeFields");

      List<string> lists = new List<string>();
      var selectStatement1 = new SqlSelect();
      selectStatement1.From = new SqlTable("Lists");
      // The column list for the Lists query is taken from the ListMergeFields definition. This
      // works only while both tables have a column named exactly "Id".
      foreach (ISerializable keyField in mlistfieldsObj.GetColumns().Where(delegate(ISerializable f) { return f.Name == "Id"; }))
        selectStatement1.AddColumn(new SqlColumn() { Name = keyField.Name });

      var r1 = connection.CreateCommand(selectStatement1, true);

      var listReader = r1.ExecuteReader(parameters, CommandBehaviors.Default);
      while (listReader.Read())
      {
        lists.Add(listReader.GetString(0));
      }


      // With no lists there is nothing to merge, and ListMembers keeps only its fixed columns.
      if (lists.Count == 0)
        return;


      foreach (string list in lists)
      {
        List<MailChimpField> fields = new List<MailChimpField>();
        customListFields.Add(fields);
        var selectStatement2 = new SqlSelect();
        selectStatement2.From = new SqlTable("ListMergeFields");
        // Only the columns read below are selected. Renaming any of them in
        // BuildFieldsForListMergeFields breaks GetOrdinal here.
        foreach (ISerializable keyField in mlistfieldsObj.GetColumns().Where(delegate(ISerializable f) {
          return f.Name == "ListId" || f.Name == "Tag" || f.Name == "Name" || f.Name == "Required" ||
                f.Name == "DefaultValue" || f.Name == "Type" || f.Name == "Choices";
        }))
          selectStatement2.AddColumn(new SqlColumn() { Name = keyField.Name });
        selectStatement2.Where = new SqlBinary()
        {
          Left = new SqlColumn() { Name = "ListId" },
          Operation = BinaryOperation.Equals,
          Right = new SqlConstant(list)
        };

        var r2 = connection.CreateCommand(selectStatement2, true);

        var fieldReader = r2.ExecuteReader(parameters, CommandBehaviors.Default);

        while (fieldReader.Read())
        {
          // A merge field is filtered out by its tag, never by its display name.
          if (!excludeFields.Contains(fieldReader.GetString(fieldReader.GetOrdinal("Tag"))))
          {
            MailChimpField column = new MailChimpField();
            column.ApiName = fieldReader.GetString(fieldReader.GetOrdinal("Tag"));

            // UseTagNameAsFieldName exposes the tag itself as the column name. Otherwise the
            // list's display name is used, which the merge step below then matches across lists.
            if (mergeFieldsOptions.UseTagNameAsFieldName)
              column.Name = column.ApiName;
            else
              column.Name = fieldReader.GetString(fieldReader.GetOrdinal("Name"));
            column.Required = fieldReader.GetBoolean(fieldReader.GetOrdinal("Required"));
            column.DefaultValue = fieldReader.GetString(fieldReader.GetOrdinal("DefaultValue"));
            // An empty default becomes null, so HasDefault is false. Enum choices are then marked
            // default only if a choice equals null, which never happens.
            if (String.IsNullOrEmpty(column.DefaultValue))
              column.DefaultValue = null;
            column.HasDefault = !String.IsNullOrEmpty(column.DefaultValue);

            // An unknown merge type throws here, which aborts the whole custom-field build.
            var type = ConvertType(fieldReader.GetString(fieldReader.GetOrdinal("Type")));
            column.NativeType = (int)type;
            ((ColumnTypeInfo)column).DbType = ToDbType((MailChimpNativeType)column.NativeType);
            // String-backed merge fields get 50 characters for enums and 255 otherwise. Address
            // maps to DbType.String too, so it first gets 255 and is then widened to 2000.
            if (column.DbType == DbType.String)
              ((ColumnTypeInfo)column).Length = type == MailChimpNativeType.Enum ? 50 : 255;

            if (type == MailChimpNativeType.Address)
              ((ColumnTypeInfo)column).Length = 2000;

            if (type == MailChimpNativeType.Enum)
            {
              column.Enum = true;
              string choice = fieldReader.GetString(fieldReader.GetOrdinal("Choices"));
              if (!String.IsNullOrEmpty(choice))
              {
                // Choices holds a JSON array of strings. Each choice serves as both the display
                // value and the native value.
                JArray result = JArray.Parse(choice);

                column.EnumValues = new EnumValue[result.Count];
                for (int i = 0; i < result.Count; i++)
                {
                  column.EnumValues[i] = new MailChimpEnumValue {
                    Value = result[i].Value<string>(),
                    NativeValue = result[i].Value<string>(),
                    IsDefault = string.Equals(result[i].Value<string>(), column.DefaultValue)
                  };

                }
              }
            }

            // Only JoinAll records which lists own each field. The merged column later carries
            // that list of owners.
            if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinAll)
              column.CustomFieldLists.Add(fieldReader.GetString(fieldReader.GetOrdinal("ListId")));

            fields.Add(column);
          }
        }
      }

      List<string> fieldNames = new List<string>();
      List<MailChimpField> addedFields = new List<MailChimpField>();
      // Merge rule: a name is dropped (put in fieldNames) when a same-named field in a later list
      // has a different ApiName, native type, default or enum values. With JoinCommon it is also
      // dropped when Required differs or when any later list lacks it. With JoinAll such fields
      // are kept but made optional. Example: list A has FNAME (required) and X, and list B has
      // FNAME (required). JoinCommon yields FNAME only. JoinAll yields FNAME, still required and
      // tagged with both lists, plus X made optional.
      for (int i = 0; i < customListFields.Count; i++)
      {
        foreach (MailChimpField field1 in customListFields[i])
        {
          if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
          {
            for (int j = i + 1; j < customListFields.Count; j++)
            {
              // This check is repeated for each later list because an earlier j may already have
              // dropped the name. In JoinAll there is no break after a missing field, so the loop
              // keeps going.
              if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
              {
                MailChimpField field2 = customListFields[j].FirstOrDefault(delegate(MailChimpField f)
                  {
                    return String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase);
                  });
                if (field2 != null)
                {
                  // Names compare case-insensitively throughout the merge. ApiName compares
                  // case-insensitively, but the default value compares exactly. Enum values
                  // compare in order via SequenceEqual, so the same choices in a different order
                  // count as different.
                  if (!String.Equals(field1.ApiName, field2.ApiName, StringComparison.OrdinalIgnoreCase) ||
                      !object.Equals(field1.NativeType, field2.NativeType) ||
                      !String.Equals(field1.DefaultValue, field2.DefaultValue) ||
                       (field1.EnumValues == null ? field2.EnumValues != null : (field2.EnumValues == null || !field1.EnumValues.SequenceEqual(field2.EnumValues))))
                  {
                    fieldNames.Add(field1.Name);
                    break;
                  }

                  if (field1.Required != field2.Required)
                  {
                    if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinCommon)
                    {
                      fieldNames.Add(field1.Name);
                      break;
                    }
                    else
                      field1.Required = field2.Required = false;
                  }
                }
                else
                {
                  if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinCommon)
                  {
                    fieldNames.Add(field1.Name);
                    break;
                  }
                  else
                    field1.Required = false;
                }
              }
            }
            if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
            {
              var sameNameField = addedFields.FirstOrDefault(
                delegate(MailChimpField f) {
                  return String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase);
                });

              if (sameNameField == null)
              {
                // In JoinAll, a name first seen in the last list appears in no earlier list, so it
                // cannot be required for every list's rows.
                if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinAll && (i == customListFields.Count - 1))
                  field1.Required = false;

                addedFields.Add(field1);
              }
              else if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinAll)
              {
                // Keeps one field per name and records every list that defines it. The field stays
                // required only if every list that has it agrees.
                sameNameField.CustomFieldLists.AddRange(field1.CustomFieldLists);
                if (sameNameField.Required !=field1.Required)
                  sameNameField.Required = field1.Required = false;
              }
            }
          }
        }

        // With JoinCommon only the first list's fields are candidates. A field absent from the
        // first list cannot be common to all lists, so the loop stops after i == 0.
        if (mergeFieldsOptions.JoinMergeFieldsBehavior == MergeFieldsDetectionBehavior.JoinCommon)
          break;
      }

      foreach (MailChimpField field1 in addedFields)
      {
        if (!fieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
        {
          // A merge field whose name matches a built-in column such as Email or Status is not
          // added. The built-in column keeps that name.
          if (!obj.HasTable(field1.Name))
          {
            // Two distinct names that map to the same tag would write the same merge_fields key.
            // Each one finds the other here, so both are skipped. Example: Name "First" with tag
            // FNAME and Name "Given" with tag FNAME gives no column for FNAME.
            if (addedFields.Exists(delegate(MailChimpField f) { return String.Equals(f.ApiName, field1.ApiName, StringComparison.OrdinalIgnoreCase) && !Object.ReferenceEquals(f, field1); }))
              continue;
            else
            {
              // Merge fields are nested under "merge_fields" in the member payload. They are never
              // filterable, and their length comes from the per-type rules above.
              var field = CreateField(obj, field1.Name, field1.ApiName, "merge_fields",
                (MailChimpNativeType)field1.NativeType, false, field1.Length, false);
              field.Custom = true;
              field.Filterable = false;

              field.Required = field1.Required;
              field.HasDefault = field1.HasDefault;
              field.DefaultValue = field1.DefaultValue;
              field.EnumValues = field1.EnumValues;

              field.CustomFieldLists.AddRange(field1.CustomFieldLists);
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps a merge field type name (compared case-insensitively) to a native type. Text-like
    /// kinds, including birthday and zip, become String. Radio and dropdown become Enum, number
    /// becomes Double, and date becomes Date.
    /// </summary>
    private MailChimpNativeType ConvertType(string type)
    {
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

    private void BuildFieldsForListMergeFields(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "merge_id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      // Lists and merge fields are addressed by list id plus merge id, so ListId is also primary
      // yet still settable on insert.
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);
      field_ListId.Primary = true;
      field_ListId.Required = true;
      field_ListId.Createable = true;
      field_ListId.ReturningApiName = "list_id";

      var reference1 = obj.CreateReference("Lists");
      reference1.AddUniqueKey(field_ListId);
      reference1.ReferenceObjectName = "Lists";
      reference1.ReferenceObjectFieldName = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Tag = CreateField(obj, "Tag", "tag", MailChimpNativeType.String, FilterOperation.None, 10, false);

      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, true);
      field_Type.Updateable = false;
      field_Type.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Text", NativeValue = "text", IsDefault = true},
            new MailChimpEnumValue {Value = "Number", NativeValue = "number"},
            new MailChimpEnumValue {Value = "Radio", NativeValue = "radio"},
            new MailChimpEnumValue {Value = "Dropdown", NativeValue = "dropdown"},
            new MailChimpEnumValue {Value = "Date", NativeValue = "date"},
            new MailChimpEnumValue {Value = "Address", NativeValue = "address"},
            new MailChimpEnumValue {Value = "Phone", NativeValue = "phone"},
            new MailChimpEnumValue {Value = "Url", NativeValue = "url"},
            new MailChimpEnumValue {Value = "Imageurl", NativeValue = "imageurl"},
            new MailChimpEnumValue {Value = "Zip", NativeValue = "zip"},
            new MailChimpEnumValue {Value = "Birthday", NativeValue = "birthday"}
          };
      // The merge type must always be present. Enum names here must cover every case in
      // ConvertType.
      field_Type.Nullable = false;

      var field_Required = CreateField(obj, "Required", "required", MailChimpNativeType.Boolean, FilterOperation.Equality, 100, false);
      field_Required.DefaultValue = "false";
      field_Required.HasDefault = true;

      var field_Public = CreateField(obj, "Public", "public", MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      field_Public.DefaultValue = "true";
      field_Public.HasDefault = true;

      var field_DefaultValue = CreateField(obj, "DefaultValue", "default_value", MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      var field_DefaultCountry = CreateField(obj, "DefaultCountry", "default_country", "options", MailChimpNativeType.Long, false, 100, false);

      var field_PhoneFormat = CreateField(obj, "PhoneFormat", "phone_format", "options", MailChimpNativeType.String, false, 100, false);

      var field_DateFormat = CreateField(obj, "DateFormat", "date_format", "options", MailChimpNativeType.String, false, 100, false);

      var field_Choices = CreateField(obj, "Choices", "choices", "options", MailChimpNativeType.JsonArray, false, 500, false);

      var field_Size = CreateField(obj, "Size", "size", "options", MailChimpNativeType.Long, false, 100, false);

      var field_HelpText = CreateField(obj, "HelpText", "help_text", MailChimpNativeType.String, FilterOperation.None, 2000, false);
    }

    private void BuildFieldsForListMemberNotes(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.CreateChildReference("ListMembers");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "ListMembers";
      reference1.ReferenceObjectFieldName = "LastNoteId";

      // EmailHash and ListId both map to the path segment "id". Responses return them as email_id
      // and list_id.
      var field_EmailHash = CreateRequiredField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_EmailHash.ReturningApiName = "email_id";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Note = CreateRequiredField(obj, "Note", "note", MailChimpNativeType.String, FilterOperation.None, 2000, true);

      var field_CreatedBy = CreateField(obj, "CreatedBy", "created_by", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForInterestGroupCategories(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("InterestGroups");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "InterestGroups";
      reference1.ReferenceObjectFieldName = "InterestGroupCategoryId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Title = CreateRequiredField(obj, "Title", "title", MailChimpNativeType.String, FilterOperation.None, 100, true);
      field_Title.RequiredForUpdate = true;

      var field_Type = CreateRequiredField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 20, true);
      field_Type.RequiredForUpdate = true;
      field_Type.EnumValues = new[] {
            new MailChimpEnumValue {Value = "CheckBoxes", NativeValue = "checkboxes"},
            new MailChimpEnumValue {Value = "DropDown", NativeValue = "dropdown"},
            new MailChimpEnumValue {Value = "Radio", NativeValue = "radio"},
            new MailChimpEnumValue {Value = "Hidden", NativeValue = "hidden"}
        };

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order",
        MailChimpNativeType.Long, FilterOperation.None, 100, false);

    }

    private void BuildFieldsForInterestGroups(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("ListMemberInterests");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "ListMemberInterests";
      reference1.ReferenceObjectFieldName = "InterestGroupId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_InterestGroupCategoryId = CreateRequiredField(obj, "InterestGroupCategoryId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50, false);
      field_InterestGroupCategoryId.ReturningApiName = "category_id";

      var reference3 = obj.CreateReference("InterestGroupCategories");
      reference3.AddUniqueKey(field_InterestGroupCategoryId);
      reference3.ReferenceObjectName = "InterestGroupCategories";
      reference3.ReferenceObjectFieldName = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);
      field_Name.RequiredForUpdate = true;

      var field_DisplayOrder = CreateField(obj, "DisplayOrder", "display_order", MailChimpNativeType.Long, FilterOperation.None, 100, false);

      var field_SubscriberCount = CreateField(obj, "SubscriberCount", "subscriber_count", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForStaticSegments(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var reference1 = obj.CreateChildReference("StaticSegmentMembers");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "StaticSegmentMembers";
      reference1.ReferenceObjectFieldName = "SegmentId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_MemberCount = CreateField(obj, "MemberCount", "member_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    private void BuildFieldsForStaticSegmentMembers(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      // A static segment member is addressed by segment id. That id is primary yet insertable,
      // since it places the member into the segment.
      var field_StaticSegmentId = CreateRequiredField(obj, "SegmentId", "id", MailChimpNativeType.Long,
        FilterOperation.Equality, -1, false);
      field_StaticSegmentId.Primary = true;
      field_StaticSegmentId.Createable = true;
      field_StaticSegmentId.ReturningApiName = "segment_id";

      var reference1 = obj.CreateReference("StaticSegments");
      reference1.AddUniqueKey(field_StaticSegmentId);
      reference1.ReferenceObjectName = "StaticSegments";
      reference1.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Email = CreateRequiredField(obj, "EmailAddress", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForSavedSegments(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var reference = obj.CreateChildReference("SavedSegmentMembers");
      reference.AddUniqueKey(field_Id);
      reference.ReferenceObjectName = "SavedSegmentMembers";
      reference.ReferenceObjectFieldName = "SegmentId";

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference1 = obj.CreateReference("Lists");
      reference1.AddUniqueKey(field_ListId);
      reference1.ReferenceObjectName = "Lists";
      reference1.ReferenceObjectFieldName = "Id";

      var field_Name = CreateRequiredField(obj, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_Match = CreateField(obj, "Match", "match", "options", MailChimpNativeType.Enum, false, 10, false);
      field_Match.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Any", NativeValue = "any", IsDefault = true},
            new MailChimpEnumValue {Value = "All", NativeValue = "all"},
        };
      field_Match.DefaultValue = "Any";
      field_Match.HasDefault = true;

      // Conditions are nested under options and required on insert.
      var field_Conditions = CreateField(obj, "Conditions", "conditions", "options", MailChimpNativeType.JsonArray, false, 8000, true);

      var field_MemberCount = CreateField(obj, "MemberCount", "member_count", MailChimpNativeType.Long, FilterOperation.None, 100);

      var field_CreatedDate = CreateField(obj, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        FilterOperation.Comparison | FilterOperation.Range, 100);
    }

    private void BuildFieldsForListWebhooks(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_ListId = CreateRequiredField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";
      var reference1 = obj.CreateReference("Lists");
      reference1.AddUniqueKey(field_ListId);
      reference1.ReferenceObjectName = "Lists";
      reference1.ReferenceObjectFieldName = "Id";

      var field_Url = CreateRequiredField(obj, "Url", "url", MailChimpNativeType.String, FilterOperation.None, 1000, true);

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

    private void BuildFieldsForSavedSegmentMembers(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "unique_email_id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var field_SegmentId = CreateField(obj, "SegmentId", "id", MailChimpNativeType.Long, FilterOperation.Equality, 100);
      field_SegmentId.Primary = true;

      var reference1 = obj.CreateReference("SavedSegments");
      reference1.AddUniqueKey(field_SegmentId);
      reference1.ReferenceObjectName = "SavedSegments";
      reference1.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    private void BuildFieldsForListMemberInterests(MailChimpTable obj)
    {
      var field_ListMemberId = CreateField(obj, "ListMemberId", "unique_email_id",
        MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference2 = obj.CreateReference("ListMembers");
      reference2.AddUniqueKey(field_ListMemberId);
      reference2.ReferenceObjectName = "ListMembers";
      reference2.ReferenceObjectFieldName = "Id";

      var field_InterestGroupId = CreateField(obj, "InterestGroupId", "interest_group_id", MailChimpNativeType.String,
        FilterOperation.None, 50, true);

      var reference3 = obj.CreateReference("InterestGroups");
      reference3.AddUniqueKey(field_InterestGroupId);
      reference3.ReferenceObjectName = "InterestGroups";
      reference3.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference4 = obj.CreateReference("Lists");
      reference4.AddUniqueKey(field_ListId);
      reference4.ReferenceObjectName = "Lists";
      reference4.ReferenceObjectFieldName = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    private void BuildFieldsForClicked(MailChimpTable obj)
    {
      var field_LinkId = CreateField(obj, "LinkId", "id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var reference1 = obj.CreateChildReference("ClickedMembers");
      reference1.AddUniqueKey(field_LinkId);
      reference1.ReferenceObjectName = "ClickedMembers";
      reference1.ReferenceObjectFieldName = "LinkId";

      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.CreateReference("Campaigns");
      reference2.AddUniqueKey(field_CampaignId);
      reference2.ReferenceObjectName = "Campaigns";
      reference2.ReferenceObjectFieldName = "Id";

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

    private void BuildFieldsForClickedMembers(MailChimpTable obj)
    {
      var field_LinkId = CreateField(obj, "LinkId", "id", MailChimpNativeType.String, FilterOperation.None, 50, true);

      var reference1 = obj.CreateReference("Clicked");
      reference1.AddUniqueKey(field_LinkId);
      reference1.ReferenceObjectName = "Clicked";
      reference1.ReferenceObjectFieldName = "LinkId";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference2 = obj.CreateReference("Campaigns");
      reference2.AddUniqueKey(field_CampaignId);
      reference2.ReferenceObjectName = "Campaigns";
      reference2.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.None, 50, false);

      var reference3 = obj.CreateReference("Lists");
      reference3.AddUniqueKey(field_ListId);
      reference3.ReferenceObjectName = "Lists";
      reference3.ReferenceObjectFieldName = "Id";

      var field_TotalClicks = CreateField(obj, "TotalClicks", "clicks", MailChimpNativeType.Long,
        FilterOperation.None, 100, false);
    }

    private void BuildFieldsForConversations(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("ConversationMessages");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "ConversationMessages";
      reference1.ReferenceObjectFieldName = "ConversationId";

      var field_CampaignId = CreateField(obj, "CampaignId", "campaign_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.CreateReference("Campaigns");
      reference2.AddUniqueKey(field_CampaignId);
      reference2.ReferenceObjectName = "Campaigns";
      reference2.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference3 = obj.CreateReference("Lists");
      reference3.AddUniqueKey(field_ListId);
      reference3.ReferenceObjectName = "Lists";
      reference3.ReferenceObjectFieldName = "Id";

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

    private void BuildFieldsForConversationMessages(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_ConversationId = CreateField(obj, "ConversationId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_ConversationId.Nullable = false;

      var reference1 = obj.CreateReference("Conversations");
      reference1.AddUniqueKey(field_ConversationId);
      reference1.ReferenceObjectName = "Conversations";
      reference1.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.Equality, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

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

    private void BuildFieldsForAutomations(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference1 = obj.CreateChildReference("AutomationEmails");
      reference1.AddUniqueKey(field_Id);
      reference1.ReferenceObjectName = "AutomationEmails";
      reference1.ReferenceObjectFieldName = "AutomationId";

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
      field_Status.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Save", NativeValue = "save"},
          new MailChimpEnumValue {Value = "Paused", NativeValue = "paused"},
          new MailChimpEnumValue {Value = "Sending", NativeValue = "sending"}
      };

      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";
      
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
      
      var field_TriggerSettings = CreateField(obj, "TriggerSettings",
        "trigger_settings",
        MailChimpNativeType.JsonObject, FilterOperation.None, int.MaxValue);

      var field_SegmentOpts = CreateField(obj, "SegmentOpts", "segment_opts", "recipients",
          MailChimpNativeType.JsonObject, true, int.MaxValue, false);
    }

    private void BuildFieldsForAutomationEmails(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_AutomationId = CreateField(obj, "AutomationId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      field_AutomationId.Nullable = false;
      
      var reference1 = obj.CreateReference("Automations");
      reference1.AddUniqueKey(field_AutomationId);
      reference1.ReferenceObjectName = "Automations";
      reference1.ReferenceObjectFieldName = "Id";

      var field_Subject = CreateField(obj, "Subject", "subject_line", "settings", MailChimpNativeType.String, true, 100, false);

      var field_Title = CreateField(obj, "Title", "title", "settings", MailChimpNativeType.String, true, 100, false);

      var field_FromName = CreateField(obj, "FromName", "from_name", "settings", MailChimpNativeType.String, true, 100, false);

      var field_ReplyTo = CreateField(obj, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, true, 100, false);

      var field_Authenticate = CreateField(obj, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_AutoFooter = CreateField(obj, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_InlineCss = CreateField(obj, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_AutoTweet = CreateField(obj, "AutoTweet", "auto_tweet", "settings", MailChimpNativeType.Boolean, false, 100, false);

      var field_FbComments = CreateField(obj, "FbComments", "fb_comments", "settings", MailChimpNativeType.Boolean, false, 100, false);

      var field_DragAndDrop = CreateField(obj, "DragAndDrop", "drag_and_drop", "settings", MailChimpNativeType.Boolean, true, 100, false);

      var field_ListId = CreateField(obj, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_TemplateId = CreateField(obj, "TemplateId", "template_id", "settings", MailChimpNativeType.Long, false, 100, false);

      var reference3 = obj.CreateReference("Templates");
      reference3.AddUniqueKey(field_TemplateId);
      reference3.ReferenceObjectName = "Templates";
      reference3.ReferenceObjectFieldName = "Id";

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
      field_Status.EnumValues = new[] {
          new MailChimpEnumValue {Value = "Save", NativeValue = "save"},
          new MailChimpEnumValue {Value = "Paused", NativeValue = "paused"},
          new MailChimpEnumValue {Value = "Sending", NativeValue = "sending"}
      };

      var field_ContentType = CreateField(obj, "ContentType", "content_type", MailChimpNativeType.Enum, FilterOperation.None, 20);
      field_ContentType.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Template", NativeValue = "template"},
            new MailChimpEnumValue {Value = "DragAndDrop", NativeValue = "drag_and_drop"},
            new MailChimpEnumValue {Value = "Html", NativeValue = "html"},
            new MailChimpEnumValue {Value = "Url", NativeValue = "url"}
        };

      var field_DelayAmount = CreateField(obj, "DelayAmount", "amount", "delay", MailChimpNativeType.Long, true, 100, false);

      var field_DelayType = CreateField(obj, "DelayType", "type", "delay", MailChimpNativeType.Enum, true, 10, false);
      field_DelayType.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Now", NativeValue = "now"},
            new MailChimpEnumValue {Value = "Day", NativeValue = "day"},
            new MailChimpEnumValue {Value = "Hour", NativeValue = "hour"},
            new MailChimpEnumValue {Value = "Week", NativeValue = "week"}
        };

      var field_DelayDirection = CreateField(obj, "DelayDirection", "direction", "delay", MailChimpNativeType.Enum, true, 10, false);
      field_DelayDirection.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Before", NativeValue = "before"},
            new MailChimpEnumValue {Value = "After", NativeValue = "after"}
        };

      var field_DelayAction = CreateField(obj, "DelayAction", "action", "delay", MailChimpNativeType.Enum, true, 20, false);
      field_DelayAction.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Signup", NativeValue = "signup"},
            new MailChimpEnumValue {Value = "SentEmail", NativeValue = "sent_email"},
            new MailChimpEnumValue {Value = "ClickedEmail", NativeValue = "clicked_email"},
            new MailChimpEnumValue {Value = "NotClickedEmail", NativeValue = "not_clicked_email"},
            new MailChimpEnumValue {Value = "OpenedEmail", NativeValue = "opened_email"},
            new MailChimpEnumValue {Value = "NotOpenedEmail", NativeValue = "not_opened_email"},
            new MailChimpEnumValue {Value = "API", NativeValue = "api"}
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

    private void BuildFieldsForListClients(MailChimpTable obj)
    {
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_ListId.Nullable = false;
      
      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Name = CreateField(obj, "Name", "client", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_TotalMembers = CreateField(obj, "TotalMembers", "members", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    private void BuildFieldsForListActivities(MailChimpTable obj)
    {
      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_ListId.Nullable = false;
      
      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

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

    private void BuildFieldsForLocations(MailChimpTable obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.Nullable = false;
      
      var reference3 = obj.CreateReference("Campaigns");
      reference3.AddUniqueKey(field_CampaignId);
      reference3.ReferenceObjectName = "Campaigns";
      reference3.ReferenceObjectFieldName = "Id";

      var field_CountryCode = CreateField(obj, "CountryCode", "country_code", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Region = CreateField(obj, "Region", "region", MailChimpNativeType.String, FilterOperation.None, 100);

      var field_Opens = CreateField(obj, "Opens", "opens", MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    private void BuildFieldsForSentTo(MailChimpTable obj)
    {
      // SentTo rows take the campaign id as their primary key together with Email.
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference3 = obj.CreateReference("Campaigns");
      reference3.AddUniqueKey(field_CampaignId);
      reference3.ReferenceObjectName = "Campaigns";
      reference3.ReferenceObjectFieldName = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Status = CreateField(obj, "Status", "status", MailChimpNativeType.Enum,
        FilterOperation.Equality, 10);
      field_Status.Nullable = false;
      field_Status.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Sent", NativeValue = "sent"},
            new MailChimpEnumValue {Value = "Hard", NativeValue = "hard"},
            new MailChimpEnumValue {Value = "Soft", NativeValue = "soft"}
        };


      var field_OpenCount = CreateField(obj, "OpenCcount", "open_count", MailChimpNativeType.Long,
        FilterOperation.None, 100);

      var field_LastOpen = CreateField(obj, "LastOpen", "last_open", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_SplitGroup = CreateField(obj, "SplitGroup", "absplit_group", MailChimpNativeType.Enum,
        FilterOperation.None, 10);
      field_SplitGroup.EnumValues = new[] {
            new MailChimpEnumValue {Value = "A", NativeValue = "a"},
            new MailChimpEnumValue {Value = "B", NativeValue = "b"},
            new MailChimpEnumValue {Value = "Winner", NativeValue = "winner"}
        };

      var field_TimezoneGroup = CreateField(obj, "TimezoneGroup", "gmt_offset", MailChimpNativeType.Long,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForListMemberGoals(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "goal_id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Event = CreateField(obj, "Event", "event", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_LastVisitedAt = CreateField(obj, "LastVisitedAt", "last_visited_at", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_Data = CreateField(obj, "Data", "data", MailChimpNativeType.String,
        FilterOperation.None, 2000);
    }

    /// <summary>
    /// Activity rows have no id. EmailHash, ListId, Action and Timestamp together form the primary
    /// key.
    /// </summary>
    private void BuildFieldsForListMemberActivities(MailChimpTable obj)
    {
      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      field_EmailHash.Primary = true;

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);
      field_ListId.Primary = true;

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Action = CreateField(obj, "Action", "action", MailChimpNativeType.Enum,
        FilterOperation.None, 10);
      field_Action.Primary = true;
      field_Action.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Open", NativeValue = "open"},
            new MailChimpEnumValue {Value = "Click", NativeValue = "click"},
            new MailChimpEnumValue {Value = "Bounce", NativeValue = "bounce"},
            new MailChimpEnumValue {Value = "Sent", NativeValue = "sent"},
            new MailChimpEnumValue {Value = "Unsubscribe", NativeValue = "unsub"}
        };

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
      field_Timestamp.Primary = true;

      var field_Url = CreateField(obj, "Url", "url", MailChimpNativeType.String,
        FilterOperation.None, 1000);

      var field_CampaignId = CreateField(obj, "CampaignId", "campaign_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference1 = obj.CreateReference("Campaigns");
      reference1.AddUniqueKey(field_CampaignId);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "Id";

      var field_CampaignTitle = CreateField(obj, "CampaignTitle", "title", MailChimpNativeType.String,
        FilterOperation.None, 150);

      var field_CampaignType = CreateField(obj, "CampaignType", "type", MailChimpNativeType.String,
        FilterOperation.None, 20);

      var field_ParentCampaignId = CreateField(obj, "ParentCampaignId", "parent_campaign", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference3 = obj.CreateReference("ParentCampaigns");
      reference3.AddUniqueKey(field_ParentCampaignId);
      reference3.ReferenceObjectName = "Campaigns";
      reference3.ReferenceObjectFieldName = "Id";

      // CreatedDate and LastUpdate both read the same timestamp, because activity rows are never
      // changed after they are recorded.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForListMemberTags(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.None, -1, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String,
        FilterOperation.Equality, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Name = CreateField(obj, "Name", "name", MailChimpNativeType.String,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForTwitterLeadGenerationCards(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var field_ListId = CreateField(obj, "ListId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);
      field_ListId.ReturningApiName = "list_id";

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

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

    private void BuildFieldsForCampaignAbuses(MailChimpTable obj)
    {
      var field_Id = CreateField(obj, "Id", "id", MailChimpNativeType.Long, FilterOperation.Equality, -1, true);

      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.Nullable = false;
      
      var reference1 = obj.CreateReference("Campaigns");
      reference1.AddUniqueKey(field_CampaignId);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "Id";

      var field_ListId = CreateField(obj, "ListId", "list_id", MailChimpNativeType.String, FilterOperation.None, 50);

      var reference2 = obj.CreateReference("Lists");
      reference2.AddUniqueKey(field_ListId);
      reference2.ReferenceObjectName = "Lists";
      reference2.ReferenceObjectFieldName = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.None, 100);

      var field_Date = CreateField(obj, "Date", "date", MailChimpNativeType.Date,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForCampaignAdvices(MailChimpTable obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50);
      field_CampaignId.Nullable = false;
      
      var reference1 = obj.CreateReference("Campaigns");
      reference1.AddUniqueKey(field_CampaignId);
      reference1.ReferenceObjectName = "Campaigns";
      reference1.ReferenceObjectFieldName = "Id";

      var field_Type = CreateField(obj, "Type", "type", MailChimpNativeType.Enum, FilterOperation.Equality, 10);
      field_Type.Nullable = false;
      field_Type.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Negative", NativeValue = "negative"},
            new MailChimpEnumValue {Value = "Positive", NativeValue = "positive"},
            new MailChimpEnumValue {Value = "Neutral", NativeValue = "advice-neutralstat"}
        };

      var field_Message = CreateField(obj, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 2000);
    }

    private void BuildFieldsForCampaignUnsubscribedMembers(MailChimpTable obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, true);

      var reference4 = obj.CreateReference("Campaigns");
      reference4.AddUniqueKey(field_CampaignId);
      reference4.ReferenceObjectName = "Campaigns";
      reference4.ReferenceObjectFieldName = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, true);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String,
        FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference3 = obj.CreateReference("Lists");
      reference3.AddUniqueKey(field_ListId);
      reference3.ReferenceObjectName = "Lists";
      reference3.ReferenceObjectFieldName = "Id";

      var field_Reason = CreateField(obj, "Reason", "reason", MailChimpNativeType.String,
        FilterOperation.None, 2000);

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    private void BuildFieldsForCampaignEmailActivities(MailChimpTable obj)
    {
      var field_CampaignId = CreateField(obj, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equality, 50, false);

      var reference5 = obj.CreateReference("Campaigns");
      reference5.AddUniqueKey(field_CampaignId);
      reference5.ReferenceObjectName = "Campaigns";
      reference5.ReferenceObjectFieldName = "Id";

      var field_Email = CreateField(obj, "Email", "email_address", MailChimpNativeType.String, FilterOperation.None, 100, false);

      var field_EmailHash = CreateField(obj, "EmailHash", "email_id", MailChimpNativeType.String, FilterOperation.Equality, 100);

      var field_ListId = CreateField(obj, "Listd", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 50);

      var reference3 = obj.CreateReference("Lists");
      reference3.AddUniqueKey(field_ListId);
      reference3.ReferenceObjectName = "Lists";
      reference3.ReferenceObjectFieldName = "Id";

      var field_Action = CreateField(obj, "Action", "action", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_Action.EnumValues = new[] {
            new MailChimpEnumValue {Value = "Open", NativeValue = "open"},
            new MailChimpEnumValue {Value = "Click", NativeValue = "click"},
            new MailChimpEnumValue {Value = "Bounce", NativeValue = "bounce"}
        };

      var field_Timestamp = CreateField(obj, "Timestamp", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_BounceType = CreateField(obj, "BounceType", "type", MailChimpNativeType.Enum, FilterOperation.None, 10);
      field_BounceType.EnumValues = new[] {
           new MailChimpEnumValue {Value = "Hard", NativeValue = "hard"},
           new MailChimpEnumValue {Value = "Soft", NativeValue = "soft"}
      };
      
      var field_ClickedURL = CreateField(obj, "ClickedUrl", "url", MailChimpNativeType.String, FilterOperation.None, 1000);

      var field_IP = CreateField(obj, "IP", "ip", MailChimpNativeType.String, FilterOperation.None, 20);

      // CreatedDate and LastUpdate both read the same timestamp.
      var field_CreatedDate = CreateField(obj, "CreatedDate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);

      var field_LastUpdate = CreateField(obj, "LastUpdate", "timestamp", MailChimpNativeType.DateTime,
        FilterOperation.None, 100);
    }

    /// <summary>
    /// Overload for nested JSON properties. parentName is the enclosing object, for example
    /// "settings" for settings.subject_line. readOnly = true blocks both insert and update. The
    /// field is never primary or filterable unless set afterwards.
    /// </summary>
    private MailChimpField CreateField(MailChimpTable obj, string name,
      string apiName, string parentName, MailChimpNativeType nativeType, bool readOnly = false, int length = 100, bool required = false)
    {
      var field = CreateField(obj, name, apiName, nativeType, FilterOperation.None, length, false);
      field.ParentFieldName = parentName;
      field.Required = required;
      field.Createable = !readOnly;
      field.Updateable = !readOnly;
      return field;
    }

    /// <summary>
    /// Non-nullable field required on insert. updateable = false makes it insert-only.
    /// </summary>
    private MailChimpField CreateRequiredField(MailChimpTable obj, string name, string apiName,
      MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100, bool updateable = true)
    {
      var field = CreateField(obj, name, apiName, nativeType, filter, length, false);
      field.Required = true;
      field.Nullable = false;
      field.Updateable = updateable;
      return field;
    }

    /// <summary>
    /// Read-only field: never sent on insert or update. A six-argument call (filter and length
    /// given) binds here rather than to the primary-key overload, because this overload needs no
    /// default filled in.
    /// </summary>
    private MailChimpField CreateField(MailChimpTable obj, string name,
      string apiName, MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100)
    {
      var field = CreateField(obj, name, apiName, nativeType, filter, length, false);
      field.Createable = false;
      field.Updateable = false;
      return field;
    }

    /// <summary>
    /// Base factory that all the other overloads route through. A primary field is non-nullable and
    /// never written. Length applies only to string-backed types, so for Long ids the value -1 is
    /// ignored.
    /// </summary>
    private MailChimpField CreateField(MailChimpTable obj, string name, string apiName,
      MailChimpNativeType nativeType, FilterOperation filter = FilterOperation.None, int length = 100, bool primary = false)
    {
      MailChimpField field = obj.AddField(name);
      field.ApiName = apiName;
      field.NativeType = (int)nativeType;
      ((ColumnTypeInfo)field).DbType = ToDbType(nativeType);
      field.Enum = nativeType == MailChimpNativeType.Enum;
      if (primary)
      {
        field.Primary = true;
        field.Nullable = false;
        field.Createable = false;
        field.Updateable = false;
      }
      if (field.DbType == DbType.String)
        ((ColumnTypeInfo)field).Length = length;
      if (filter != FilterOperation.None)
      {
        field.Filterable = true;
        field.SupportedFilterOperation = filter;
      }
      return field;
    }

    /// <summary>
    /// Enum, Address and both JSON kinds are carried as strings. Any native type not listed here
    /// throws.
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

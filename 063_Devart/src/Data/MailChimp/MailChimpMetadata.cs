/*
 * Describes MailChimp API resources as a catalog of tables and views for the metadata layer
 * beneath it. LoadObjects registers every object with its URL segment, the JSON property that
 * holds its rows, and an optional parent object and key column. LoadObject later sends each object
 * by name to a Fill method, which adds its columns and its parent and child relations. Every
 * column goes through AddColumn, either directly or through the complex, required and read-only
 * wrappers, which map the native type to a DbType and set length and filter flags. For
 * ListMembers, merge fields are found at load time by querying Lists and ListMergeFields through
 * the service and combining the per-list results as the connection options direct.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Data.Metadata;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;
using Devart.Data.Metadata.Internals;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Subclass of ServiceMetadataBase that supplies the object list and the per-object schema for
  /// the MailChimp connection. Objects are declared in LoadObjects without columns, and their
  /// columns and relations are added in LoadObject. Every name registered in LoadObjects therefore
  /// also needs a case in LoadObject.
  /// </summary>
  internal sealed class MailChimpMetadata : ServiceMetadataBase
  {
    /// <summary>
    /// Query service used only by DetectListMembersMergeFields. It builds and executes SELECT
    /// operations against the Lists and ListMergeFields objects while ListMembers metadata is being
    /// filled.
    /// </summary>
    private MailChimpService service;
    /// <summary>
    /// Connection options. Only MergeFieldsDetectionBehavior is read here. It decides whether
    /// merge-field detection runs for ListMembers and how fields from several lists are combined.
    /// </summary>
    private MailChimpConnectionOptions connectionOptions;

    /// <summary>
    /// Stores its collaborators without checking them and passes the store to the base class.
    /// </summary>
    internal MailChimpMetadata(MailChimpService service, IMetadataStore store, MailChimpConnectionOptions connectionOptions)
      : base(store)
    {
      this.connectionOptions = connectionOptions;
      this.service = service;
    }

    /// <summary>
    /// Factory for the objects the base class creates. Returning MailChimpMetadataObject lets
    /// AddObject and AddView cast the result of the base AddObject(name) and then set
    /// MailChimp-specific properties such as Url and ParentEntity.
    /// </summary>
    protected override MetadataObject CreateObjectInternal()
    {
      var result = new MailChimpMetadataObject(this);

      return result;
    }

    /// <summary>
    /// Registers an object with the URL segment used for its requests and the JSON property that
    /// holds its returned rows; for example, Campaigns reads its rows from 'campaigns'.
    /// parentEntity names the owning object, and parentFKColumn names the column in this object
    /// that holds the owner's key. Both stay null for top-level objects such as Folders or Lists.
    /// Queryable and the create, update and delete flags are left as the base class sets them.
    /// </summary>
    internal MailChimpMetadataObject AddObject(string name, string url, string retrieveResultPropertyName, string parentEntity = null, string parentFKColumn = null)
    {
      var folderList = (MailChimpMetadataObject)this.AddObject(name);
      folderList.Url = url;
      folderList.RetrieveResultPropertyName = retrieveResultPropertyName;
      folderList.ParentEntity = parentEntity;
      folderList.ParentFKField = parentFKColumn;

      return folderList;
    }

    /// <summary>
    /// Same registration as AddObject, but it marks the object queryable and turns off create,
    /// update and delete for it. These object-level flags are set regardless of the column-level
    /// Createable and Updateable values that the Fill methods later assign to the view's columns.
    /// </summary>
    internal MailChimpMetadataObject AddView(string name, string url, string retrieveResultPropertyName, string parentEntity = null, string parentFKColumn = null)
    {
      var folderList = (MailChimpMetadataObject)this.AddObject(name);
      folderList.Queryable = true;
      folderList.Createable = false;
      folderList.Updateable = false;
      folderList.Deletable = false;
      folderList.Url = url;
      folderList.RetrieveResultPropertyName = retrieveResultPropertyName;
      folderList.ParentEntity = parentEntity;
      folderList.ParentFKField = parentFKColumn;

      return folderList;
    }

    /// <summary>
    /// Declares every object without columns. URL segments are relative to the parent. 'members' is
    /// used by ListMembers, StaticSegmentMembers, SavedSegmentMembers and ClickedMembers, and
    /// 'segments' by both StaticSegments and SavedSegments. Those objects differ only in their
    /// names, parents and flags. Parents are referenced by name string, so renaming an object means
    /// changing every parentEntity argument, relation target and LoadObject case that spells it.
    /// </summary>
    protected override void LoadObjects()
    {
      MailChimpMetadataObject folderList
        = AddObject("Folders", "file-manager/folders", "folders");

      var fileList = AddObject("Files", "file-manager/files", "files");

      var campaignList
        = AddObject("Campaigns", "campaigns", "campaigns");

      var campaignFolderList
        = AddObject("CampaignFolders", "campaign-folders", "folders");

      // First child object. Feedback is read under each campaign, with CampaignId holding the
      // parent key. FillCampaignFeedbacks defines that column and the matching parent relation to
      // Campaigns.
      var campaignFeedback
        = AddObject("CampaignFeedbacks", "feedback", "feedback", "Campaigns", "CampaignId");

      var templateList
        = AddObject("Templates", "templates", "templates");

      var templateFolderList
        = AddObject("TemplateFolders", "template-folders", "folders");

      var lists
        = AddObject("Lists", "lists", "lists");

      // ListMembers sits under Lists through ListId. It is itself the parent of ListMemberNotes
      // through EmailHash, which gives the chain Lists, then ListMembers, then ListMemberNotes.
      var membersLists
        = AddObject("ListMembers", "members", "members", "Lists", "ListId");

      var mergeFields
        = AddObject("ListMergeFields", "merge-fields", "merge_fields", "Lists", "ListId");

      var membersNotes
        = AddObject("ListMemberNotes", "notes", "notes", "ListMembers", "EmailHash");

      var interestGroupCategeries
        = AddObject("InterestGroupCategories", "interest-categories", "categories", "Lists", "ListId");

      // InterestGroups hangs off InterestGroupCategories through InterestGroupCategoryId rather
      // than off Lists directly. Its Fill method still adds a ListId column and a parent relation
      // to Lists as well.
      var interestGroups
        = AddObject("InterestGroups", "interests", "interests", "InterestGroupCategories", "InterestGroupCategoryId");

      var staticSegmentsList
        = AddObject("StaticSegments", "segments", "segments", "Lists", "ListId");

      var staticSegmentMembersList
        = AddObject("StaticSegmentMembers", "members", "members", "StaticSegments", "SegmentId");
      // StaticSegmentMembers reuses the 'members' segment under StaticSegments. Only updates are
      // disabled; the other object flags keep the values AddObject left.
      staticSegmentMembersList.Updateable = false;

      // SavedSegments registers the same 'segments' URL and result property as StaticSegments,
      // also under Lists. Only the object name, and so the Fill method chosen in LoadObject, tells
      // the two apart.
      var savedSegmentsList
        = AddObject("SavedSegments", "segments", "segments", "Lists", "ListId");

      var listWebhooks
        = AddObject("ListWebhooks", "webhooks", "webhooks", "Lists", "ListId");
      // Webhooks are registered as a writable object but cannot be updated. The fields-parameter
      // flag and the limit flag are both switched off for them.
      listWebhooks.Updateable = false;
      listWebhooks.SupportFieldsParameter = false;
      listWebhooks.SupportLimit = false;

      // From here on every object is added with AddView, so create, update and delete are disabled
      // at object level. SavedSegmentMembers reads members under SavedSegments through SegmentId.
      var savedSegmentMembersView
        = (MailChimpMetadataObject)AddView("SavedSegmentMembers", "members", "members", "SavedSegments", "SegmentId");

      var conversations
        = (MailChimpMetadataObject)AddView("Conversations", "conversations", "conversations");

      // ConversationMessages reads its rows from 'conversation_messages' although its URL segment
      // is 'messages'; each object sets these two names independently.
      var conversationMessages
        = AddView("ConversationMessages", "messages", "conversation_messages", "Conversations", "ConversationId");

      var automations
        = (MailChimpMetadataObject)AddView("Automations", "automations", "automations");

      var automationEmails
        = (MailChimpMetadataObject)AddView("AutomationEmails", "emails", "emails", "Automations", "AutomationId");

      var clicked
        = (MailChimpMetadataObject)AddView("Clicked", "click-details", "urls_clicked", "Campaigns", "CampaignId");
      // Report-style views set UrlFrefix to 'reports'. Clicked also sets HideParentUrl, as do
      // Locations, SentTo, CampaignAbuses, CampaignAdvices, CampaignUnsubscribedMembers and
      // CampaignEmailActivities. Clicked reads its rows from 'urls_clicked'.
      clicked.UrlFrefix = "reports";
      clicked.HideParentUrl = true;

      var clickedMembers
        = AddView("ClickedMembers", "members", "members", "Clicked", "LinkId");
      // ClickedMembers is the one 'reports' view that leaves HideParentUrl untouched. Its parent
      // is the Clicked view, keyed by LinkId, rather than Campaigns.
      clickedMembers.UrlFrefix = "reports";

      var clients
        = (MailChimpMetadataObject)AddView("ListClients", "clients", "clients", "Lists", "ListId");
      // SupportLimit is switched off for ListClients here. ListActivities, Locations,
      // ListMemberGoals, TwitterLeadGenerationCards, CampaignAbuses and CampaignAdvices do the
      // same below, as ListWebhooks does above.
      clients.SupportLimit = false;

      var activities
        = (MailChimpMetadataObject)AddView("ListActivities", "activity", "activity", "Lists", "ListId");
      activities.SupportLimit = false;

      var locations
        = (MailChimpMetadataObject)AddView("Locations", "locations", "locations", "Campaigns", "CampaignId");
      locations.UrlFrefix = "reports";
      locations.HideParentUrl = true;
      locations.SupportLimit = false;

      var sentTo
        = (MailChimpMetadataObject)AddView("SentTo", "sent-to", "sent_to", "Campaigns", "CampaignId");
      // SentTo also switches off the fields-parameter flag, as ListWebhooks,
      // TwitterLeadGenerationCards and CampaignEmailActivities do.
      sentTo.SupportFieldsParameter = false;
      sentTo.UrlFrefix = "reports";
      sentTo.HideParentUrl = true;

      var listMemberGoals
        = (MailChimpMetadataObject)AddView("ListMemberGoals", "goals", "goals", "ListMembers", "EmailHash");
      listMemberGoals.SupportLimit = false;

      var twitterLeadGenerationCards
        = (MailChimpMetadataObject)AddView("TwitterLeadGenerationCards", "twitter-lead-gen-cards", "twitter_lead_gen_cards", "Lists", "ListId");
      twitterLeadGenerationCards.SupportFieldsParameter = false;
      twitterLeadGenerationCards.SupportLimit = false;

      var campaignAbuses
        = (MailChimpMetadataObject)AddView("CampaignAbuses", "abuse-reports", "abuse_reports", "Campaigns", "CampaignId");
      campaignAbuses.UrlFrefix = "reports";
      campaignAbuses.HideParentUrl = true;
      campaignAbuses.SupportLimit = false;

      var campaignAdvices
        = (MailChimpMetadataObject)AddView("CampaignAdvices", "advice", "advice", "Campaigns", "CampaignId");
      campaignAdvices.UrlFrefix = "reports";
      campaignAdvices.HideParentUrl = true;
      campaignAdvices.SupportLimit = false;

      var campaignUnsubscribedMembers
        = (MailChimpMetadataObject)AddView("CampaignUnsubscribedMembers", "unsubscribed", "unsubscribed", "Campaigns", "CampaignId");
      campaignUnsubscribedMembers.UrlFrefix = "reports";
      campaignUnsubscribedMembers.HideParentUrl = true;

      var campaignEmailActivities
        = (MailChimpMetadataObject)AddView("CampaignEmailActivities", "email-activity", "emails", "Campaigns", "CampaignId");
      campaignEmailActivities.UrlFrefix = "reports";
      campaignEmailActivities.HideParentUrl = true;
      campaignEmailActivities.SupportFieldsParameter = false;
    }

    /// <summary>
    /// Fills one object by name. Each case casts to MailChimpMetadataObject and calls the matching
    /// Fill method, which adds columns and relations. Every one of the 34 names declared in
    /// LoadObjects has a case here.
    /// </summary>
    protected override void LoadObject(MetadataObject mdObject)
    {
      switch (mdObject.Name)
      {
        case "Folders":
          this.FillFolders((MailChimpMetadataObject)mdObject);
          break;
        case "Files":
          this.FillFiles((MailChimpMetadataObject)mdObject);
          break;
        case "Campaigns":
          this.FillCampaigns((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignFolders":
          this.FillCampaignFolders((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignFeedbacks":
          this.FillCampaignFeedbacks((MailChimpMetadataObject)mdObject);
          break;
        case "Templates":
          this.FillTemplates((MailChimpMetadataObject)mdObject);
          break;
        case "TemplateFolders":
          this.FillTemplateFolders((MailChimpMetadataObject)mdObject);
          break;
        case "Lists":
          this.FillLists((MailChimpMetadataObject)mdObject);
          break;
        case "ListMembers":
          this.FillListMembers((MailChimpMetadataObject)mdObject);
          break;
        case "ListMergeFields":
          this.FillListMergeFields((MailChimpMetadataObject)mdObject);
          break;
        case "ListMemberNotes":
          this.FillListMemberNotes((MailChimpMetadataObject)mdObject);
          break;
        case "InterestGroupCategories":
          this.FillInterestGroupCategories((MailChimpMetadataObject)mdObject);
          break;
        case "InterestGroups":
          this.FillInterestGroups((MailChimpMetadataObject)mdObject);
          break;
        case "StaticSegments":
          this.FillStaticSegments((MailChimpMetadataObject)mdObject);
          break;
        case "StaticSegmentMembers":
          this.FillStaticSegmentMembers((MailChimpMetadataObject)mdObject);
          break;
        case "SavedSegments":
          this.FillSavedSegments((MailChimpMetadataObject)mdObject);
          break;
        case "ListWebhooks":
          this.FillListWebhooks((MailChimpMetadataObject)mdObject);
          break;
        case "SavedSegmentMembers":
          this.FillSavedSegmentMembers((MailChimpMetadataObject)mdObject);
          break;
        case "Clicked":
          this.FillClickedView((MailChimpMetadataObject)mdObject);
          break;
        case "ClickedMembers":
          this.FillClickedMembersView((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignEmailActivities":
          this.FillCampaignEmailActivitiesView((MailChimpMetadataObject)mdObject);
          break;
        case "Conversations":
          this.FillConversationsView((MailChimpMetadataObject)mdObject);
          break;
        case "ConversationMessages":
          this.FillConversationMessagesView((MailChimpMetadataObject)mdObject);
          break;
        case "Automations":
          this.FillAutomationsView((MailChimpMetadataObject)mdObject);
          break;
        case "AutomationEmails":
          this.FillAutomationEmailsView((MailChimpMetadataObject)mdObject);
          break;
        case "ListClients":
          this.FillListClientsView((MailChimpMetadataObject) mdObject);
          break;
        case "ListActivities":
          this.FillListActivitiesView((MailChimpMetadataObject) mdObject);
          break;
        case "SentTo":
          this.FillSentToView((MailChimpMetadataObject) mdObject);
          break;
        case "ListMemberGoals":
          this.FillListMemberGoalsView((MailChimpMetadataObject) mdObject);
          break;
        case "TwitterLeadGenerationCards":
          this.FillTwitterLeadGenerationCardsView((MailChimpMetadataObject) mdObject);
          break;
        case "Locations":
          this.FillLocationsView((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignAbuses":
          this.FillCampaignAbusesView((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignAdvices":
          this.FillCampaignAdvicesView((MailChimpMetadataObject)mdObject);
          break;
        case "CampaignUnsubscribedMembers":
          this.FillCampaignUnsubscribedMembersView((MailChimpMetadataObject)mdObject);
          break;
        // Any other name ends in NotSupportedException carrying the object name. The switch
        // compares names exactly, so a name that differs only in letter case also lands here.
        default:
          throw new NotSupportedException(mdObject.Name);
      }
    }

    /// <summary>
    /// Builds the widest schema in this class. It adds a string Id key, child relations from Id to
    /// eight campaign report and feedback objects, and then columns flattened from the campaign
    /// JSON. Columns with a prefix such as Variate_, RSS_, Tracking_ or Summary_ map into the
    /// nested object given as parentFieldName; for example, Tracking_Opens maps to 'opens' under
    /// 'tracking'.
    /// </summary>
    private void FillCampaigns(MailChimpMetadataObject mdObject)
    {
      // Primary key through AddColumn's primaryKey flag: not nullable, not createable, not
      // updateable, filterable with Equals, and 50 characters long. The same instance becomes the
      // Field of every child relation below.
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      // Each child relation names the related object and the column in it that holds a campaign
      // id. All eight use CampaignId, which each of those objects defines in its own Fill method.
      MetadataRelation relationCampaignFeedback = mdObject.AddChildRelation("CampaignFeedbacks");
      relationCampaignFeedback.Field = idField;
      relationCampaignFeedback.RelatedObject = "CampaignFeedbacks";
      relationCampaignFeedback.RelatedField = "CampaignId";

      MetadataRelation relationCampaignSendTo = mdObject.AddChildRelation("SentTo");
      relationCampaignSendTo.Field = idField;
      relationCampaignSendTo.RelatedObject = "SentTo";
      relationCampaignSendTo.RelatedField = "CampaignId";

      MetadataRelation relationCampaignClicked = mdObject.AddChildRelation("Clicked");
      relationCampaignClicked.Field = idField;
      relationCampaignClicked.RelatedObject = "Clicked";
      relationCampaignClicked.RelatedField = "CampaignId";

      MetadataRelation relationCampaignClickedMembers = mdObject.AddChildRelation("ClickedMembers");
      relationCampaignClickedMembers.Field = idField;
      relationCampaignClickedMembers.RelatedObject = "ClickedMembers";
      relationCampaignClickedMembers.RelatedField = "CampaignId";

      MetadataRelation relationCampaignLocations = mdObject.AddChildRelation("Locations");
      relationCampaignLocations.Field = idField;
      relationCampaignLocations.RelatedObject = "Locations";
      relationCampaignLocations.RelatedField = "CampaignId";

      MetadataRelation relationCampaignAbuses = mdObject.AddChildRelation("CampaignAbuses");
      relationCampaignAbuses.Field = idField;
      relationCampaignAbuses.RelatedObject = "CampaignAbuses";
      relationCampaignAbuses.RelatedField = "CampaignId";

      MetadataRelation relationCampaignAdvices = mdObject.AddChildRelation("CampaignAdvices");
      relationCampaignAdvices.Field = idField;
      relationCampaignAdvices.RelatedObject = "CampaignAdvices";
      relationCampaignAdvices.RelatedField = "CampaignId";

      MetadataRelation relationCampaignUnsubscribedMembers = mdObject.AddChildRelation("CampaignUnsubscribedMembers");
      relationCampaignUnsubscribedMembers.Field = idField;
      relationCampaignUnsubscribedMembers.RelatedObject = "CampaignUnsubscribedMembers";
      relationCampaignUnsubscribedMembers.RelatedField = "CampaignId";

      MailChimpMetadataField field;
      // Subject maps under 'settings' with a length of 150. AddComplexColumn is called with
      // required=false and Required is set right afterwards, which ends the same as passing true.
      // FromName and ReplyTo follow the same pattern.
      field = AddComplexColumn(mdObject, "Subject", "subject_line", "settings", MailChimpNativeType.String, false, 150, false);
      field.Required = true;
      field = AddComplexColumn(mdObject, "Title", "title", "settings", MailChimpNativeType.String, false, 150, false);
      field = AddComplexColumn(mdObject, "FromName", "from_name", "settings", MailChimpNativeType.String, false, 100, false);
      field.Required = true;
      field = AddComplexColumn(mdObject, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, false, 100, false);
      field.Required = true;
      field = AddComplexColumn(mdObject, "ToName", "to_name", "settings", MailChimpNativeType.String, false, 100, false);

      // Type must be given on insert and never changes: AddRequiredColumn receives
      // updateable=false, and Updateable is cleared again afterwards. Each enum entry pairs a
      // display Name with the lowercase API Value. AddColumn already set the column's Enum flag
      // because the native type is Enum.
      field = AddRequiredColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20, false);
      field.EnumValues = new[]
        {
          new MetadataEnumValue { Name = "Regular", Value = "regular" },
          new MetadataEnumValue { Name = "Plaintext", Value = "plaintext" },
          new MetadataEnumValue { Name = "Absplit", Value = "absplit" },
          new MetadataEnumValue { Name = "Rss", Value = "rss" },
          new MetadataEnumValue { Name = "Variate", Value = "variate" }
        };
      field.Updateable = false;

      // Status is read-only but filterable with Equals, so it can narrow queries even though
      // writes never include it.
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new[]
        {
          new MetadataEnumValue { Name = "Save", Value = "save" },
          new MetadataEnumValue { Name = "Paused", Value = "paused" },
          new MetadataEnumValue { Name = "Schedule", Value = "schedule" },
          new MetadataEnumValue { Name = "Sending", Value = "sending" },
          new MetadataEnumValue { Name = "Sent", Value = "sent" }
        };

      // Date columns combine the Starts and Ends flags with a bitwise OR. The length of 100 passed
      // here is dropped, because AddColumn stores a length only for DbType.String columns.
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "create_time", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends, 100);
      field = AddReadOnlyColumn(mdObject, "SendTime", "send_time", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends, 100);
      field = AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100);
      field = AddReadOnlyColumn(mdObject, "ArchiveUrl", "archive_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "LongArchiveUrl", "long_archive_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "ContentType", "content_type", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
      // RecipientCount maps under 'recipients' and is read-only, because readOnly=true clears both
      // Createable and Updateable.
      field = AddComplexColumn(mdObject, "RecipientCount", "recipient_count", "recipients", MailChimpNativeType.Long, true, 100);
      // ListId is the recipients column that must be supplied. AddComplexColumn never passes a
      // filter operation to AddColumn, so Filterable and SupportedFilterOperation are set by hand
      // here to allow Equals filters. Nullable is set true alongside Required.
      field = AddComplexColumn(mdObject, "ListId", "list_id", "recipients", MailChimpNativeType.String, false, 50, false);
      field.Required = true;
      field.Nullable = true;
      field.Filterable = true;
      field.SupportedFilterOperation = MailChimpFieldSupportedFilterOperation.Equals;

      // Parent relation from ListId to Lists.Id. FillLists registers the mirror child relation
      // from Lists.Id to Campaigns.ListId.
      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      // FolderId gets the same hand-made filter setup as ListId. It links to CampaignFolders.Id,
      // which is mirrored by the child relation in FillCampaignFolders.
      field = AddComplexColumn(mdObject, "FolderId", "folder_id", "settings", MailChimpNativeType.String, false, 50, false);
      field.Filterable = true;
      field.SupportedFilterOperation = MailChimpFieldSupportedFilterOperation.Equals;

      relation = mdObject.AddParentRelation("CampaignFolders");
      relation.Field = field;
      relation.RelatedObject = "CampaignFolders";
      relation.RelatedField = "Id";

      // TemplateId is a Long, matching the Long Id of Templates. It can be set on insert, but
      // Updateable is cleared afterwards.
      field = AddComplexColumn(mdObject, "TemplateId", "template_id", "settings", MailChimpNativeType.Long, false, 100, false);
      field.Updateable = false;

      relation = mdObject.AddParentRelation("Templates");
      relation.Field = field;
      relation.RelatedObject = "Templates";
      relation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "UseConversation", "use_conversation", "settings", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "AutoTweet", "auto_tweet", "settings", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "FbComments", "fb_comments", "settings", MailChimpNativeType.Boolean, false, 100);
      // TimeWarp and DragAndDrop pass readOnly=true, so among these settings flags only they are
      // neither createable nor updateable.
      field = AddComplexColumn(mdObject, "TimeWarp", "timewarp", "settings", MailChimpNativeType.Boolean, true, 100);
      field = AddComplexColumn(mdObject, "DragAndDrop", "drag_and_drop", "settings", MailChimpNativeType.Boolean, true, 100);

      // Variate_ columns map into 'variate_settings'. The winning-id columns are writable strings,
      // and the winner criteria column is an Enum of length 20.
      field = AddComplexColumn(mdObject, "Variate_WinningCombinationId", "winning_combination_id", "variate_settings", MailChimpNativeType.String, false, 100);
      field = AddComplexColumn(mdObject, "Variate_WinningCampaignId", "winning_campaign_id", "variate_settings", MailChimpNativeType.String, false, 100);
      field = AddComplexColumn(mdObject, "Variate_WinnerCriteria", "winner_criteria", "variate_settings", MailChimpNativeType.Enum, false, 20, false);
      field.EnumValues = new[]
        {
          new MetadataEnumValue {Name = "Opens", Value = "opens"},
          new MetadataEnumValue {Name = "Clicks", Value = "clicks"},
          new MetadataEnumValue {Name = "Manual", Value = "manual"},
          new MetadataEnumValue {Name = "TotalRevenue", Value = "total_revenue"}
        };
      field = AddComplexColumn(mdObject, "Variate_WaitTime", "wait_time", "variate_settings", MailChimpNativeType.Long, false, 100);
      field = AddComplexColumn(mdObject, "Variate_TestSize", "test_size", "variate_settings", MailChimpNativeType.Long, false, 100);
      // JsonArray columns come out as DbType.String through NativeTypeToDbType, so the 1000 passed
      // here becomes their Length.
      field = AddComplexColumn(mdObject, "Variate_SubjectLines", "subject_lines", "variate_settings", MailChimpNativeType.JsonArray, false, 1000);
      field = AddComplexColumn(mdObject, "Variate_SendTimes", "send_times", "variate_settings", MailChimpNativeType.JsonArray, false, 1000);
      field = AddComplexColumn(mdObject, "Variate_FromNames", "from_names", "variate_settings", MailChimpNativeType.JsonArray, false, 1000);
      field = AddComplexColumn(mdObject, "Variate_ReplyToAddresses", "reply_to_addresses", "variate_settings", MailChimpNativeType.JsonArray, false, 1000);

      field = AddComplexColumn(mdObject, "RSS_FeedUrl", "feed_url", "rss_opts", MailChimpNativeType.String, false, 100);
      field = AddComplexColumn(mdObject, "RSS_Frequency", "frequency", "rss_opts", MailChimpNativeType.Enum, false, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Daily", Value = "daily" },
        new MetadataEnumValue { Name = "Weekly", Value = "weekly" },
        new MetadataEnumValue { Name = "Monthly", Value = "monthly" },
      };
      // Only the name, API name, parent and readOnly flag are given, so length defaults to 100 and
      // required to false. For Boolean and DateTime columns like these two, that length is never
      // stored.
      field = AddComplexColumn(mdObject, "RSS_ConstrainRSSImg", "constrain_rss_img", "rss_opts", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "RSS_LastSent", "last_sent", "rss_opts", MailChimpNativeType.DateTime, true);

      // Tracking_Opens has neither a default nor a required flag. The two click-tracking columns
      // below carry the default string "true", and Tracking_TextClicks is also RequiredForUpdate.
      field = AddComplexColumn(mdObject, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, false);
      field = AddComplexColumn(mdObject, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, false, 100, false);
      field.HasDefault = true;
      field.DefaultValue = "true";
      field = AddComplexColumn(mdObject, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, false, 100, false);
      field.HasDefault = true;
      field.DefaultValue = "true";
      field.RequiredForUpdate = true;
      field = AddComplexColumn(mdObject, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, false, 100);
      field = AddComplexColumn(mdObject, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, false);
      // GoogleAnalytics and ClickTale under 'tracking' are String rather than Boolean, with the
      // default length of 100.
      field = AddComplexColumn(mdObject, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, false);
      field = AddComplexColumn(mdObject, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, false);

      field = AddComplexColumn(mdObject, "SocialCard_ImageUrl", "image_url", "social_card", MailChimpNativeType.String, false);
      field = AddComplexColumn(mdObject, "SocialCard_Description", "description", "social_card", MailChimpNativeType.String, false);
      field = AddComplexColumn(mdObject, "SocialCard_Title", "title", "social_card", MailChimpNativeType.String, false);

      // The delivery_status and report_summary columns are read-only statistics. Counts are Long
      // and the open and click rates are Double.
      field = AddComplexColumn(mdObject, "DeliveryStatus_Enabled", "enabled", "delivery_status", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "DeliveryStatus_CanCancel", "can_cancel", "delivery_status", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "DeliveryStatus_Status", "status", "delivery_status", MailChimpNativeType.String, true);
      field = AddComplexColumn(mdObject, "DeliveryStatus_EmailsSent", "emails_sent", "delivery_status", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "DeliveryStatus_EmailsCanceled", "emails_canceled", "delivery_status", MailChimpNativeType.Long, true);

      field = AddComplexColumn(mdObject, "Summary_Opens", "opens", "report_summary", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Summary_UniqueOpens", "unique_opens", "report_summary", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Summary_OpenRate", "open_rate", "report_summary", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Summary_Clicks", "clicks", "report_summary", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Summary_ClickRate", "click_rate", "report_summary", MailChimpNativeType.Double, true);

      // The segment text and segment options take int.MaxValue as their length, so these
      // string-typed columns have no practical size limit. SegmentOpts is a JSON object exposed as
      // text.
      field = AddComplexColumn(mdObject, "SegmentText", "segment_text", "recipients", MailChimpNativeType.String, true, int.MaxValue);
      field = AddComplexColumn(mdObject, "SegmentOpts", "segment_opts", "recipients", MailChimpNativeType.JsonObject, true, int.MaxValue);
      // The content columns are top-level (no parentFieldName), writable, not filterable, and also
      // unbounded.
      field = AddColumn(mdObject, "ContentText", "plain_text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field = AddColumn(mdObject, "ContentHtml", "html", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
    }

    /// <summary>
    /// Campaign folders get a string Id key and a child relation to Campaigns.FolderId, paired with
    /// the parent relation in FillCampaigns. They also get a required, updatable Name and a
    /// read-only count read from 'count'.
    /// </summary>
    private void FillCampaignFolders(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("Campaigns");
      relation.Field = idField;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "FolderId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "CampaignCount", "count", MailChimpNativeType.Long);
    }

    /// <summary>
    /// File-manager folders use a Long Id, so the length of -1 is never stored. The child relation
    /// targets Files.FolderId, which FillFiles also declares as Long.
    /// </summary>
    private void FillFolders(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("Files");
      relation.Field = idField;
      relation.RelatedObject = "Files";
      relation.RelatedField = "FolderId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "FileCount", "file_count", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "CreatedBy", "created_by", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
    }

    /// <summary>
    /// Sortable is set on Id, Name, FolderId, Type, Size, Width, Height, CreatedBy and CreatedDate.
    /// The URL columns and FileData keep the default.
    /// </summary>
    private void FillFiles(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);
      idField.Sortable = true;

      MailChimpMetadataField field;
      // Name is required on insert and cannot be updated. Because updateable is not passed,
      // AddRequiredColumn sets Updateable to true, and the next line clears it.
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
      field.Updateable = false;
      field.Sortable = true;

      // FolderId is optional and not filterable. It is the key of the parent relation to Folders
      // declared next.
      field = AddColumn(mdObject, "FolderId", "folder_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field.Sortable = true;

      MetadataRelation relation = mdObject.AddParentRelation("Folders");
      relation.Field = field;
      relation.RelatedObject = "Folders";
      relation.RelatedField = "Id";

      // Type is an Enum with the values image and file, filterable with Equals, and fixed after
      // insert.
      field = AddColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10, false);
      field.Updateable = false;
      field.Sortable = true;
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Image", Value = "image" }, 
        new MetadataEnumValue { Name = "File", Value = "file" },
      };

      field = AddReadOnlyColumn(mdObject, "Size", "size", MailChimpNativeType.Long);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "Width", "width", MailChimpNativeType.Long);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "Height", "height", MailChimpNativeType.Long);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "FullSizeUrl", "full_size_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "ThumbnailUrl", "thumbnail_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "CreatedBy", "created_by", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      field.Sortable = true;

      // FileData is required and unbounded, and the order of the calls matters. AddRequiredColumn
      // sets Nullable to false, and only the assignment after it makes the column nullable.
      // Swapping the two lines would leave it non-nullable.
      field = AddRequiredColumn(mdObject, "FileData", "file_data", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field.Nullable = true;
    }

    /// <summary>
    /// Feedback items are keyed by a Long read from 'feedback_id' and form a tree. There is a self
    /// child relation from Id to ParentId and a parent relation from ParentId back to Id, plus the
    /// parent relation to Campaigns.
    /// </summary>
    private void FillCampaignFeedbacks(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "feedback_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("CampaignFeedbacks");
      relation.Field = idField;
      relation.RelatedObject = "CampaignFeedbacks";
      relation.RelatedField = "ParentId";

      MailChimpMetadataField field;
      // CampaignId is required and cannot change after insert. Its ApiName is 'id' while its
      // ReturningApiName is 'campaign_id'. The same split, with ApiName 'id' and ReturningApiName
      // 'list_id', recurs on ListId columns in many methods below.
      field = AddRequiredColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);
      field.Updateable = false;
      field.ReturningApiName = "campaign_id";

      relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";

      field = AddRequiredColumn(mdObject, "Message", "message", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
      // ParentId is read-only, so the nesting of feedback can be read through this column but not
      // set. The relation that follows uses it as its Field and points RelatedObject and
      // RelatedField at this object's own Id.
      field = AddReadOnlyColumn(mdObject, "ParentId", "parent_id", MailChimpNativeType.Long);

      relation = mdObject.AddParentRelation("CampaignFeedbackss");
      relation.Field = field;
      relation.RelatedObject = "CampaignFeedbacks";
      relation.RelatedField = "Id";

      // BlockId and IsComplete are plain writable columns with no filter support.
      field = AddColumn(mdObject, "BlockId", "block_id", MailChimpNativeType.Long);
      field = AddColumn(mdObject, "IsComplete", "is_complete", MailChimpNativeType.Boolean);
      // Source is read-only and filterable with Equals over six values.
      field = AddReadOnlyColumn(mdObject, "Source", "source", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Api", Value = "api" },
        new MetadataEnumValue { Name = "Email", Value = "email" },
        new MetadataEnumValue { Name = "Sms", Value = "sms" },
        new MetadataEnumValue { Name = "Web", Value = "web" },
        new MetadataEnumValue { Name = "iOS", Value = "ios" },
        new MetadataEnumValue { Name = "Android", Value = "android" }
      };
      field = AddReadOnlyColumn(mdObject, "CreatedBy", "created_by", MailChimpNativeType.String);
      // These timestamps pass MailChimpFieldSupportedFilterOperation.None explicitly. Unlike the
      // Starts/Ends dates elsewhere, they are not filterable.
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.None);
      field = AddReadOnlyColumn(mdObject, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.None);
    }

    /// <summary>
    /// Templates have a Long Id that Campaigns.TemplateId refers to, and AutomationEmails relates
    /// its TemplateId to the same Id. They also have an optional string FolderId that links to
    /// TemplateFolders.Id.
    /// </summary>
    private void FillTemplates(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("Campaigns");
      relation.Field = idField;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "TemplateId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      // This FolderId is filterable with Equals because AddColumn received that operation, unlike
      // the FolderId of Campaigns, which is configured by hand.
      field = AddColumn(mdObject, "FolderId", "folder_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);

      relation = mdObject.AddParentRelation("TemplateFolders");
      relation.Field = field;
      relation.RelatedObject = "TemplateFolders";
      relation.RelatedField = "Id";
      // Html is required and unbounded yet nullable. It uses the same override order as
      // Files.FileData: Nullable must be set after AddRequiredColumn.
      field = AddRequiredColumn(mdObject, "Html", "html", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field.Nullable = true;
      field = AddColumn(mdObject, "Active", "active", MailChimpNativeType.Boolean);
      // Type, DragAndDrop, Responsive, Category and the URL columns are read-only. Type accepts
      // Equals filters over user, gallery and base.
      field = AddReadOnlyColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "User", Value = "user" },
        new MetadataEnumValue { Name = "Gallery", Value = "gallery" },
        new MetadataEnumValue { Name = "Base", Value = "base" }
      };
      field = AddReadOnlyColumn(mdObject, "DragAndDrop", "drag_and_drop", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "Responsive", "responsive", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "Category", "category", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Thumbnail", "thumbnail", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "ShareUrl", "share_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "CreatedBy", "created_by", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "date_created", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
    }

    /// <summary>
    /// Mirrors FillCampaignFolders: a string Id, a child relation to Templates.FolderId, a required
    /// Name and a read-only count.
    /// </summary>
    private void FillTemplateFolders(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("Templates");
      relation.Field = idField;
      relation.RelatedObject = "Templates";
      relation.RelatedField = "FolderId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "TemplateCount", "count", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Lists sit at the root of most relations. The string Id is the Field of twenty-one child
    /// relations, one per object listed below, before the list's own columns are added.
    /// </summary>
    private void FillLists(MailChimpMetadataObject mdObject)
    {
      var idField
        = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relationCampaigns = mdObject.AddChildRelation("Campaigns");
      relationCampaigns.Field = idField;
      relationCampaigns.RelatedObject = "Campaigns";
      relationCampaigns.RelatedField = "ListId";

      MetadataRelation relationConversations = mdObject.AddChildRelation("Conversations");
      relationConversations.Field = idField;
      relationConversations.RelatedObject = "Conversations";
      relationConversations.RelatedField = "ListId";

      MetadataRelation relationConversationMessages = mdObject.AddChildRelation("ConversationMessages");
      relationConversationMessages.Field = idField;
      relationConversationMessages.RelatedObject = "ConversationMessages";
      relationConversationMessages.RelatedField = "ListId";

      MetadataRelation relationClickedMembers = mdObject.AddChildRelation("ClickedMembers");
      relationClickedMembers.Field = idField;
      relationClickedMembers.RelatedObject = "ClickedMembers";
      relationClickedMembers.RelatedField = "ListId";

      MetadataRelation relationAutomations = mdObject.AddChildRelation("Automations");
      relationAutomations.Field = idField;
      relationAutomations.RelatedObject = "Automations";
      relationAutomations.RelatedField = "ListId";

      MetadataRelation relationAutomationEmails = mdObject.AddChildRelation("AutomationEmails");
      relationAutomationEmails.Field = idField;
      relationAutomationEmails.RelatedObject = "AutomationEmails";
      relationAutomationEmails.RelatedField = "ListId";

      MetadataRelation relationListClients = mdObject.AddChildRelation("ListClients");
      relationListClients.Field = idField;
      relationListClients.RelatedObject = "ListClients";
      relationListClients.RelatedField = "ListId";

      MetadataRelation relationListActivities = mdObject.AddChildRelation("ListActivities");
      relationListActivities.Field = idField;
      relationListActivities.RelatedObject = "ListActivities";
      relationListActivities.RelatedField = "ListId";

      // RelatedField spells SentTo's list key column as it is named in FillSentToView, Listd.
      MetadataRelation relationCampaignSendTo = mdObject.AddChildRelation("SentTo");
      relationCampaignSendTo.Field = idField;
      relationCampaignSendTo.RelatedObject = "SentTo";
      relationCampaignSendTo.RelatedField = "Listd";

      MetadataRelation relationListMembers = mdObject.AddChildRelation("ListMembers");
      relationListMembers.Field = idField;
      relationListMembers.RelatedObject = "ListMembers";
      relationListMembers.RelatedField = "ListId";

      MetadataRelation relationListMergeFields = mdObject.AddChildRelation("ListMergeFields");
      relationListMergeFields.Field = idField;
      relationListMergeFields.RelatedObject = "ListMergeFields";
      relationListMergeFields.RelatedField = "ListId";

      MetadataRelation relationListMemberNotes = mdObject.AddChildRelation("ListMemberNotes");
      relationListMemberNotes.Field = idField;
      relationListMemberNotes.RelatedObject = "ListMemberNotes";
      relationListMemberNotes.RelatedField = "ListId";

      MetadataRelation relationInterestCategory = mdObject.AddChildRelation("InterestGroupCategories");
      relationInterestCategory.Field = idField;
      relationInterestCategory.RelatedObject = "InterestGroupCategories";
      relationInterestCategory.RelatedField = "ListId";

      MetadataRelation relationInterests = mdObject.AddChildRelation("InterestGroups");
      relationInterests.Field = idField;
      relationInterests.RelatedObject = "InterestGroups";
      relationInterests.RelatedField = "ListId";

      MetadataRelation relationStaticSegments = mdObject.AddChildRelation("StaticSegments");
      relationStaticSegments.Field = idField;
      relationStaticSegments.RelatedObject = "StaticSegments";
      relationStaticSegments.RelatedField = "ListId";

      MetadataRelation relationStaticSegmentMembers = mdObject.AddChildRelation("StaticSegmentMembers");
      relationStaticSegmentMembers.Field = idField;
      relationStaticSegmentMembers.RelatedObject = "StaticSegmentMembers";
      relationStaticSegmentMembers.RelatedField = "ListId";

      MetadataRelation relationSavedSegments = mdObject.AddChildRelation("SavedSegments");
      relationSavedSegments.Field = idField;
      relationSavedSegments.RelatedObject = "SavedSegments";
      relationSavedSegments.RelatedField = "ListId";

      MetadataRelation relationListWebhooks = mdObject.AddChildRelation("ListWebhooks");
      relationListWebhooks.Field = idField;
      relationListWebhooks.RelatedObject = "ListWebhooks";
      relationListWebhooks.RelatedField = "ListId";

      MetadataRelation relationTwitterLeadGenerationCards = mdObject.AddChildRelation("TwitterLeadGenerationCards");
      relationTwitterLeadGenerationCards.Field = idField;
      relationTwitterLeadGenerationCards.RelatedObject = "TwitterLeadGenerationCards";
      relationTwitterLeadGenerationCards.RelatedField = "ListId";

      MetadataRelation relationCampaignAbuses = mdObject.AddChildRelation("CampaignAbuses");
      relationCampaignAbuses.Field = idField;
      relationCampaignAbuses.RelatedObject = "CampaignAbuses";
      relationCampaignAbuses.RelatedField = "ListId";

      MetadataRelation relationCampaignUnsubscribedMembers = mdObject.AddChildRelation("CampaignUnsubscribedMembers");
      relationCampaignUnsubscribedMembers.Field = idField;
      relationCampaignUnsubscribedMembers.RelatedObject = "CampaignUnsubscribedMembers";
      relationCampaignUnsubscribedMembers.RelatedField = "ListId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      // The campaign_defaults and contact columns pass required=true as the last argument.
      // Address2 and Phone do not, so they are optional.
      field = AddComplexColumn(mdObject, "FromName", "from_name", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "FromEmail", "from_email", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "Subject", "subject", "campaign_defaults", MailChimpNativeType.String, false, 100, true);
      // Subject, and State below, are required yet carry a default of a single space string with
      // HasDefault set, so the metadata reports a default for them.
      field.HasDefault = true;
      field.DefaultValue = " ";
      field = AddComplexColumn(mdObject, "Language", "language", "campaign_defaults", MailChimpNativeType.String, false, 100, true);

      field = AddComplexColumn(mdObject, "Company", "company", "contact", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "Address1", "address1", "contact", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "Address2", "address2", "contact", MailChimpNativeType.String, false, 100);
      field = AddComplexColumn(mdObject, "City", "city", "contact", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "State", "state", "contact", MailChimpNativeType.String, false, 100, true);
      field.HasDefault = true;
      field.DefaultValue = " ";
      field = AddComplexColumn(mdObject, "Zip", "zip", "contact", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "Country", "country", "contact", MailChimpNativeType.String, false, 100, true);
      field = AddComplexColumn(mdObject, "Phone", "phone", "contact", MailChimpNativeType.String);

      // PermissionReminder is a required top-level column, while EmailTypeOption defaults to the
      // string "false".
      field = AddRequiredColumn(mdObject, "PermissionReminder", "permission_reminder", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddColumn(mdObject, "EmailTypeOption", "email_type_option", MailChimpNativeType.Boolean);
      field.HasDefault = true;
      field.DefaultValue = "false";
      // Visibility is read-only here and filterable with Equals over pub and prv.
      field = AddReadOnlyColumn(mdObject, "Visibility", "visibility", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Pub", Value = "pub" },
        new MetadataEnumValue { Name = "Prv", Value = "prv" }
      };

      // UseArchiveBar and the two notify columns are optional and writable. The notify columns are
      // strings with the default length of 100.
      field = AddColumn(mdObject, "UseArchiveBar", "use_archive_bar", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "NotifyOnSubscribe", "notify_on_subscribe", MailChimpNativeType.String);
      field = AddColumn(mdObject, "NotifyOnUnsubscribe", "notify_on_unsubscribe", MailChimpNativeType.String);

      field = AddReadOnlyColumn(mdObject, "ListRating", "list_rating", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "SubscribeUrlShort", "subscribe_url_short", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "SubscribeUrlLong", "subscribe_url_long", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "BeamerAddress", "beamer_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "date_created", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);

      // Every stats column is read-only. Counts are Long, rates are Double, and the
      // campaign-last-sent, last-sub and last-unsub values are Date.
      field = AddComplexColumn(mdObject, "Stats_MemberCount", "member_count", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_UnsubscribeCount", "unsubscribe_count", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_CleanedCount", "cleaned_count", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_MemberCountSinceSend", "member_count_since_send", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_UnsubscribeCountSinceSend", "unsubscribe_count_since_send", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_CleanedCountSinceSend", "cleaned_count_since_send", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_CampaignCount", "campaign_count", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_CampaignLastSent", "campaign_last_sent", "stats", MailChimpNativeType.Date, true);
      // Stats_CampaignLastSent is the only stats column given a SupportedFilterOperation. It is
      // assigned directly because AddComplexColumn has no filter parameter.
      field.SupportedFilterOperation = MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends;
      field = AddComplexColumn(mdObject, "Stats_MergeVarCount", "merge_field_count", "stats", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "Stats_AvgSubRate", "avg_sub_rate", "stats", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Stats_AvgUnsubRate", "avg_unsub_rate", "stats", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Stats_TargetSubRate", "target_sub_rate", "stats", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Stats_OpenRate", "open_rate", "stats", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Stats_ClickRate", "click_rate", "stats", MailChimpNativeType.Double, true);
      field = AddComplexColumn(mdObject, "Stats_LastSubDate", "last_sub_date", "stats", MailChimpNativeType.Date, true);
      field = AddComplexColumn(mdObject, "Stats_LastUnsubDate", "last_unsub_date", "stats", MailChimpNativeType.Date, true);
    }

    /// <summary>
    /// List members carry three identifiers: Id (primary, read from 'unique_email_id'), EmailHash
    /// (API name 'id', required for updates) and ListId. ListId and EmailHash share one unique key
    /// name. Profile, location and stats columns follow, and merge fields from the account may be
    /// appended at the end.
    /// </summary>
    private void FillListMembers(MailChimpMetadataObject mdObject)
    {
      // The primary key is read from 'unique_email_id'. StaticSegmentMembers.Id uses the same API
      // name, and the child relation below joins on it.
      var emailHash = AddColumn(mdObject, "Id", "unique_email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("StaticSegmentMembers");
      relation.Field = emailHash;
      relation.RelatedObject = "StaticSegmentMembers";
      relation.RelatedField = "Id";

      MailChimpMetadataField field;
      // Email is required and cannot be updated once the member exists.
      field = AddRequiredColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field.Updateable = false;
      // ListId is required, filterable with Equals, read back from 'list_id', and fixed after
      // insert because updateable is false.
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";
      // The unique key name is built from the object name, so here it is 'UK_ListMembers'.
      // EmailHash below gets the same string, which groups ListId and EmailHash into one key.
      field.UniqueKeyName = "UK_" + mdObject.Name;

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      // EmailHash is read-only yet RequiredForUpdate, so an update needs the value the API
      // returned. Its length is 100, not the 50 used by the other id columns.
      field = AddReadOnlyColumn(mdObject, "EmailHash", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100);
      field.UniqueKeyName = "UK_" + mdObject.Name;
      field.RequiredForUpdate = true;
      field = AddColumn(mdObject, "EmailType", "email_type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new[]
        {
          new MetadataEnumValue { Name = "Html", Value = "html" },
          new MetadataEnumValue { Name = "Text", Value = "text" }
        };
      // Status has its default set two ways. The Subscribed entry has IsDefault, and DefaultValue
      // holds its Name 'Subscribed' rather than the API Value 'subscribed'. SavedSegments.Match
      // follows the same pattern with 'Any'.
      field = AddColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20);
      field.EnumValues = new[]
        {
          new MetadataEnumValue { Name = "Subscribed", Value = "subscribed", IsDefault = true },
          new MetadataEnumValue { Name = "Unsubscribed", Value = "unsubscribed" },
          new MetadataEnumValue { Name = "Cleaned", Value = "cleaned" },
          new MetadataEnumValue { Name = "Pending", Value = "pending" }
        };
      field.DefaultValue = "Subscribed";
      field.HasDefault = true;

      // The columns from here to the location block need no further tweaks, so their return values
      // are not kept. LastUpdate and OptinTimestamp are the only ones in this run given
      // Starts/Ends filtering.
      AddColumn(mdObject, "Language", "language", MailChimpNativeType.String);
      AddColumn(mdObject, "VIP", "vip", MailChimpNativeType.Boolean);
      AddReadOnlyColumn(mdObject, "LastUpdate", "last_changed", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      AddReadOnlyColumn(mdObject, "SignupIP", "ip_signup", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "SignupTimestamp", "timestamp_signup", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "OptinIP", "ip_opt", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "OptinTimestamp", "timestamp_opt", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      AddReadOnlyColumn(mdObject, "MemberRating", "member_rating", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "EmailClient", "email_client", MailChimpNativeType.String);

      // Interests is a JSON object exposed as a string of 1000 characters.
      var interests = AddColumn(mdObject, "Interests", "interests", MailChimpNativeType.JsonObject,
        MailChimpFieldSupportedFilterOperation.None, 1000);
      // Latitude and Longitude under 'location' are writable. The offset, timezone and country
      // code columns and the stats averages are read-only.
      AddComplexColumn(mdObject, "Location_Latitude", "latitude", "location", MailChimpNativeType.Double);
      AddComplexColumn(mdObject, "Location_Longitude", "longitude", "location", MailChimpNativeType.Double);
      AddComplexColumn(mdObject, "Location_GMTOffset", "gmtoff", "location", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Location_DSTOffset", "dstoff", "location", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Location_Timezone", "timezone", "location", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Location_CountryCode", "country_code", "location", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "AverageOpenRate", "avg_open_rate", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "AverageClickRate", "avg_click_rate", "stats", MailChimpNativeType.Double, true);

      // LastNoteId is read from last_note.note_id and is the key of a parent relation to
      // ListMemberNotes.Id. FillListMemberNotes registers the mirror child relation on its Id.
      field = AddComplexColumn(mdObject, "LastNoteId", "note_id", "last_note", MailChimpNativeType.Long, true);

      relation = mdObject.AddParentRelation("ListMemberNotes");
      relation.Field = field;
      relation.RelatedObject = "ListMemberNotes";
      relation.RelatedField = "Id";

      // detect merge fields
      try
      {
        // Detection runs only when the connection options turn it on. Any exception thrown while
        // querying or building merge fields is discarded, including an unknown merge field type
        // from MergeFieldTypeToNativeType, so ListMembers still loads with its fixed columns.
        // Merge columns already added before a failure in the final loop of
        // DetectListMembersMergeFields stay in place.
        if (this.connectionOptions.MergeFieldsDetectionBehavior != MergeFieldsDetectionBehavior.None)
          this.DetectListMembersMergeFields(mdObject);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Turns each list's merge fields into extra ListMembers columns under 'merge_fields'. It
    /// queries the ids of all lists, reads each list's merge fields into a separate group, and then
    /// combines the groups by field name. JoinCommon keeps only fields of the first list that recur
    /// with the same definition and Required flag in every later list. Any other mode keeps the
    /// union and drops names whose definitions conflict. In that mode it clears Required where
    /// copies disagree, where a later list lacks the field, or where the field first appears in the
    /// last list.
    /// </summary>
    private void DetectListMembersMergeFields(MailChimpMetadataObject listMembersMetadataObject)
    {
      // One empty Parameters instance is shared by every Execute call below. The merge-field
      // queries carry their list id as a constant in the WHERE clause, not as a parameter.
      var @operation = new Parameters();

      // Tags listed here never become columns. The check below is an exact, case-sensitive
      // Contains, so a tag that differs only in letter case is not skipped.
      var specialMergeFieldsTags = new[]
      { 
        "INTERESTS", // Interest Groups
        "UNSUB", // Unsubscribe Link
        "FORWARD", // Forward Link
        "REWARDS", // MailChimp rewards
        "ARCHIVE", // Archive Link
        "USER_URL", // User URL
        "DATE",
        "EMAIL", // EMAIL
        "EMAIL_TYPE", // Email Type
        "TO", // To name
      };

      // One inner list per list id, in the order the ids were read. A list without merge fields
      // still contributes an empty group, and that matters for the JoinCommon comparison below.
      var listMergeFieldsGroups = new List<List<MailChimpMetadataField>>();

      // get merge fields lists ids
      var listsMetadataObject = (MailChimpMetadataObject)this.GetObject("Lists");
      var listMergeFieldsMetadataObject = (MailChimpMetadataObject)this.GetObject("ListMergeFields");
      var listIds = new List<string>();
      // The Lists query selects only Id. Its column name is copied from each ListMergeFields field
      // named Id, and GetString(0) below reads the first selected column.
      var listsSqlSelect = new SqlSelect();
      listsSqlSelect.From = new SqlTable("Lists");
      foreach (var listsMergeIdField in listMergeFieldsMetadataObject.Fields.Where(f => f.Name == "Id"))
      {
        listsSqlSelect.AddColumn(new SqlColumn { Name = listsMergeIdField.Name });
      }
      // Builds the query through the service and runs it at once. The first column of each row is
      // taken as a list id string.
      var listsOperation = this.service.CreateOperation(listsSqlSelect, true);

      var listsResult = listsOperation.Execute(@operation, OperationBehavior.Default);
      while (listsResult.Read())
      {
        listIds.Add(listsResult.GetString(0));
      }

      // With no lists there is nothing to merge, so the method returns before any column is added.
      if (listIds.Count == 0)
        return;

      foreach (var listId in listIds)
        {
          // The group is added to listMergeFieldsGroups before its rows are read, so its index
          // matches the position of listId in listIds even when the query returns no rows.
          var listMergeFields = new List<MailChimpMetadataField>(); // add as merge field
          listMergeFieldsGroups.Add(listMergeFields);

          // Per-list query that selects the seven merge-field columns the loop reads by name
          // through GetOrdinal, filtered by ListId equal to the current list id. Lists are queried
          // one after another, one query each.
          var listMergeFieldsSqlSelect = new SqlSelect();
          listMergeFieldsSqlSelect.From = new SqlTable("ListMergeFields");
          foreach (var mergeField in listMergeFieldsMetadataObject.Fields
            .Where(f => f.Name == "ListId" || f.Name == "Tag" || f.Name == "Name" || f.Name == "Required" || f.Name == "DefaultValue" || f.Name == "Type" || f.Name == "Choices"))
          {
            listMergeFieldsSqlSelect.AddColumn(new SqlColumn { Name = mergeField.Name });
          }
          listMergeFieldsSqlSelect.Where = new SqlBinary
          {
            Left = new SqlColumn { Name = "ListId" },
            Operation = BinaryOperation.Equals,
            Right = new SqlConstant(listId)
          };

          var loopOperation = this.service.CreateOperation(listMergeFieldsSqlSelect, true);
          var loopResult = loopOperation.Execute(@operation, OperationBehavior.Default);
          while (loopResult.Read())
          {
            // Tag later becomes the column's ApiName. Special tags are skipped before any other
            // column of the row is read.
            var tag = loopResult.GetString(loopResult.GetOrdinal("Tag"));
            if (specialMergeFieldsTags.Contains(tag))
              continue;

            // Name, Tag, Required and DefaultValue are copied straight from the ListMergeFields
            // row. The result is a standalone MailChimpMetadataField that is not yet attached to
            // any object.
            var mergeField = new MailChimpMetadataField()
            {
              Name = loopResult.GetString(loopResult.GetOrdinal("Name")),
              ApiName = loopResult.GetString(loopResult.GetOrdinal("Tag")),
              Required = loopResult.GetBoolean(loopResult.GetOrdinal("Required")),
              DefaultValue = loopResult.GetString(loopResult.GetOrdinal("DefaultValue"))
            };

            // An empty default is turned into null so that HasDefault and the later DefaultValue
            // comparisons treat an empty string and null alike. For example, a text field whose
            // default is an empty string ends with DefaultValue null and HasDefault false.
            if (String.IsNullOrEmpty(mergeField.DefaultValue))
              mergeField.DefaultValue = null;

            mergeField.HasDefault = !String.IsNullOrEmpty(mergeField.DefaultValue);

            // Merge field types are mapped to native types by MergeFieldTypeToNativeType. An
            // unrecognised type throws and ends the whole detection.
            var mergeType = MergeFieldTypeToNativeType(loopResult.GetString(loopResult.GetOrdinal("Type")));

            mergeField.NativeType = (int)mergeType;
            mergeField.DbType = NativeTypeToDbType(mergeType);

            // Only string-backed types get a length: 50 for Enum, and 255 for text-like types and
            // Address. For example, 'dropdown' maps to Enum and so to DbType.String with length
            // 50, while 'number' maps to Double and gets no length.
            if (mergeField.DbType == DbType.String)
            {
                mergeField.Length = mergeType == MailChimpNativeType.Enum ? 50 : 255;
            }

            // Radio and dropdown fields become enum columns. Choices holds a JSON array, which
            // JArray.Parse reads. Each element becomes an entry whose Name and Value are both the
            // choice text, marked IsDefault when it exactly equals DefaultValue. With empty
            // Choices, EnumValues is left unset. Choices text that is not a JSON array throws,
            // which, like any failure here, aborts detection.
            if (mergeType == MailChimpNativeType.Enum)
            {
              mergeField.Enum = true;
              var choices = loopResult.GetString(loopResult.GetOrdinal("Choices"));
              if (!String.IsNullOrEmpty(choices))
              {
                var chojces = JArray.Parse(choices);
                mergeField.EnumValues = new IMetadataEnumValue[chojces.Count];
                for (int i = 0; i < chojces.Count; ++i)
                {
                    mergeField.EnumValues[i] = new MetadataEnumValue()
                    {
                        Name = (string)chojces[i],
                        Value = (string)chojces[i],
                        IsDefault = String.Equals((string)chojces[i], mergeField.DefaultValue)
                    };
                }
              }
            }

            // In JoinAll mode each field records the list it came from. The joining step merges
            // these records, so the final column carries every list that contributed to it.
            if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll)
              mergeField.CustomFieldLists.Add(loopResult.GetString(loopResult.GetOrdinal("ListId")));

            listMergeFields.Add(mergeField);
          }
        }

      // joinedFieldNames collects names to leave out of the result, either because their
      // definitions conflict or, under JoinCommon, because they are not shared. joinedMergeFields
      // collects the surviving definitions, one per name, with names compared ignoring case.
      var joinedFieldNames = new List<string>();
      var joinedMergeFields = new List<MailChimpMetadataField>();
      // Trace for JoinCommon, with list A holding FNAME and LNAME and list B holding FNAME with
      // the same definition. At i=0, FNAME is found in B and kept, while LNAME has no match in B
      // and is excluded. The loop then stops after the first group, so only FNAME survives. Fields
      // that appear only in later lists are never seen in this mode.
      for (int i = 0; i < listMergeFieldsGroups.Count; i++)
      {
        foreach (var field1 in listMergeFieldsGroups[i])
        {
          // A name that is already excluded is skipped in every later group too, so a single
          // conflict removes the field everywhere.
          if (joinedFieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
            continue;

          // field1 is compared only with groups after i. Earlier groups were compared when they
          // were the outer group.
          int j = i + 1;
          for (; j < listMergeFieldsGroups.Count; ++j)
          {
            // Matching is by Name, ignoring case. The definition check below compares ApiName
            // ignoring case, NativeType, DefaultValue exactly, and EnumValues either by reference
            // or element by element with SequenceEqual.
            var field2 = listMergeFieldsGroups[j].FirstOrDefault(f => String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase));
            if (field2 != null)
            {
              // merge metadata need to be equals to join fields to one based on name
              if (String.Equals(field1.ApiName, field2.ApiName, StringComparison.OrdinalIgnoreCase)
                && Object.Equals(field1.NativeType, field2.NativeType)
                && String.Equals(field1.DefaultValue, field2.DefaultValue)
                && (field1.EnumValues == field2.EnumValues
                  || (field1.EnumValues != null && field2.EnumValues != null && field1.EnumValues.SequenceEqual(field2.EnumValues))))
              {
                // Same definition but a different Required flag. JoinCommon treats this as a
                // conflict and excludes the name; any other mode keeps the field and clears
                // Required on both copies.
                if (field1.Required != field2.Required)
                {
                  if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
                  {
                    joinedFieldNames.Add(field1.Name);
                    break;
                  }
                  else
                  {
                    field1.Required = field2.Required = false;
                  }
                }
              }
              else
              {
                // Different definitions under one name exclude the field in every mode. For
                // example, FNAME as text in list A and as number in list B yields no FNAME column
                // at all.
                joinedFieldNames.Add(field1.Name);
                break;
              }
            }
            else
            {
              // The field is missing from a later list. JoinCommon excludes the name; any other
              // mode keeps it but makes it optional, because some list lacks it.
              if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
              {
                joinedFieldNames.Add(field1.Name);
                break;
              }
              else
              {
                field1.Required = false;
              }
            }
          }

          // Surviving fields are added once per name. In JoinAll, a field first met in the last
          // group is made optional, and with a single list that is every field. A later copy of an
          // already joined name adds its source lists and, if its Required flag differs, clears
          // Required on both.
          if (!joinedFieldNames.Contains(field1.Name, StringComparer.OrdinalIgnoreCase))
          {
            var joinedMergeField = joinedMergeFields.FirstOrDefault(f => String.Equals(f.Name, field1.Name, StringComparison.OrdinalIgnoreCase));
            if (joinedMergeField == null)
            {
              // spearated mailmerge fileds is not joined with other 
              if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll && i == listMergeFieldsGroups.Count - 1)
              {
                field1.Required = false;
              }

              joinedMergeFields.Add(field1);
            }
            else
            {
              // Trace for JoinAll, with A holding FNAME as required and B holding FNAME as
              // optional plus PHONE. At i=0 the Required flags differ, so both copies become
              // optional and A's FNAME is joined with lists [A]. At i=1, B's FNAME adds B, giving
              // [A, B]. PHONE is first met in the last group, so it becomes optional and is joined
              // with [B].
              if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll)
              {
                joinedMergeField.CustomFieldLists.AddRange(field1.CustomFieldLists);
                if (joinedMergeField.Required != field1.Required)
                {
                  joinedMergeField.Required = field1.Required = false;
                }
              }
            }
          }
        }

        // in JoinCommon case remove mailmerge fields, that are not belongs to all lists
        if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
          break;
      }

      // Columns are only created at this point. A joined field is skipped if its name was excluded
      // later, or if ListMembers already has a column of that name; for example, a merge field
      // named Language would clash with the fixed Language column. It is also skipped if another
      // joined field shares its tag ignoring case, and then both fields are skipped.
      foreach (var mergeField in joinedMergeFields)
      {
        if (joinedFieldNames.Contains(mergeField.Name, StringComparer.OrdinalIgnoreCase) || listMembersMetadataObject.FieldExists(mergeField.Name)
          || joinedMergeFields.Exists(f => String.Equals(f.ApiName, mergeField.ApiName, StringComparison.OrdinalIgnoreCase) && !Object.ReferenceEquals(f, mergeField)))
          continue;

        // Each merge field becomes a custom, non-filterable column under 'merge_fields', named by
        // the merge field's Name and mapped by its tag. The Length copied from the merge field
        // only takes effect for string types.
        var field = AddComplexColumn(listMembersMetadataObject, mergeField.Name, mergeField.ApiName, "merge_fields", (MailChimpNativeType)mergeField.NativeType, false, mergeField.Length);
        field.Custom = true;
        field.Filterable = false;
        // Required, the default and the enum values come from the joined definition and overwrite
        // what AddComplexColumn set. Required was already cleared during joining wherever the
        // lists disagreed.
        field.Required = mergeField.Required;

        field.HasDefault = mergeField.HasDefault;
        field.DefaultValue = mergeField.DefaultValue;
        field.EnumValues = mergeField.EnumValues;

        // The source list ids, which are filled only in JoinAll mode, are copied onto the new
        // column.
        field.CustomFieldLists.AddRange(mergeField.CustomFieldLists);
      }
    }

    /// <summary>
    /// Lowercases the merge field type with ToLowerInvariant and maps it to a native type. text,
    /// phone, url, imageurl, zip and birthday become String; address gets its own Address type,
    /// which still maps to DbType.String. radio and dropdown become Enum, number becomes Double and
    /// date becomes Date. Any other value throws ArgumentException naming the type, and a null
    /// string fails at ToLowerInvariant.
    /// </summary>
    private MailChimpNativeType MergeFieldTypeToNativeType(string mergeFieldType)
    {
      switch (mergeFieldType.ToLowerInvariant())
      {
        case "text":
        case "phone":
        case "url":
        case "imageurl":
        case "zip":
        case "birthday":
          return MailChimpNativeType.String;
        case "address":
          return MailChimpNativeType.Address;
        case "radio":
        case "dropdown":
          return MailChimpNativeType.Enum;
        case "number":
          return MailChimpNativeType.Double;
        case "date":
          return MailChimpNativeType.Date;
      }

      throw new ArgumentException(string.Format("Invalid merge field type '{0}'.", mergeFieldType));
    }

    /// <summary>
    /// Merge field definitions for each list, which DetectListMembersMergeFields reads back through
    /// a query on this object. Id (from 'merge_id') and ListId together form the primary key.
    /// </summary>
    private void FillListMergeFields(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "merge_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);
      // ListId goes through the primaryKey path, which clears Createable, so Createable must be
      // turned back on afterwards for inserts to supply the list. Required and Primary are set
      // explicitly, and the value is read back from 'list_id'.
      var listIdField = AddColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);
      listIdField.Primary = true;
      listIdField.Required = true;
      listIdField.Createable = true;
      listIdField.ReturningApiName = "list_id";

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = listIdField;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      // Tag is optional, with a length of 10. Merge-field detection uses this value as the
      // ListMembers column's ApiName.
      var field = AddColumn(mdObject, "Tag", "tag", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 10, false);

      // Type is required and fixed after insert, with Text as the default entry. Its values are
      // exactly the strings MergeFieldTypeToNativeType accepts in lowercase.
      field = AddRequiredColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20, true);
      field.Updateable = false;
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Text", Value = "text", IsDefault = true },
        new MetadataEnumValue { Name = "Number", Value = "number" },
        new MetadataEnumValue { Name = "Radio", Value = "radio" },
        new MetadataEnumValue { Name = "Dropdown", Value = "dropdown" },
        new MetadataEnumValue { Name = "Date", Value = "date" },
        new MetadataEnumValue { Name = "Address", Value = "address" },
        new MetadataEnumValue { Name = "Phone", Value = "phone" },
        new MetadataEnumValue { Name = "Url", Value = "url" },
        new MetadataEnumValue { Name = "Imageurl", Value = "imageurl" },
        new MetadataEnumValue { Name = "Zip", Value = "zip" },
        new MetadataEnumValue { Name = "Birthday", Value = "birthday" }
      };
      field.Nullable = false;

      // Required defaults to "false" and Public to "true". Both are Boolean, and only Required is
      // filterable.
      field = AddColumn(mdObject, "Required", "required", MailChimpNativeType.Boolean, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      field.DefaultValue = "false";
      field.HasDefault = true;
      field = AddColumn(mdObject, "Public", "public", MailChimpNativeType.Boolean, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field.DefaultValue = "true";
      field.HasDefault = true;
      
      // DefaultValue is a plain string column. Detection treats an empty value here as no default.
      AddColumn(mdObject, "DefaultValue", "default_value", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, false);
      AddColumn(mdObject, "DisplayOrder", "display_order", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);

      // options
      AddComplexColumn(mdObject, "DefaultCountry", "default_country", "options", MailChimpNativeType.Long, false);
      AddComplexColumn(mdObject, "PhoneFormat", "phone_format", "options", MailChimpNativeType.String);
      AddComplexColumn(mdObject, "DateFormat", "date_format", "options", MailChimpNativeType.String);
      // Option columns map under 'options'. Choices is a JSON array of up to 500 characters, the
      // text DetectListMembersMergeFields parses into enum values.
      AddComplexColumn(mdObject, "Choices", "choices", "options", MailChimpNativeType.JsonArray, false, 500);
      AddComplexColumn(mdObject, "Size", "size", "options", MailChimpNativeType.Long);

      AddColumn(mdObject, "HelpText", "help_text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 2000, false);
    }

    /// <summary>
    /// Notes are keyed by a Long Id and linked both ways with ListMembers. The child relation here
    /// targets ListMembers.LastNoteId, the column that FillListMembers relates back to this Id.
    /// </summary>
    private void FillListMemberNotes(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("ListMembers");
      relation.Field = idField;
      relation.RelatedObject = "ListMembers";
      relation.RelatedField = "LastNoteId";

      MailChimpMetadataField field;
      // EmailHash and ListId both use the API name 'id' and differ by ReturningApiName, 'email_id'
      // and 'list_id'. Only ListId gets a relation, to Lists.
      field = AddRequiredColumn(mdObject, "EmailHash", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "email_id";
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      // The note text is required, updatable and up to 2000 characters long. The audit columns are
      // read-only and not filterable.
      field = AddRequiredColumn(mdObject, "Note", "note", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 2000, true);
      field = AddReadOnlyColumn(mdObject, "CreatedBy", "created_by", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.None);
      field = AddReadOnlyColumn(mdObject, "LastUpdate", "updated_at", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.None);
    }

    /// <summary>
    /// Categories have a string Id that InterestGroups.InterestGroupCategoryId refers to, and a
    /// ListId tied to Lists. Title and Type are required both on insert and on update.
    /// </summary>
    private void FillInterestGroupCategories(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("InterestGroups");
      relation.Field = idField;
      relation.RelatedObject = "InterestGroups";
      relation.RelatedField = "InterestGroupCategoryId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddRequiredColumn(mdObject, "Title", "title", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field.RequiredForUpdate = true; 
      field = AddRequiredColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20, true);
      field.RequiredForUpdate = true; 
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "CheckBoxes", Value = "checkboxes" },
        new MetadataEnumValue { Name = "DropDown", Value = "dropdown" },
        new MetadataEnumValue { Name = "Radio", Value = "radio" },
        new MetadataEnumValue { Name = "Hidden", Value = "hidden" }
      };
      field = AddColumn(mdObject, "DisplayOrder", "display_order", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);
    }

    /// <summary>
    /// Interest groups relate to two parents: Lists through ListId and InterestGroupCategories
    /// through InterestGroupCategoryId. Both columns use the API name 'id', differ by
    /// ReturningApiName, and cannot be updated.
    /// </summary>
    private void FillInterestGroups(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddRequiredColumn(mdObject, "InterestGroupCategoryId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "category_id";

      relation = mdObject.AddParentRelation("InterestGroupCategories");
      relation.Field = field;
      relation.RelatedObject = "InterestGroupCategories";
      relation.RelatedField = "Id";
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      // Name must be given again on every update, unlike DisplayOrder, which is optional.
      field.RequiredForUpdate = true;
      field = AddColumn(mdObject, "DisplayOrder", "display_order", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddReadOnlyColumn(mdObject, "SubscriberCount", "subscriber_count", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Static segments have a Long Id that StaticSegmentMembers.SegmentId points at, a list key,
    /// and a required Name. Their count and timestamps are read-only, and the timestamps are
    /// filterable with Starts/Ends.
    /// </summary>
    private void FillStaticSegments(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("StaticSegmentMembers");
      relation.Field = idField;
      relation.RelatedObject = "StaticSegmentMembers";
      relation.RelatedField = "SegmentId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      AddReadOnlyColumn(mdObject, "MemberCount", "member_count", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      AddReadOnlyColumn(mdObject, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
    }

    /// <summary>
    /// Members of a static segment are keyed by Id (from 'unique_email_id', not filterable)
    /// together with SegmentId. Id relates to ListMembers.Id, SegmentId to StaticSegments.Id and
    /// ListId to Lists.Id.
    /// </summary>
    private void FillStaticSegmentMembers(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "unique_email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, true);

      MetadataRelation relation = mdObject.AddParentRelation("ListMembers");
      relation.Field = idField;
      relation.RelatedObject = "ListMembers";
      relation.RelatedField = "Id";

      MailChimpMetadataField field;
      // SegmentId comes from AddRequiredColumn rather than the primaryKey path, so Primary and
      // Createable are set by hand. It must be supplied on insert and is read back from
      // 'segment_id'.
      field = AddRequiredColumn(mdObject, "SegmentId", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, false);
      field.Primary = true;
      field.Createable = true;
      field.ReturningApiName = "segment_id";

      relation = mdObject.AddParentRelation("StaticSegments");
      relation.Field = field;
      relation.RelatedObject = "StaticSegments";
      relation.RelatedField = "Id";
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      // EmailAddress is required on insert. EmailHash, read from 'id', is read-only.
      field = AddRequiredColumn(mdObject, "EmailAddress", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "EmailHash", "id", MailChimpNativeType.String);
    }

    /// <summary>
    /// Saved segments differ from static ones by a match mode and a JSON conditions array, both
    /// stored under 'options'. Id is a Long key without filter support, and
    /// SavedSegmentMembers.SegmentId refers to it.
    /// </summary>
    private void FillSavedSegments(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, -1, true);

      MetadataRelation relation = mdObject.AddChildRelation("SavedSegmentMembers");
      relation.Field = idField;
      relation.RelatedObject = "SavedSegmentMembers";
      relation.RelatedField = "SegmentId";

      MailChimpMetadataField field;
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      // Match is optional, with Any as the default. The default is given both as the IsDefault
      // entry and as DefaultValue, by Name.
      field = AddComplexColumn(mdObject, "Match", "match", "options", MailChimpNativeType.Enum, false, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Any", Value = "any", IsDefault = true },
        new MetadataEnumValue { Name = "All", Value = "all" }
      };
      field.DefaultValue = "Any";
      field.HasDefault = true;
      // googling for exact row limits wasn't successful
      AddComplexColumn(mdObject, "Conditions", "conditions", "options", MailChimpNativeType.JsonArray, false, 8000, true);
      // The member count and timestamps are read-only, and the timestamps accept Starts/Ends
      // filters.
      AddReadOnlyColumn(mdObject, "MemberCount", "member_count", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "CreatedDate", "created_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      AddReadOnlyColumn(mdObject, "LastUpdate", "updated_at", MailChimpNativeType.DateTime,
        MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
    }

    /// <summary>
    /// Webhooks hold a string Id, a list key related to Lists, and a required URL of up to 1000
    /// characters. Boolean switches under 'events' and 'sources' follow, all optional and writable
    /// at column level.
    /// </summary>
    private void FillListWebhooks(MailChimpMetadataObject mdObject)
    {
      var field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      field = AddRequiredColumn(mdObject, "Url", "url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000, true);
      // Column names differ from API names here. For example, EmailAddressUpdated maps to
      // 'upemail' and ProfileUpdated to 'profile' inside 'events'.
      field = AddComplexColumn(mdObject, "Subscribed", "subscribe", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "Unsubscribed", "unsubscribe", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "ProfileUpdated", "profile", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "Cleaned", "cleaned", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "EmailAddressUpdated", "upemail", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "CampaignSent", "campaign", "events", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "User", "user", "sources", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "Admin", "admin", "sources", MailChimpNativeType.Boolean);
      field = AddComplexColumn(mdObject, "API", "api", "sources", MailChimpNativeType.Boolean);
    }

    /// <summary>
    /// Read-only members of a saved segment. Id (from 'unique_email_id') is a primary key through
    /// AddColumn, and SegmentId is marked Primary by hand, giving a two-column key. Unlike
    /// StaticSegmentMembers, these columns have no ReturningApiName values.
    /// </summary>
    private void FillSavedSegmentMembers(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "unique_email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, true);

      MetadataRelation relation = mdObject.AddParentRelation("ListMembers");
      relation.Field = idField;
      relation.RelatedObject = "ListMembers";
      relation.RelatedField = "Id";

      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "SegmentId", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals);
      field.Primary = true;
      
      relation = mdObject.AddParentRelation("SavedSegments");
      relation.Field = field;
      relation.RelatedObject = "SavedSegments";
      relation.RelatedField = "Id";
      // ListId uses the API name 'id', like SegmentId and EmailHash. The relation to Lists is what
      // ties it to a list in the metadata.
      field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "EmailHash", "id", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Email", "email_address", MailChimpNativeType.String);
    }

    /// <summary>
    /// Clicked links for each campaign. LinkId is the primary key (from 'id', not filterable) and
    /// the parent of ClickedMembers.LinkId, while CampaignId is filterable with Equals and relates
    /// to Campaigns.Id. The metric columns use plain AddColumn, so their column-level create and
    /// update flags are left untouched, while AddView disabled writes for the object.
    /// </summary>
    private void FillClickedView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "LinkId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("ClickedMembers");
      relation.Field = idField;
      relation.RelatedObject = "ClickedMembers";
      relation.RelatedField = "LinkId";

      MailChimpMetadataField field;

      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);

      relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";

      // Url is limited to 255 characters. The click counts are Long and the percentages are
      // Double.
      field = AddColumn(mdObject, "Url", "url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 255, false);
      field = AddColumn(mdObject, "TotalClicks", "total_clicks", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddColumn(mdObject, "ClickPercentage", "click_percentage", MailChimpNativeType.Double, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddColumn(mdObject, "UniqueClicks", "unique_clicks", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddColumn(mdObject, "UniqueClickPercentage", "unique_click_percentage", MailChimpNativeType.Double, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddColumn(mdObject, "LastClick", "last_click", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.None, 100, false);
    }

    /// <summary>
    /// Members who clicked a link. LinkId and Email both pass primaryKey=true, so together they key
    /// a row. LinkId relates to Clicked, CampaignId (filterable with Equals) to Campaigns, and
    /// ListId, read from 'list_id', to Lists.
    /// </summary>
    private void FillClickedMembersView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "LinkId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, true);

      MetadataRelation relation = mdObject.AddParentRelation("Clicked");
      relation.Field = idField;
      relation.RelatedObject = "Clicked";
      relation.RelatedField = "LinkId";

      MailChimpMetadataField field;

      field = AddColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);

      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";

      field = AddColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, false);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      // TotalClicks reads 'clicks', a different API name from the 'total_clicks' used by the
      // Clicked view.
      field = AddColumn(mdObject, "TotalClicks", "clicks", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100, false);

    }

    /// <summary>
    /// Per-recipient email activity for a campaign. No column passes primaryKey, so this view has
    /// no primary key. CampaignId is filterable with Equals, and so is EmailHash, read from
    /// 'email_id'.
    /// </summary>
    private void FillCampaignEmailActivitiesView(MailChimpMetadataObject mdObject)
    {
      var field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";

      field = AddColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, false);
      field = AddReadOnlyColumn(mdObject, "EmailHash", "email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      // The list key column is named Listd and read from 'list_id'. It is the Field of the
      // relation to Lists that follows.
      field = AddReadOnlyColumn(mdObject, "Listd", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      // Action and BounceType are read-only enums without filters, and BounceType reads the API
      // property 'type'. ClickedUrl allows 1000 characters and IP allows 20.
      field = AddReadOnlyColumn(mdObject, "Action", "action", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Open", Value = "open" },
        new MetadataEnumValue { Name = "Click", Value = "click" },
        new MetadataEnumValue { Name = "Bounce", Value = "bounce" }
      };

      field = AddReadOnlyColumn(mdObject, "Timestamp", "timestamp", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "BounceType", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Hard", Value = "hard" },
        new MetadataEnumValue { Name = "Soft", Value = "soft" }
      };

      field = AddReadOnlyColumn(mdObject, "ClickedUrl", "url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "IP", "ip", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 20);
    }

    /// <summary>
    /// Conversations have a string Id that ConversationMessages.ConversationId refers to. They read
    /// campaign and list ids straight from 'campaign_id' and 'list_id', each filterable with Equals
    /// and related to its parent. The LastMessage_ columns flatten the nested 'last_message'
    /// object, and its message text allows 8000 characters.
    /// </summary>
    private void FillConversationsView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("ConversationMessages");
      relation.Field = idField;
      relation.RelatedObject = "ConversationMessages";
      relation.RelatedField = "ConversationId";

      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "CampaignId", "campaign_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "MessageCount", "message_count", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "UnreadMessages", "unread_messages", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "FromLabel", "from_label", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "FromEmail", "from_email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Subject", "subject", MailChimpNativeType.String);
      AddComplexColumn(mdObject, "LastMessage_FromLabel", "from_label", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_FromEmail", "from_email", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_Subject", "subject", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_Message", "message", "last_message", MailChimpNativeType.String, true, 8000);
      AddComplexColumn(mdObject, "LastMessage_Read", "read", "last_message", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "LastMessage_Timestamp", "timestamp", "last_message", MailChimpNativeType.DateTime, true);
    }

    /// <summary>
    /// Messages in a conversation. ConversationId (API name 'id') is read-only, made non-nullable
    /// and related to Conversations.Id, and ListId comes from 'list_id'. The message body allows
    /// 8000 characters.
    /// </summary>
    private void FillConversationMessagesView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "ConversationId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Conversations");
      relation.Field = field;
      relation.RelatedObject = "Conversations";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "FromLabel", "from_label", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "FromEmail", "from_email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Subject", "subject", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Message", "message", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 8000);
      field = AddReadOnlyColumn(mdObject, "Read", "read", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "Timestamp", "timestamp", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// Automation workflows. The settings, tracking and summary columns all pass readOnly=true and
    /// required=false. ListId under 'recipients' relates to Lists, and the trigger settings and
    /// segment options are exposed as unbounded JSON strings.
    /// </summary>
    private void FillAutomationsView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddChildRelation("AutomationEmails");
      relation.Field = idField;
      relation.RelatedObject = "AutomationEmails";
      relation.RelatedField = "AutomationId";

      MailChimpMetadataField field;
      field = AddComplexColumn(mdObject, "Title", "title", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "FromName", "from_name", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "ToName", "to_name", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "UseConversation", "use_conversation", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, true, 100, false);

      field = AddReadOnlyColumn(mdObject, "CreatedDate", "create_time", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "StartTime", "start_time", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Save", Value = "save" },
        new MetadataEnumValue { Name = "Paused", Value = "paused" },
        new MetadataEnumValue { Name = "Sending", Value = "sending" },
      }; 
      // The ListId column is kept in listAddField for the relation below, and field holds the same
      // instance.
      var listAddField = field = AddComplexColumn(mdObject, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = listAddField;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      AddComplexColumn(mdObject, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, true, 100, false);
      AddComplexColumn(mdObject, "Summary_Opens", "opens", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_UniqueOpens", "unique_opens", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_OpenRate", "open_rate", "report_summary", MailChimpNativeType.Double, true, 100, false);
      AddComplexColumn(mdObject, "Summary_Clicks", "clicks", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_ClickRate", "click_rate", "report_summary", MailChimpNativeType.Double, true, 100, false);
      field = AddReadOnlyColumn(mdObject, "TriggerSettings", "trigger_settings", MailChimpNativeType.JsonObject, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field = AddComplexColumn(mdObject, "SegmentOpts", "segment_opts", "recipients", MailChimpNativeType.JsonObject, true, int.MaxValue, false);
    }

    /// <summary>
    /// Emails inside an automation. AutomationId (API name 'id') relates to Automations.Id, ListId
    /// under 'recipients' to Lists, and TemplateId under 'settings' to Templates.Id, matching the
    /// Long key of Templates.
    /// </summary>
    private void FillAutomationEmailsView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "AutomationId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Automations");
      relation.Field = field;
      relation.RelatedObject = "Automations";
      relation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "Subject", "subject_line", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "Title", "title", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "FromName", "from_name", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "ReplyTo", "reply_to", "settings", MailChimpNativeType.String, true, 100, false);
      field = AddComplexColumn(mdObject, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, true, 100, false);
      // AutoTweet and FbComments pass readOnly=false, so at column level they stay createable and
      // updateable, unlike the neighbouring settings columns. Writes are still disabled for the
      // view as a whole.
      field = AddComplexColumn(mdObject, "AutoTweet", "auto_tweet", "settings", MailChimpNativeType.Boolean, false, 100, false);
      field = AddComplexColumn(mdObject, "FbComments", "fb_comments", "settings", MailChimpNativeType.Boolean, false, 100, false);
      field = AddComplexColumn(mdObject, "DragAndDrop", "drag_and_drop", "settings", MailChimpNativeType.Boolean, true, 100, false);
      field = AddComplexColumn(mdObject, "ListId", "list_id", "recipients", MailChimpNativeType.String, true, 50, false);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "TemplateId", "template_id", "settings", MailChimpNativeType.Long, false, 100, false);

      relation = mdObject.AddParentRelation("Templates");
      relation.Field = field;
      relation.RelatedObject = "Templates";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Position", "position", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "create_time", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "StartTime", "start_time", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "SendTime", "send_time", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "ArchiveUrl", "archive_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Save", Value = "save" },
        new MetadataEnumValue { Name = "Paused", Value = "paused" },
        new MetadataEnumValue { Name = "Sending", Value = "sending" },
      };
      field = AddReadOnlyColumn(mdObject, "ContentType", "content_type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 20);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Template", Value = "template" },
        new MetadataEnumValue { Name = "DragAndDrop", Value = "drag_and_drop" },
        new MetadataEnumValue { Name = "Html", Value = "html" },
        new MetadataEnumValue { Name = "Url", Value = "url" }
      };
      // The delay columns flatten the 'delay' object into a Long amount plus three read-only enums
      // for the unit, the direction and the triggering action.
      field = AddComplexColumn(mdObject, "DelayAmount", "amount", "delay", MailChimpNativeType.Long, true);
      field = AddComplexColumn(mdObject, "DelayType", "type", "delay", MailChimpNativeType.Enum, true, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Now", Value = "now" },
        new MetadataEnumValue { Name = "Day", Value = "day" },
        new MetadataEnumValue { Name = "Hour", Value = "hour" },
        new MetadataEnumValue { Name = "Week", Value = "week" },
      };
      field = AddComplexColumn(mdObject, "DelayDirection", "direction", "delay", MailChimpNativeType.Enum, true, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Before", Value = "before" },
        new MetadataEnumValue { Name = "After", Value = "after" },
      };
      field = AddComplexColumn(mdObject, "DelayAction", "action", "delay", MailChimpNativeType.Enum, true, 20);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Signup", Value = "signup" },
        new MetadataEnumValue { Name = "SentEmail", Value = "sent_email" },
        new MetadataEnumValue { Name = "ClickedEmail", Value = "clicked_email" },
        new MetadataEnumValue { Name = "NotClickedEmail", Value = "not_clicked_email" },
        new MetadataEnumValue { Name = "OpenedEmail", Value = "opened_email" },
        new MetadataEnumValue { Name = "NotOpenedEmail", Value = "not_opened_email" },
        new MetadataEnumValue { Name = "API", Value = "api" },
      };
      AddComplexColumn(mdObject, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, true, 100, false);
      AddComplexColumn(mdObject, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, true, 100, false);

      // The SocialCard_ columns pass readOnly=false, unlike the tracking and summary columns
      // around them.
      AddComplexColumn(mdObject, "SocialCard_ImageUrl", "image_url", "social_card", MailChimpNativeType.String, false, 100, false);
      AddComplexColumn(mdObject, "SocialCard_Description", "description", "social_card", MailChimpNativeType.String, false, 100, false);
      AddComplexColumn(mdObject, "SocialCard_Title", "title", "social_card", MailChimpNativeType.String, false, 100, false);

      AddComplexColumn(mdObject, "Summary_Opens", "opens", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_UniqueOpens", "unique_opens", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_OpenRate", "open_rate", "report_summary", MailChimpNativeType.Double, true, 100, false);
      AddComplexColumn(mdObject, "Summary_Clicks", "clicks", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary", MailChimpNativeType.Long, true, 100, false);
      AddComplexColumn(mdObject, "Summary_ClickRate", "click_rate", "report_summary", MailChimpNativeType.Double, true, 100, false);

      field = AddReadOnlyColumn(mdObject, "TriggerSettings", "trigger_settings", MailChimpNativeType.JsonObject, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field = AddComplexColumn(mdObject, "SegmentOpts", "segment_opts", "recipients", MailChimpNativeType.JsonObject, true, int.MaxValue, false);
    }

    /// <summary>
    /// Email clients used by a list's members. The view has no primary key. ListId (API name 'id')
    /// is non-nullable, filterable with Equals and related to Lists. TotalMembers reads 'members'
    /// as a String rather than a number.
    /// </summary>
    private void FillListClientsView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      AddReadOnlyColumn(mdObject, "Name", "client", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "TotalMembers", "members", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
    }

    /// <summary>
    /// Daily activity for a list. It uses the same ListId setup as ListClients, then one read-only
    /// Long column per counter, with the day as a Date. Subscribes and Unsubscribes read the API
    /// names 'subs' and 'unsubs'.
    /// </summary>
    private void FillListActivitiesView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;
      field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      AddReadOnlyColumn(mdObject, "Day", "day", MailChimpNativeType.Date);
      AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "UniqueOpens", "unique_opens", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "RecipientClicks", "recipient_clicks", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "HardBounce", "hard_bounce", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "SoftBounce", "soft_bounce", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "Subscribes", "subs", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "Unsubscribes", "unsubs", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "OtherAdds", "other_adds", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "OtherRemoves", "other_removes", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Opens by location for a campaign. There is a non-nullable CampaignId, filterable with Equals
    /// and related to Campaigns, followed by country code, region and open count, all read-only.
    /// The view has no primary key.
    /// </summary>
    private void FillLocationsView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;
      
      field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";

      field = AddReadOnlyColumn(mdObject, "CountryCode", "country_code", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Region", "region", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
      field = AddReadOnlyColumn(mdObject, "Opens", "opens", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, 100);
    }

    /// <summary>
    /// Recipients of a campaign. CampaignId and Email both pass primaryKey=true and together key a
    /// row. EmailHash comes from 'email_id'. The list key column is named Listd, the same name the
    /// child relation in FillLists uses as its RelatedField.
    /// </summary>
    private void FillSentToView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;

      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";
      field = AddColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "EmailHash", "email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field = AddReadOnlyColumn(mdObject, "Listd", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      // Status is non-nullable and filterable with Equals over sent, hard and soft.
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.Nullable = false;
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Sent", Value = "sent" },
        new MetadataEnumValue { Name = "Hard", Value = "hard" },
        new MetadataEnumValue { Name = "Soft", Value = "soft" }
      };

      field = AddReadOnlyColumn(mdObject, "OpenCcount", "open_count", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "LastOpen", "last_open", MailChimpNativeType.DateTime);
      // SplitGroup reads 'absplit_group' as a read-only enum, and TimezoneGroup reads 'gmt_offset'
      // as a Long.
      field = AddReadOnlyColumn(mdObject, "SplitGroup", "absplit_group", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "A", Value = "a" },
        new MetadataEnumValue { Name = "B", Value = "b" },
        new MetadataEnumValue { Name = "Winner", Value = "winner" }
      };
      field = AddReadOnlyColumn(mdObject, "TimezoneGroup", "gmt_offset", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Goal events of a list member. Id, read from 'goal_id', is the Long primary key without
    /// filter support. EmailHash and ListId both use the API name 'id' with no ReturningApiName.
    /// The relation to Lists uses the ListId column because field was last assigned to it.
    /// </summary>
    private void FillListMemberGoalsView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;
      
      field = AddColumn(mdObject, "Id", "goal_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, -1, true);

      field = AddReadOnlyColumn(mdObject, "EmailHash", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Event", "event", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "LastVisitedAt", "last_visited_at", MailChimpNativeType.DateTime);
      // Data is a free-form string of up to 2000 characters.
      field = AddReadOnlyColumn(mdObject, "Data", "data", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 2000);
    }

    /// <summary>
    /// Lead generation cards of a list. There is a string Id key and a ListId, read back from
    /// 'list_id' and related to Lists, followed by read-only card details. The URL columns allow
    /// 1000 characters and CallActionText allows 20.
    /// </summary>
    private void FillTwitterLeadGenerationCardsView(MailChimpMetadataObject mdObject)
    {
      var idField = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MailChimpMetadataField field;
      field = AddColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, false);
      field.ReturningApiName = "list_id";

      MetadataRelation relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";

      field = AddReadOnlyColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Title", "title", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "CallActionText", "cta_text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 20);
      field = AddReadOnlyColumn(mdObject, "PrivacyPolicyURL", "privacy_policy_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "CustomKeyName", "custom_key_name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "ImageURL", "image_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "TwitterLeadGenerationCardID", "twitter_card_id", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "TwitterAccountID", "twitter_account_id", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "PreviewUrl", "preview_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
    }

    /// <summary>
    /// Abuse reports for a campaign. The view has a Long Id key, a non-nullable CampaignId (API
    /// name 'id') related to Campaigns, and a ListId from 'list_id' related to Lists. The reporting
    /// address, its hash and a Date follow.
    /// </summary>
    private void FillCampaignAbusesView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;

      field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);
      field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Email", "email_address", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "EmailHash", "email_id", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Date", "date", MailChimpNativeType.Date);
    }

    /// <summary>
    /// Advice entries for a campaign have no primary key. There is a non-nullable CampaignId
    /// related to Campaigns, a non-nullable Type enum filterable with Equals, and a message of up
    /// to 2000 characters.
    /// </summary>
    private void FillCampaignAdvicesView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;
      
      field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50);
      field.Nullable = false;

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.Nullable = false;
      field.EnumValues = new[]
      {
        new MetadataEnumValue { Name = "Negative", Value = "negative" },
        new MetadataEnumValue { Name = "Positive", Value = "positive" },
        new MetadataEnumValue { Name = "Neutral", Value = "neutral" }
      };

      field = AddReadOnlyColumn(mdObject, "Message", "message", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 2000);
    }

    /// <summary>
    /// Same key layout as SentTo: CampaignId and Email together form the primary key, and EmailHash
    /// comes from 'email_id'. The list key column Listd relates to Lists.Id, and the reason text
    /// allows 2000 characters.
    /// </summary>
    private void FillCampaignUnsubscribedMembersView(MailChimpMetadataObject mdObject)
    {
      MailChimpMetadataField field;

      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 50, true);

      MetadataRelation relation = mdObject.AddParentRelation("Campaigns");
      relation.Field = field;
      relation.RelatedObject = "Campaigns";
      relation.RelatedField = "Id";
      field = AddColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100, true);
      field = AddReadOnlyColumn(mdObject, "EmailHash", "email_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field = AddReadOnlyColumn(mdObject, "Listd", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50);

      relation = mdObject.AddParentRelation("Lists");
      relation.Field = field;
      relation.RelatedObject = "Lists";
      relation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Reason", "reason", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 2000);
      field = AddReadOnlyColumn(mdObject, "Timestamp", "timestamp", MailChimpNativeType.DateTime);

    }

    /// <summary>
    /// Adds a column that maps to apiName inside the nested JSON object parentFieldName; for
    /// example, Stats_OpenRate maps to 'open_rate' inside 'stats'. AddColumn is called without a
    /// filter operation or primary key, so complex columns are not filterable unless a caller sets
    /// that afterwards. readOnly controls both Createable and Updateable, and Required is set from
    /// required. Nullable is left untouched.
    /// </summary>
    private MailChimpMetadataField AddComplexColumn(MailChimpMetadataObject mdObject, string name, string apiName, string parentFieldName, MailChimpNativeType type, bool readOnly = false, int lenght = 100, bool required = false)
    {
      var field = AddColumn(mdObject, name, apiName, type, lenght: lenght);
      field.ParentFieldName = parentFieldName;
      field.Required = required;
      field.Createable = !readOnly;
      field.Updateable = !readOnly;
      return field;
    }

    /// <summary>
    /// Adds a top-level column that must be supplied, with Required true and Nullable false.
    /// Callers that need a column that is required but nullable, such as Files.FileData and
    /// Templates.Html, must set Nullable after this call. Createable is left as AddColumn left it,
    /// and updateable controls only Updateable.
    /// </summary>
    private MailChimpMetadataField AddRequiredColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100, bool updateable = true)
    {
      var field = AddColumn(mdObject, name, apiName, type, supportedFilterOperation: supportedFilterOperation, lenght: lenght);
      field.Required = true;
      field.Nullable = false;
      field.Updateable = updateable;
      return field;
    }

    /// <summary>
    /// Adds a column that is neither createable nor updateable. It can still be filterable when a
    /// filter operation is passed, as on several Status and CampaignId columns.
    /// </summary>
    private MailChimpMetadataField AddReadOnlyColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100)
    {
      var field = AddColumn(mdObject, name, apiName, type, supportedFilterOperation: supportedFilterOperation, lenght: lenght);
      field.Createable = false;
      field.Updateable = false;
      return field;
    }

    /// <summary>
    /// Common path for every column in this class, including detected merge-field columns. It adds
    /// the field to the object, stores the API name and native type, derives the DbType through
    /// NativeTypeToDbType, and sets the Enum flag for Enum types. An unsupported type throws after
    /// the field has already been added. Length is stored only when the DbType is String, so the -1
    /// passed for Long keys and the lengths passed for Boolean or DateTime columns are dropped.
    /// </summary>
    private MailChimpMetadataField AddColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100, bool primaryKey = false)
    {
      var field = mdObject.AddField(name);

      field.ApiName = apiName;
      field.NativeType = (int)type;
      field.DbType = NativeTypeToDbType(type);
      field.Enum = type == MailChimpNativeType.Enum;

      // The primaryKey path makes the column non-nullable and read-only at column level. Callers
      // that need a writable key, such as ListMergeFields.ListId or
      // StaticSegmentMembers.SegmentId, turn Createable back on afterwards.
      if (primaryKey)
      {
        field.Primary = true;
        field.Nullable = false;
        field.Createable = false;
        field.Updateable = false;
      }

      if (field.DbType == DbType.String)
      {
        field.Length = lenght;
      }

      // Filterable is only ever turned on here, never off. Passing None leaves whatever Filterable
      // value the field already has.
      if (supportedFilterOperation != MailChimpFieldSupportedFilterOperation.None)
      {
        field.Filterable = true;
        field.SupportedFilterOperation = supportedFilterOperation;
      }

      return field;
    }

    /// <summary>
    /// Also used by DetectListMembersMergeFields for detected merge fields. Address, String,
    /// JsonObject, JsonArray and Enum all map to DbType.String, which is what makes AddColumn store
    /// a length for them. Long maps to Int64, DateTime and Date to their DbType counterparts,
    /// Double to Double and Boolean to Boolean. Any other value throws NotSupportedException with
    /// the type name.
    /// </summary>
    internal static DbType NativeTypeToDbType(MailChimpNativeType type)
    {
      switch (type)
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
          throw new NotSupportedException(type.ToString());
      }
    }
  }
}

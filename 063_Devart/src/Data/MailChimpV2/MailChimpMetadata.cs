/*
 * Builds the metadata catalog for the MailChimp entities this provider exposes as tables and
 * views. For each entity it records the columns, their API property names, native and DbType
 * types, lengths, filter and write flags, and the parent/child relations between entities.
 * LoadObjects registers each entity name as a writable object or a read-only view. LoadObject
 * fills one registered entity by dispatching on its name to a Fill method, and every Fill method
 * creates its columns through AddColumn, either directly or through the read-only, required and
 * nested-property wrappers. ListMembers is the only entity that also queries the service:
 * DetectListMembersMergeFields reads each list's merge variables and, depending on the
 * connection's MergeFieldsDetectionBehavior, adds custom columns that either all lists share or
 * that are joined across them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.MailChimp;
using Newtonsoft.Json.Linq;
using MetaField = Devart.Data.MailChimp.MailChimpMetadataField;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// Holds the service and the connection options only for merge-field detection. Every other
  /// column comes from the fixed definitions in the Fill methods, so none of them depends on the
  /// account being queried.
  /// </summary>
  internal sealed class MailChimpMetadata : ServiceMetadataBase
  {
    #region Fields

    /// <summary>
    /// Used only by DetectListMembersMergeFields, to run the lists/list and lists/merge-vars
    /// queries. None of the other schema-building methods here calls it.
    /// </summary>
    private MailChimpService service;
    /// <summary>
    /// Read only for MergeFieldsDetectionBehavior. None skips detection entirely, JoinCommon keeps
    /// only merge fields every list defines identically, and JoinAll keeps the union of fields and
    /// records which lists each one came from.
    /// </summary>
    private MailChimpConnectionOptions connectionOptions;

    #endregion

    #region Constructors

    /// <summary>
    /// The store is handed to the base class. The service and options are only kept here, so
    /// nothing is validated or called until a ListMembers object is filled.
    /// </summary>
    internal MailChimpMetadata(MailChimpService service, IMetadataStore store, MailChimpConnectionOptions connectionOptions)
      : base(store)
    {
      this.connectionOptions = connectionOptions;
      this.service = service;
    }

    #endregion

    #region Protected members

    /// <summary>
    /// Returns a MailChimpMetadataObject bound to this catalog. The downcasts in AddObject, AddView
    /// and LoadObject depend on objects being created through this factory as that type.
    /// </summary>
    protected override MetadataObject CreateObjectInternal()
    {
      MailChimpMetadataObject mdObject = new MailChimpMetadataObject(this);

      return mdObject;
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Only narrows the base result. It leaves SupportLimit and the Queryable, Createable,
    /// Updateable and Deletable flags at the object's own defaults, which is the difference from
    /// AddView.
    /// </summary>
    internal MailChimpMetadataObject AddObject(string name)
    {
      return (MailChimpMetadataObject)base.AddObject(name);
    }

    /// <summary>
    /// Same as the single-argument overload, plus the SupportLimit flag. Among the writable objects
    /// registered in LoadObjects, only Campaigns passes true.
    /// </summary>
    internal MailChimpMetadataObject AddObject(string name, bool supportLimit)
    {
      MailChimpMetadataObject mdObject = (MailChimpMetadataObject)base.AddObject(name);
      mdObject.SupportLimit = supportLimit;
      return mdObject;
    }

    /// <summary>
    /// Marks the entity as queryable and turns off create, update and delete at the object level.
    /// The per-column Createable and Updateable flags that later Fill methods set on such entities
    /// do not change these object-level flags. supportLimit defaults to false.
    /// </summary>
    internal MailChimpMetadataObject AddView(string name, bool supportLimit = false)
    {
      MailChimpMetadataObject mdObject = (MailChimpMetadataObject)base.AddObject(name);
      mdObject.Queryable = true;
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      mdObject.SupportLimit = supportLimit;
      return mdObject;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Registers 24 names: eight writable objects first, then sixteen views. Registering only names
    /// the entity and sets its flags; its columns are created by the matching case in LoadObject.
    /// Every name registered here has a case there, matched exactly and case-sensitively, so adding
    /// a name here without a case there makes LoadObject throw NotSupportedException.
    /// </summary>
    protected override void LoadObjects()
    {
      AddObject("Campaigns", true);
      AddObject("ListMembers");
      AddObject("ListMergeFields");
      AddObject("SavedSegments");
      AddObject("StaticSegments");
      AddObject("InterestGroupings");
      AddObject("InterestGroups");
      AddObject("Folders");

      // Among the views, only ABTestingCampaigns, Lists, Conversations, Images and Files pass
      // supportLimit true. The other eleven keep the false default.
      AddView("ABTestingCampaigns", true);
      AddView("Lists", true);
      AddView("Templates");
      AddView("Conversations", true);
      AddView("ConversationMessages");
      AddView("Images", true);
      AddView("Files", true);
      AddView("Clients");
      AddView("VIPs");
      AddView("Locations");
      AddView("SentTo");
      AddView("Opened");
      AddView("NotOpened");
      AddView("BounceMessages");
      AddView("Clicked");
      AddView("ClickedMembers");
    }

    /// <summary>
    /// Picks the Fill method by the object's name with an exact string match. Images and Files both
    /// go to FillGalleryItemView, so they get identical columns. A name without a case throws
    /// NotSupportedException carrying that name.
    /// </summary>
    protected override void LoadObject(MetadataObject mdObject)
    {
      switch (mdObject.Name)
      {
        case "Campaigns":
          FillCampaigns((MailChimpMetadataObject)mdObject);
          break;
        case "Folders":
          FillFolders((MailChimpMetadataObject)mdObject);
          break;
        case "ListMembers":
          FillListMembers((MailChimpMetadataObject)mdObject);
          break;
        case "ListMergeFields":
          FillListMergeFields((MailChimpMetadataObject)mdObject);
          break;
        case "SavedSegments":
          FillSavedSegments((MailChimpMetadataObject)mdObject);
          break;
        case "StaticSegments":
          FillStaticSegments((MailChimpMetadataObject)mdObject);
          break;
        case "InterestGroupings":
          FillInterestGroupings((MailChimpMetadataObject)mdObject);
          break;
        case "InterestGroups":
          FillInterestGroups((MailChimpMetadataObject)mdObject);
          break;
        case "ABTestingCampaigns":
          FillABTestingCampaigns((MailChimpMetadataObject)mdObject);
          break;
        case "Lists":
          FillListsView((MailChimpMetadataObject)mdObject);
          break;
        case "Templates":
          FillTemplatesView((MailChimpMetadataObject)mdObject);
          break;
        case "Locations":
          FillLocationsView((MailChimpMetadataObject)mdObject);
          break;
        case "Clients":
          FillClientsView((MailChimpMetadataObject)mdObject);
          break;
        case "Conversations":
          FillConversationsView((MailChimpMetadataObject)mdObject);
          break;
        case "ConversationMessages":
          FillConversationMessagesView((MailChimpMetadataObject)mdObject);
          break;
        case "VIPs":
          FillVIPsView((MailChimpMetadataObject)mdObject);
          break;
        case "Images":
        case "Files":
          FillGalleryItemView((MailChimpMetadataObject)mdObject);
          break;
        case "SentTo":
          FillSentToView((MailChimpMetadataObject)mdObject);
          break;
        case "Opened":
          FillOpenedView((MailChimpMetadataObject)mdObject);
          break;
        case "NotOpened":
          FillNotOpenedView((MailChimpMetadataObject)mdObject);
          break;
        case "BounceMessages":
          FillBounceMessagesView((MailChimpMetadataObject)mdObject);
          break;
        case "Clicked":
          FillClickedView((MailChimpMetadataObject)mdObject);
          break;
        case "ClickedMembers":
          FillClickedMembersView((MailChimpMetadataObject)mdObject);
          break;
        default:
          throw new NotSupportedException(mdObject.Name);
      }
    }

    /// <summary>
    /// Id maps to folder_id and is the key. The -1 length has no effect, because Long maps to Int64
    /// and AddColumn stores a length only for string columns. The three child relations point at
    /// the FolderId column of Templates, Campaigns and ABTestingCampaigns, and each of those
    /// declares the matching parent relation back to Folders.Id. Relations name columns by their
    /// display names, not by API names.
    /// </summary>
    private void FillFolders(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "folder_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.None, -1, true);
      MetadataRelation childRelation = mdObject.AddChildRelation("Templates");
      childRelation.Field = field;
      childRelation.RelatedObject = "Templates";
      childRelation.RelatedField = "FolderId";

      childRelation = mdObject.AddChildRelation("Campaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "Campaigns";
      childRelation.RelatedField = "FolderId";

      childRelation = mdObject.AddChildRelation("ABTestingCampaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "ABTestingCampaigns";
      childRelation.RelatedField = "FolderId";

      // Name is required and up to 100 characters, and it cannot be filtered on. Type is an enum
      // stored as a string of up to 20 characters and can be filtered by equality, with Campaign
      // marked as the default value.
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 100);
      field = AddColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue{ Name = "Campaign", Value = "campaign", IsDefault = true },
        new MetadataEnumValue{ Name = "Autoresponder", Value = "autoresponder" },
        new MetadataEnumValue{ Name = "Template", Value = "template" }
      };
      // For columns that are not keys, AddColumn leaves Nullable and Updateable untouched. These
      // two assignments are therefore what make Type mandatory and fixed once a folder is created.
      field.Nullable = false;
      field.Updateable = false;
      // AddReadOnlyColumn turns off create and update, so these two values come only from the
      // service. The count column maps to the API property cnt.
      AddReadOnlyColumn(mdObject, "CreatedDate", "date_created", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "ItemsCount", "cnt", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Id is a string key of up to 100 characters and can be filtered by equality. As a key,
    /// AddColumn makes it non-nullable and neither createable nor updateable.
    /// </summary>
    private void FillCampaigns(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);

      // Each relation block pairs Campaigns.Id with the CampaignId column of a report view or of
      // Conversations. Every one of those Fill methods declares the reverse parent relation to
      // Campaigns.Id.
      MetadataRelation childRelation = mdObject.AddChildRelation("Conversations");
      childRelation.Field = field;
      childRelation.RelatedObject = "Conversations";
      childRelation.RelatedField = "CampaignId";

      childRelation = mdObject.AddChildRelation("SentTo");
      childRelation.Field = field;
      childRelation.RelatedObject = "SentTo";
      childRelation.RelatedField = "CampaignId";

      childRelation = mdObject.AddChildRelation("Opened");
      childRelation.Field = field;
      childRelation.RelatedObject = "Opened";
      childRelation.RelatedField = "CampaignId";

      childRelation = mdObject.AddChildRelation("NotOpened");
      childRelation.Field = field;
      childRelation.RelatedObject = "NotOpened";
      childRelation.RelatedField = "CampaignId";

      childRelation = mdObject.AddChildRelation("BounceMessages");
      childRelation.Field = field;
      childRelation.RelatedObject = "BounceMessages";
      childRelation.RelatedField = "CampaignId";

      childRelation = mdObject.AddChildRelation("Clicked");
      childRelation.Field = field;
      childRelation.RelatedObject = "Clicked";
      childRelation.RelatedField = "CampaignId";

      // This relation links to the ClickedMembers object's CampaignId.
      childRelation = mdObject.AddChildRelation("ClickedMembers");
      childRelation.Field = field;
      childRelation.RelatedObject = "ClickedMembers";
      childRelation.RelatedField = "CampaignId";

      // Assigning to field here has no further effect. WebId is simply a read-only Long column.
      field = AddReadOnlyColumn(mdObject, "WebId", "web_id", MailChimpNativeType.Long);
      // ListId is required, filterable by equality and fixed after creation, because the last
      // argument is false. AddRequiredColumn forces Nullable to false, so the assignment that
      // follows has to come after the call to reopen it; Required stays true.
      field = AddRequiredColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);
      // To allow send test campaign
      field.Nullable = true;
      // Each parent relation captures the field variable just before it is reassigned. The
      // pairings are ListId to Lists.Id, FolderId to Folders.Id and TemplateId to Templates.Id, so
      // moving a relation below the next AddColumn would attach it to the wrong column.
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddColumn(mdObject, "FolderId", "folder_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals);
      parentRelation = mdObject.AddParentRelation("Folders");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Folders";
      parentRelation.RelatedField = "Id";
      // TemplateId is created without a filter operation, so unlike FolderId it is not filterable.
      // It stays writable because AddColumn changes create and update flags only for keys.
      field = AddColumn(mdObject, "TemplateId", "template_id", MailChimpNativeType.Long);
      parentRelation = mdObject.AddParentRelation("Templates");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Templates";
      parentRelation.RelatedField = "Id";
      // ParentId is read-only but can still be filtered by equality. Title is optional, writable
      // and filterable by equality.
      field = AddReadOnlyColumn(mdObject, "ParentId", "parent_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field = AddColumn(mdObject, "Title", "title", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      // Subject allows 150 characters and stays updateable, since the last argument is true. Like
      // ListId, it is required but made nullable again after AddRequiredColumn.
      field = AddRequiredColumn(mdObject, "Subject", "subject", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 150, true);
      // To allow send test campaign
      field.Nullable = true;
      // Type is required and passed updateable false. The later Updateable assignment repeats
      // that, so the campaign type can only be set when the campaign is created. Regular is the
      // default value.
      field = AddRequiredColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20, false);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Regular", Value = "regular", IsDefault = true },
        new MetadataEnumValue { Name = "Plaintext", Value = "plaintext" },
        new MetadataEnumValue { Name = "Absplit", Value = "absplit" },
        new MetadataEnumValue { Name = "Rss", Value = "rss" },
        new MetadataEnumValue { Name = "Auto", Value = "auto" }
      };
      field.Updateable = false;
      // CreatedDate maps to create_time and is the sortable column of Campaigns. SendTime accepts
      // both the Starts and Ends filter operations combined as flags.
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "create_time", MailChimpNativeType.DateTime);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "SendTime", "send_time", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      field = AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long);
      // Status is a read-only enum of up to 10 characters, filterable by equality, with save as
      // the default value.
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Save", Value = "save", IsDefault = true },
        new MetadataEnumValue { Name = "Paused", Value = "paused" },
        new MetadataEnumValue { Name = "Schedule", Value = "schedule" },
        new MetadataEnumValue { Name = "Sending", Value = "sending" },
        new MetadataEnumValue { Name = "Sent", Value = "sent" }
      };
      // FromName and FromEmail are required, updateable and filterable by equality, each up to 100
      // characters. ToName uses the wrapper defaults: no filter, length 100, updateable.
      field = AddRequiredColumn(mdObject, "FromName", "from_name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);
      // To allow send test campaign
      field.Nullable = true;
      field = AddRequiredColumn(mdObject, "FromEmail", "from_email", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);
      // To allow send test campaign
      field.Nullable = true;
      field = AddRequiredColumn(mdObject, "ToName", "to_name", MailChimpNativeType.String);
      // To allow send test campaign
      field.Nullable = true;
      // ArchiveUrl allows 1000 characters, instead of the default 100, and is read-only.
      field = AddReadOnlyColumn(mdObject, "ArchiveUrl", "archive_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      // These boolean and string settings are written with plain AddColumn, so they are createable
      // and updateable under the field defaults. None of them can be filtered on.
      field = AddColumn(mdObject, "InlineCss", "inline_css", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "Analytics", "analytics", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "AnalyticsTag", "analytics_tag", MailChimpNativeType.String);
      field = AddColumn(mdObject, "Authenticate", "authenticate", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "Ecomm360", "ecomm360", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "AutoTweet", "auto_tweet", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "AutoFbPost", "auto_fb_post", MailChimpNativeType.String);
      field = AddColumn(mdObject, "AutoFooter", "auto_footer", MailChimpNativeType.Boolean);
      field = AddColumn(mdObject, "TimeWarp", "timewarp", MailChimpNativeType.Boolean);
      // The time-warp schedule, child flag and test counters are reported by the service only.
      field = AddReadOnlyColumn(mdObject, "TimeWarpSchedule", "timewarp_schedule", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "IsChild", "is_child", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "TestsSent", "tests_sent", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "TestsRemain", "tests_remain", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "ContentType", "content_type", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "ContentEditedBy", "content_edited_by", MailChimpNativeType.String);
      // ContentEditedTime maps to content_updated_time, not to a name derived from the column.
      field = AddReadOnlyColumn(mdObject, "ContentEditedTime", "content_updated_time", MailChimpNativeType.DateTime);
      // Both content columns use int.MaxValue as their length and stay writable. They map to the
      // API properties text and html.
      field = AddColumn(mdObject, "ContentText", "text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field = AddColumn(mdObject, "ContentHtml", "html", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      // Tracking_ columns read properties nested in the tracking object. AddComplexColumn never
      // passes a filter operation, so they are not filterable, and readOnly true turns off create
      // and update.
      AddComplexColumn(mdObject, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true);
      // SegmentText uses int.MaxValue as its length and is read-only. The two comment counters
      // that follow are read-only Longs.
      field = AddReadOnlyColumn(mdObject, "SegmentText", "segment_text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
      field = AddReadOnlyColumn(mdObject, "CommentsTotal", "comments_total", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "CommentsUnread", "comments_unread", MailChimpNativeType.Long);
      // The saved_segment object supplies three read-only columns: Id as Long, Type and Name as
      // strings.
      AddComplexColumn(mdObject, "SavedSegment_Id", "id", "saved_segment", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "SavedSegment_Type", "type", "saved_segment", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "SavedSegment_Name", "name", "saved_segment", MailChimpNativeType.String, true);
      // The social_card properties are read-only. ImageUrl allows 1000 characters, and Enabled is
      // typed as a string, not a boolean.
      AddComplexColumn(mdObject, "SocialCard_Title", "title", "social_card", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "SocialCard_Description", "description", "social_card", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "SocialCard_ImageUrl", "image_url", "social_card", MailChimpNativeType.String, true, 1000);
      AddComplexColumn(mdObject, "SocialCard_Enabled", "enabled", "social_card", MailChimpNativeType.String, true);
      // Every Summary_ column is read-only and comes from the summary object. Counts are Long,
      // while LastOpen and LastClick are kept as strings instead of DateTime.
      AddComplexColumn(mdObject, "Summary_SyntaxErrors", "syntax_errors", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_HardBounces", "hard_bounces", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_SoftBounces", "soft_bounces", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_Unsubscribes", "unsubscribes", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_AbuseReports", "abuse_reports", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_Forwards", "forwards", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_ForwardsOpens", "forwards_opens", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_Opens", "opens", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_LastOpen", "last_open", "summary", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Summary_UniqueOpens", "unique_opens", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_Clicks", "clicks", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_UniqueClicks", "unique_clicks", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_LastClick", "last_click", "summary", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Summary_UsersWhoClicked", "users_who_clicked", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_EmailsSent", "emails_sent", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_UniqueLikes", "unique_likes", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_RecipientLikes", "recipient_likes", "summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_FacebookLikes", "facebook_likes", "summary", MailChimpNativeType.Long, true);
    }

    /// <summary>
    /// Id is a string key without a filter. Most properties of this view are nested in the
    /// settings, recipients, tracking and report_summary objects rather than sitting at the top
    /// level, unlike Campaigns.
    /// </summary>
    private void FillABTestingCampaigns(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, primaryKey: true);
      // Title and the subject line are read-only properties of settings. Subject maps to
      // subject_line.
      field = AddComplexColumn(mdObject, "Title", "title", "settings", MailChimpNativeType.String, true);
      field = AddComplexColumn(mdObject, "Subject", "subject_line", "settings", MailChimpNativeType.String, true);
      // Type is a plain read-only string of up to 20 characters here, not an enum as it is in
      // Campaigns.
      field = AddReadOnlyColumn(mdObject, "Type", "type", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 20);
      // Both dates accept the Starts and Ends filter operations. Only SendTime is made sortable in
      // this view.
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "create_time", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      field = AddReadOnlyColumn(mdObject, "SendTime", "send_time", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "EmailsSent", "emails_sent", MailChimpNativeType.Long);
      // Status uses the same five values and the same default as the Status column of Campaigns.
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Save", Value = "save", IsDefault = true },
        new MetadataEnumValue { Name = "Paused", Value = "paused" },
        new MetadataEnumValue { Name = "Schedule", Value = "schedule" },
        new MetadataEnumValue { Name = "Sending", Value = "sending" },
        new MetadataEnumValue { Name = "Sent", Value = "sent" }
      };
      field = AddReadOnlyColumn(mdObject, "ArchiveUrl", "archive_url", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "ContentType", "content_type", MailChimpNativeType.String);
      // ListId comes from recipients and is writable, since readOnly is false. AddComplexColumn
      // never sets Nullable, so the next assignment is the only thing that makes it nullable. It
      // is the parent link to Lists.Id.
      field = AddComplexColumn(mdObject, "ListId", "list_id", "recipients", MailChimpNativeType.String, readOnly: false);
      field.Nullable = true;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      // FolderId and TemplateId are writable Long properties of settings and link to Folders and
      // Templates. They have no filter operation, unlike FolderId in Campaigns.
      field = AddComplexColumn(mdObject, "FolderId", "folder_id", "settings", MailChimpNativeType.Long, readOnly: false);
      parentRelation = mdObject.AddParentRelation("Folders");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Folders";
      parentRelation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "TemplateId", "template_id", "settings", MailChimpNativeType.Long, readOnly: false);
      parentRelation = mdObject.AddParentRelation("Templates");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Templates";
      parentRelation.RelatedField = "Id";
      // The settings booleans are all read-only. Assigning them to field has no further effect.
      field = AddComplexColumn(mdObject, "UseConversation", "use_conversation", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "Authenticate", "authenticate", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "InlineCss", "inline_css", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "AutoTweet", "auto_tweet", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "AutoFbPost", "auto_fb_post", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "FbComments", "fb_comments", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "AutoFooter", "auto_footer", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "TimeWarp", "timewarp", "settings", MailChimpNativeType.Boolean, true);
      field = AddComplexColumn(mdObject, "DragAndDrop", "drag_and_drop", "settings", MailChimpNativeType.Boolean, true);
      // The tracking flags are read-only booleans, except GoogleAnalytics and ClickTale, which are
      // strings.
      AddComplexColumn(mdObject, "Tracking_Opens", "opens", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_HtmlClicks", "html_clicks", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_TextClicks", "text_clicks", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_GoalTracking", "goal_tracking", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_Ecomm360", "ecomm360", "tracking", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "Tracking_GoogleAnalytics", "google_analytics", "tracking", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Tracking_ClickTale", "clicktale", "tracking", MailChimpNativeType.String, true);
      // The report_summary columns are read-only. Open and click counts are Long, and the two
      // rates are Double.
      AddComplexColumn(mdObject, "Summary_Opens", "opens", "report_summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_UniqueOpens", "unique_opens", "report_summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_OpenRate", "open_rate", "report_summary", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Summary_Clicks", "clicks", "report_summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary", MailChimpNativeType.Long, true);
      AddComplexColumn(mdObject, "Summary_ClickRate", "click_rate", "report_summary", MailChimpNativeType.Double, true);
      // SegmentText comes from recipients, is read-only and uses int.MaxValue as its length.
      field = AddComplexColumn(mdObject, "SegmentText", "segment_text", "recipients", MailChimpNativeType.String, true, int.MaxValue);
    }

    /// <summary>
    /// Id maps to the API property leid. It is a string key of up to 100 characters, filterable by
    /// equality, and therefore neither createable nor updateable. Its child relations point at the
    /// ListMemberId column of the SentTo, Opened, NotOpened and BounceMessages views.
    /// </summary>
    private void FillListMembers(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "leid", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);

      MetadataRelation childRelation = mdObject.AddChildRelation("SentTo");
      childRelation.Field = field;
      childRelation.RelatedObject = "SentTo";
      childRelation.RelatedField = "ListMemberId";

      childRelation = mdObject.AddChildRelation("Opened");
      childRelation.Field = field;
      childRelation.RelatedObject = "Opened";
      childRelation.RelatedField = "ListMemberId";

      childRelation = mdObject.AddChildRelation("NotOpened");
      childRelation.Field = field;
      childRelation.RelatedObject = "NotOpened";
      childRelation.RelatedField = "ListMemberId";

      childRelation = mdObject.AddChildRelation("BounceMessages");
      childRelation.Field = field;
      childRelation.RelatedObject = "BounceMessages";
      childRelation.RelatedField = "ListMemberId";

      // Email and ListId share the unique key name built from the object name, UK_ListMembers, so
      // together they form one two-column unique key. Email stays updateable, while ListId, which
      // is sent as id, is fixed after creation because of the false argument.
      field = AddRequiredColumn(mdObject, "Email", "email", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);
      field.UniqueKeyName = "UK_" + mdObject.Name;
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      field.UniqueKeyName = "UK_" + mdObject.Name;

      // The parent relation uses field while it still refers to ListId. It therefore has to stay
      // above the EmailType assignment.
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      // EmailType is an enum with html as the default and no filter. Status can be filtered by
      // equality and defaults to subscribed.
      field = AddColumn(mdObject, "EmailType", "email_type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Html", Value = "html", IsDefault = true },
        new MetadataEnumValue { Name = "Text", Value = "text" }
      };
      field = AddColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Subscribed", Value = "subscribed", IsDefault = true },
        new MetadataEnumValue { Name = "Unsubscribed", Value = "unsubscribed" },
        new MetadataEnumValue { Name = "Cleaned", Value = "cleaned" }
      };
      // Signup, opt-in and change timestamps, IPs, rating and WebId are all read-only. Language,
      // which follows, is the only writable plain column among them.
      AddReadOnlyColumn(mdObject, "CreatedDate", "timestamp", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "LastUpdate", "info_changed", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "IpSignup", "ip_signup", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "TimestampSignup", "timestamp_signup", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "IpOpt", "ip_opt", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "TimestampOpt", "timestamp_opt", MailChimpNativeType.DateTime);
      AddReadOnlyColumn(mdObject, "MemberRating", "member_rating", MailChimpNativeType.Long);
      AddReadOnlyColumn(mdObject, "WebId", "web_id", MailChimpNativeType.Long);
      AddColumn(mdObject, "Language", "language", MailChimpNativeType.String);
      AddReadOnlyColumn(mdObject, "IsGMonkey", "is_gmonkey", MailChimpNativeType.Boolean);
      // Latitude and longitude inside geo are writable because readOnly is false. The offsets,
      // timezone and the clients properties are read-only, and IconUrl allows 1000 characters.
      AddComplexColumn(mdObject, "Location_Latitude", "latitude", "geo", MailChimpNativeType.String, false);
      AddComplexColumn(mdObject, "Location_Longitude", "longitude", "geo", MailChimpNativeType.String, false);
      AddComplexColumn(mdObject, "Location_GMTOffset", "gmtoff", "geo", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Location_DSTOffset", "dstoff", "geo", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Location_Timezone", "timezone", "geo", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Clients_Name", "name", "clients", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "Clients_IconUrl", "icon_url", "clients", MailChimpNativeType.String, true, 1000);

      // Detection runs after the fixed columns exist, so the FieldExists check inside it skips any
      // merge field whose name matches a fixed column. The empty catch discards any exception,
      // such as a failed request, an unknown merge field type or unexpected JSON. ListMembers then
      // keeps its fixed columns plus any merge columns added before the exception.
      try
      {
        if (connectionOptions.MergeFieldsDetectionBehavior != MergeFieldsDetectionBehavior.None)
        {
          DetectListMembersMergeFields(mdObject);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Sends two requests: one for the list ids and one for the merge variables of those lists. It
    /// builds one candidate field list per list, reconciles candidates by name across lists
    /// according to MergeFieldsDetectionBehavior, and adds the survivors as custom columns nested
    /// under merges. Only the connection options decide between JoinCommon and the other modes.
    /// </summary>
    private void DetectListMembersMergeFields(MailChimpMetadataObject listMembersMetadataObject)
    {
      // :apikey is declared only with its type. Both queries refer to it by ordinal through
      // AppendPlaceholder, so the same parameters instance has to be passed to both Execute calls.
      Parameters parameters = new Parameters();
      parameters.Add(":apikey", DbType.String);
      // The body is an object holding apikey, start 0 and limit 100. Only this one page of lists
      // is requested, so lists past the first 100 returned add no merge fields.
      MailChimpQuery listsMethod = new MailChimpQuery();
      listsMethod.SupportLimit = true;
      listsMethod.BeginObject();
      listsMethod.AppendPropertyName("apikey");
      listsMethod.AppendPlaceholder(parameters.GetOrdinal(":apikey"));
      listsMethod.MethodUrl = "lists/list";
      listsMethod.AppendPropertyName("start");
      listsMethod.AppendValue(0, DbType.Int32);
      listsMethod.AppendPropertyName("limit");
      listsMethod.AppendValue(100, DbType.Int32);
      listsMethod.EndObject();
      // The response is expected to carry a data array whose items have an id. A missing or
      // non-array data member throws here, and FillListMembers swallows that exception.
      JToken result = service.Execute(listsMethod, parameters);

      JArray lists = new JArray();
      foreach (JToken list in (JArray)result["data"])
      {
        lists.Add(list["id"]);
      }

      // With no lists, nothing is added and the second request, which would carry an empty id
      // array, is never sent.
      if (lists.Count == 0)
        return;

      // The second body holds apikey and id, with the collected JArray of list ids passed as
      // DbType.Object, so the merge variables of all the lists come back in one response.
      listsMethod = new MailChimpQuery();
      listsMethod.BeginObject();
      listsMethod.AppendPropertyName("apikey");
      listsMethod.AppendPlaceholder(parameters.GetOrdinal(":apikey"));
      listsMethod.MethodUrl = "lists/merge-vars";
      listsMethod.AppendPropertyName("id");
      listsMethod.AppendValue(lists, DbType.Object);
      listsMethod.EndObject();
      result = service.Execute(listsMethod, parameters);
      // Merge variables whose tag is in this array never become columns. Contains uses exact,
      // case-sensitive comparison here, so a tag such as "email" in lower case would not be
      // excluded.
      string[] standardTags = new string[] { "INTERESTS", "UNSUB", "FORWARD", "REWARDS", "ARCHIVE", "USER_URL", "DATE", "EMAIL", "EMAIL_TYPE", "TO" };
      // Holds one inner list per item of the response data array, in response order. The index i
      // in the reconciliation loop is this position, not the list's id.
      List<List<MetaField>> mergeFieldsForEveryList = new List<List<MetaField>>();
      foreach (JToken list in (JArray)result["data"])
      {
        List<MetaField> listMergeFields = new List<MetaField>();
        mergeFieldsForEveryList.Add(listMergeFields);
        foreach (JToken mergeField in (JArray)list["merge_vars"])
        {
          if (!standardTags.Contains((string)mergeField["tag"]))
          {
            MetaField field = new MetaField();
            // The column name comes from the merge variable's display name and the API name from
            // its tag. Two lists that give the same tag different names are therefore treated as
            // different fields.
            field.Name = (string)mergeField["name"];
            field.ApiName = (string)mergeField["tag"];
            field.Required = (bool)mergeField["req"];
            // A missing, null or empty default becomes string.Empty, and HasDefault is true only
            // for a non-empty value. For example, a default of "" gives HasDefault false, while
            // "US" gives DefaultValue "US" and HasDefault true.
            field.DefaultValue = mergeField["default"] != null && !string.IsNullOrEmpty((string)mergeField["default"]) ? (string)mergeField["default"] : string.Empty;
            field.HasDefault = !string.IsNullOrEmpty(field.DefaultValue);
            // For string columns the length depends on the native type. An enum field (radio or
            // dropdown) gets 50, and text, phone, address and the other string types get 255.
            // number becomes Double and date becomes Date, and both get no length.
            MailChimpNativeType nativeType = MergeFieldTypeToNativeType((string)mergeField["field_type"]);
            field.NativeType = (int)nativeType;
            field.DbType = NativeTypeToDbType(nativeType);
            if (field.DbType == DbType.String)
            {
              field.Length = nativeType == MailChimpNativeType.Enum ? 50 : 255;
            }

            // Each choice becomes both the name and the value of an enum entry. IsDefault is set
            // when the choice equals the default exactly and case-sensitively; for example,
            // choices Red and Blue with default Blue mark only Blue. A null choices member throws
            // at choices.Count and ends detection.
            if (nativeType == MailChimpNativeType.Enum)
            {
              field.Enum = true;
              JArray choices = (JArray)mergeField["choices"];
              field.EnumValues = new IMetadataEnumValue[choices.Count];
              for (int j = 0; j < choices.Count; j++)
              {
                field.EnumValues[j] = new MetadataEnumValue
                {
                  Name = (string)choices[j],
                  Value = (string)choices[j],
                  IsDefault = string.Equals((string)choices[j], field.DefaultValue)
                };
              }
            }
            // Under JoinAll the source list id is recorded on each field so that merged fields can
            // gather every list they appear in. In the other modes CustomFieldLists stays empty.
            if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll)
            {
              field.CustomFieldLists.Add((string)list["id"]);
            }
            listMergeFields.Add(field);
          }
        }
      }

      // intersectedMergeFieldsNames collects the names of rejected fields, compared
      // case-insensitively. A name in it is skipped for all remaining lists and excluded in the
      // final pass, even if an earlier list already put it into intersectedMergeFields.
      // intersectedMergeFields holds the accepted fields, one instance per name, namely the first
      // one seen.
      List<string> intersectedMergeFieldsNames = new List<string>();
      List<MetaField> intersectedMergeFields = new List<MetaField>();
      // Each field of list i is compared only with lists after i, because every pair with an
      // earlier list was already checked when that list was i. For example, with three lists, list
      // 1 is compared with list 2 only.
      for (int i = 0; i < mergeFieldsForEveryList.Count; i++)
      {
        foreach (MetaField field in mergeFieldsForEveryList[i])
        {
          if (!intersectedMergeFieldsNames.Contains(field.Name, StringComparer.OrdinalIgnoreCase))
          {
            MetaField compareField = null;
            for (int j = i + 1; j < mergeFieldsForEveryList.Count; j++)
            {
              // Matching is by Name, case-insensitively. If a later list has two fields whose
              // names differ only in case, only the first is compared.
              compareField = mergeFieldsForEveryList[j].FirstOrDefault(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase));
              if (compareField != null)
              {
                // Two same-named fields match only if their ApiName (case-insensitive), NativeType
                // and DefaultValue (exact) are all equal. Their EnumValues must also be the same
                // reference, as when both are null for non-enum fields, or both non-null and
                // SequenceEqual. Any difference rejects the name in every mode; Required is not
                // part of this test.
                if (!(string.Equals(field.ApiName, compareField.ApiName, StringComparison.OrdinalIgnoreCase) &&
                    object.Equals(field.NativeType, compareField.NativeType) &&
                    string.Equals(field.DefaultValue, compareField.DefaultValue) &&
                    (field.EnumValues == compareField.EnumValues ||
                    (field.EnumValues != null && compareField.EnumValues != null &&
                    field.EnumValues.SequenceEqual(compareField.EnumValues)))))
                {
                  intersectedMergeFieldsNames.Add(field.Name); // throw out "field" from every list, because has different type between lists
                  break;
                }
                else if (field.Required != compareField.Required)
                {
                  // Fields that agree in everything but Required are rejected under JoinCommon. In
                  // any other mode both copies are set to not required and comparison continues
                  // with the next list.
                  if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
                  {
                    intersectedMergeFieldsNames.Add(field.Name); // throw out "field" from every list, because has different required parameter
                    break;
                  }
                  else
                  {
                    field.Required = compareField.Required = false; // create field how not required
                  }
                }
              }
              else
              {
                // The field is absent from list j. JoinCommon rejects it because it is not in
                // every list, while the other modes keep it as not required. For example, under
                // JoinCommon with lists A holding FNAME and LNAME and B holding FNAME, LNAME is
                // rejected and FNAME is kept.
                if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
                {
                  intersectedMergeFieldsNames.Add(field.Name); // throw out "field" from every list, because some lists doesn't contains this field
                  break;
                }
                else
                {
                  field.Required = false;
                }
              }
            }

            // Under JoinAll with lists A holding FNAME and LNAME and B holding FNAME: at i=0,
            // FNAME carries [A] and matches B, so it is added, and LNAME is missing in B, so it is
            // added as not required with [A]. At i=1, B's FNAME finds the accepted FNAME, and that
            // field's lists become [A, B].
            if (!intersectedMergeFieldsNames.Contains(field.Name, StringComparer.OrdinalIgnoreCase))
            {
              MetaField fieldInListMemberMetadataObject = intersectedMergeFields.FirstOrDefault(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase));
              // if we need this field, because was at leat in every list 
              if (fieldInListMemberMetadataObject == null)
              {
                // A field first seen in any list after the first exists in no earlier list, so under
                // JoinAll it cannot be required for every member. For example, with lists A and B and
                // a field only in B, it is added with Required = false.
                if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll && i > 0)
                {
                  field.Required = false;
                }
                intersectedMergeFields.Add(field); // add join mergeFields
              }
              else if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinAll)
              {
                // Later sightings of an accepted name merge their list ids into the first
                // instance. If the two Required flags disagree, both become false, so Required
                // ends up true only when every sighting required the field.
                fieldInListMemberMetadataObject.CustomFieldLists.AddRange(field.CustomFieldLists);
                if (fieldInListMemberMetadataObject.Required != field.Required)
                {
                  fieldInListMemberMetadataObject.Required = field.Required = false;
                }
              }
            }
          }
        }
        // JoinCommon stops after the first list. A field common to all lists must be in the first
        // one, and it has already been compared with every later list, so later iterations could
        // add nothing new.
        if (connectionOptions.MergeFieldsDetectionBehavior == MergeFieldsDetectionBehavior.JoinCommon)
          break;
      }

      // A field is skipped if its name was rejected at any point, or if ListMembers already has a
      // column with that name, such as a fixed Email or Language column. It is also skipped when
      // another accepted field shares its ApiName. For example, "First" tagged FNAME in list A and
      // "Given" tagged FNAME in list B both survive under JoinAll, each sees the other, and
      // neither is added.
      foreach (MetaField mergeField in intersectedMergeFields)
      {
        if (!intersectedMergeFieldsNames.Contains(mergeField.Name, StringComparer.OrdinalIgnoreCase) && !listMembersMetadataObject.FieldExists(mergeField.Name))
        {
          if (intersectedMergeFields.Exists(f => string.Equals(f.ApiName, mergeField.ApiName, StringComparison.OrdinalIgnoreCase) && !ReferenceEquals(f, mergeField)))
            continue; // can't create this field, because another field has the same apiName
          // The column is nested under merges and writable. It takes the length computed during
          // detection, which AddColumn applies only to string types. Custom marks it as detected,
          // and Filterable is set false explicitly, while Required, the default, the enum values
          // and the source list ids are copied from the reconciled field.
          MetaField addedField = AddComplexColumn(listMembersMetadataObject, mergeField.Name, mergeField.ApiName, "merges", (MailChimpNativeType)mergeField.NativeType, false, mergeField.Length);
          addedField.Custom = true;
          addedField.Filterable = false;
          addedField.Required = mergeField.Required;
          addedField.HasDefault = mergeField.HasDefault;
          addedField.DefaultValue = mergeField.DefaultValue;
          addedField.EnumValues = mergeField.EnumValues;
          addedField.CustomFieldLists.AddRange(mergeField.CustomFieldLists);
        }
      }
    }

    /// <summary>
    /// The type name is lower-cased invariantly, so Text or DROPDOWN also match. These eleven
    /// values are the same ones offered by the Type enum of ListMergeFields. Any other value throws
    /// ArgumentException, which ends the whole detection run rather than skipping one field.
    /// </summary>
    private MailChimpNativeType MergeFieldTypeToNativeType(string mergeFieldType)
    {
      MailChimpNativeType nativeType;
      switch (mergeFieldType.ToLowerInvariant())
      {
        case "text":
        case "phone":
        case "url":
        case "imageurl":
        case "zip":
        case "birthday":
          nativeType = MailChimpNativeType.String;
          break;
        case "address":
          nativeType = MailChimpNativeType.Json;
          break;
        case "radio":
        case "dropdown":
          nativeType = MailChimpNativeType.Enum;
          break;
        case "number":
          nativeType = MailChimpNativeType.Double;
          break;
        case "date":
          nativeType = MailChimpNativeType.Date;
          break;
        default:
          throw new ArgumentException(String.Format("Invalid merge field type '{0}'.", mergeFieldType));
      }
      return nativeType;
    }

    /// <summary>
    /// ListId, sent as id, and Tag are both marked as keys, forming a composite key. AddColumn with
    /// primaryKey turns off create and update, so the assignments that follow reopen them: ListId
    /// becomes required and createable but stays not updateable, while Tag becomes required,
    /// createable and updateable. Tag allows 10 characters.
    /// </summary>
    private void FillListMergeFields(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, true);
      field.Required = true;
      field.Createable = true;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddColumn(mdObject, "Tag", "tag", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 10, true);
      field.Required = true;
      field.Createable = true;
      field.Updateable = true;
      // Name is required. Type maps to field_type, can be filtered by equality and cannot be
      // changed after creation, and the later Nullable assignment makes it mandatory, with text as
      // the default.
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddColumn(mdObject, "Type", "field_type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 20);
      field.Updateable = false;
      field.EnumValues = new MetadataEnumValue[]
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
      // AddColumn sets no default, so these booleans get their defaults explicitly as the strings
      // "false", "true" and "true", each with HasDefault set.
      field = AddColumn(mdObject, "Required", "req", MailChimpNativeType.Boolean);
      field.DefaultValue = "false";
      field.HasDefault = true;
      field = AddColumn(mdObject, "Show", "show", MailChimpNativeType.Boolean);
      field.DefaultValue = "true";
      field.HasDefault = true;
      field = AddColumn(mdObject, "Public", "public", MailChimpNativeType.Boolean);
      field.DefaultValue = "true";
      field.HasDefault = true;
      // Default, Order and HelpText are optional strings, so Order is kept as a string. Choices is
      // one string of up to 255 characters, not a list.
      field = AddColumn(mdObject, "Default", "default", MailChimpNativeType.String);
      field = AddColumn(mdObject, "Order", "order", MailChimpNativeType.String);
      field = AddColumn(mdObject, "HelpText", "helptext", MailChimpNativeType.String);
      field = AddColumn(mdObject, "Choices", "choices", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 255);
    }

    /// <summary>
    /// Id is a Long key without a filter. ListId is required, filterable by equality and fixed
    /// after creation, and it links to Lists.Id.
    /// </summary>
    private void FillSavedSegments(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, primaryKey: true);
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      // Match is a required enum whose default is all. Conditions is a required string of up to
      // 8000 characters, and Text, read from segment_text, is a read-only string of the same
      // length.
      field = AddRequiredColumn(mdObject, "Match", "match", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new MetadataEnumValue[]
      { 
        new MetadataEnumValue { Name = "All", Value = "all", IsDefault = true }, 
        new MetadataEnumValue { Name = "Any", Value = "any" }
      };
      field = AddRequiredColumn(mdObject, "Conditions", "conditions", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 8000);
      field = AddReadOnlyColumn(mdObject, "Text", "segment_text", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 8000);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_date", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "LastUpdate", "last_update", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// Static segments use the same key and ListId pattern as saved segments but have no match or
    /// conditions. Their count and three timestamps are read-only.
    /// </summary>
    private void FillStaticSegments(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, primaryKey: true);
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "MemberCount", "member_count", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "created_date", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "LastUpdate", "last_update", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "LastReset", "last_reset", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// Id is a Long key and is the parent of InterestGroups through GroupingId. ListId is required,
    /// filterable by equality, fixed after creation and links to Lists.Id.
    /// </summary>
    private void FillInterestGroupings(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, primaryKey: true);

      MetadataRelation childRelation = mdObject.AddChildRelation("InterestGroups");
      childRelation.Field = field;
      childRelation.RelatedObject = "InterestGroups";
      childRelation.RelatedField = "GroupingId";

      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      // Type maps to form_field and is a writable enum without a filter, with checkboxes as the
      // default.
      field = AddColumn(mdObject, "Type", "form_field", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 20);
      field.EnumValues = new MetadataEnumValue[]
      { 
        new MetadataEnumValue { Name = "CheckBoxes", Value = "checkboxes", IsDefault = true }, 
        new MetadataEnumValue { Name = "Hidden", Value = "hidden" }, 
        new MetadataEnumValue { Name = "DropDown", Value = "dropdown" }, 
        new MetadataEnumValue { Name = "Radio", Value = "radio" }
      };
      field = AddReadOnlyColumn(mdObject, "GroupsCount", "groups_count", MailChimpNativeType.Long);
    }

    /// <summary>
    /// GroupingId and Name form a composite key by setting Primary after AddRequiredColumn instead
    /// of passing primaryKey. That way both stay required and non-nullable without having create
    /// turned off, while Updateable is turned off explicitly for each. GroupingId is a Long that
    /// can be filtered by equality and links to InterestGroupings.Id.
    /// </summary>
    private void FillInterestGroups(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddRequiredColumn(mdObject, "GroupingId", "grouping_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals);
      field.Primary = true;
      field.Updateable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("InterestGroupings");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "InterestGroupings";
      parentRelation.RelatedField = "Id";

      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field.Updateable = false;
      field.Primary = true;
      // ListId is required, filterable by equality, fixed after creation and linked to Lists.Id.
      // Bit and DisplayOrder after it are read-only strings.
      field = AddRequiredColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100, false);
      parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Bit", "bit", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "DisplayOrder", "display_order", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Subscribers", "subscribers", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Id is a string key without a filter. It is the parent of twelve entities, each linked
    /// through its ListId column. Clients also declares a parent relation to Lists.Id, but no child
    /// relation for it is added here.
    /// </summary>
    private void FillListsView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.String, primaryKey: true);

      MetadataRelation childRelation = mdObject.AddChildRelation("Campaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "Campaigns";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("ABTestingCampaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "ABTestingCampaigns";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("ListMembers");
      childRelation.Field = field;
      childRelation.RelatedObject = "ListMembers";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("SavedSegments");
      childRelation.Field = field;
      childRelation.RelatedObject = "SavedSegments";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("StaticSegments");
      childRelation.Field = field;
      childRelation.RelatedObject = "StaticSegments";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("InterestGroupings");
      childRelation.Field = field;
      childRelation.RelatedObject = "InterestGroupings";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("InterestGroups");
      childRelation.Field = field;
      childRelation.RelatedObject = "InterestGroups";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("Conversations");
      childRelation.Field = field;
      childRelation.RelatedObject = "Conversations";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("ListMergeFields");
      childRelation.Field = field;
      childRelation.RelatedObject = "ListMergeFields";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("Locations");
      childRelation.Field = field;
      childRelation.RelatedObject = "Locations";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("VIPs");
      childRelation.Field = field;
      childRelation.RelatedObject = "VIPs";
      childRelation.RelatedField = "ListId";

      childRelation = mdObject.AddChildRelation("ClickedMembers");
      childRelation.Field = field;
      childRelation.RelatedObject = "ClickedMembers";
      childRelation.RelatedField = "ListId";

      // Every other column of Lists is read-only. WebId and CreatedDate are sortable, and
      // CreatedDate, read from date_created, also accepts the Starts and Ends filter operations.
      field = AddReadOnlyColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "WebId", "web_id", MailChimpNativeType.Long);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "date_created", MailChimpNativeType.DateTime, MailChimpFieldSupportedFilterOperation.Starts | MailChimpFieldSupportedFilterOperation.Ends);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "EmailTypeOption", "email_type_option", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "UseAwesomebar", "use_awesomebar", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "DefaultFromName", "default_from_name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "DefaultFromEmail", "default_from_email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "DefaultSubject", "default_subject", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "DefaultLanguage", "default_language", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "ListRating", "list_rating", MailChimpNativeType.Double);
      // Both subscribe URLs allow 1000 characters. BeamerAddress and Visibility keep the default
      // length of 100.
      field = AddReadOnlyColumn(mdObject, "SubscribeUrlShort", "subscribe_url_short", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "SubscribeUrlLong", "subscribe_url_long", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 1000);
      field = AddReadOnlyColumn(mdObject, "BeamerAddress", "beamer_address", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Visibility", "visibility", MailChimpNativeType.String);
      // All stats values are read-only Doubles, including plain counts such as member_count, and
      // all come from the stats object.
      AddComplexColumn(mdObject, "Stats_MemberCount", "member_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_UnsubscribeCount", "unsubscribe_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_CleanedCount", "cleaned_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_MemberCountSinceSend", "member_count_since_send", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_UnsubscribeCountSinceSend", "unsubscribe_count_since_send", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_CleanedCountSinceSend", "cleaned_count_since_send", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_CampaignCount", "campaign_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_GroupingCount", "grouping_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_GroupCount", "group_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_MergeVarCount", "merge_var_count", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_AvgSubRate", "avg_sub_rate", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_AvgUnsubRate", "avg_unsub_rate", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_TargetSubRate", "target_sub_rate", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_OpenRate", "open_rate", "stats", MailChimpNativeType.Double, true);
      AddComplexColumn(mdObject, "Stats_ClickRate", "click_rate", "stats", MailChimpNativeType.Double, true);
    }

    /// <summary>
    /// Id is a Long key and is the parent of Campaigns and ABTestingCampaigns through TemplateId.
    /// Templates is registered as a view, so some of its columns are flagged writable while create,
    /// update and delete are off at the object level.
    /// </summary>
    private void FillTemplatesView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, primaryKey: true);

      MetadataRelation childRelation = mdObject.AddChildRelation("Campaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "Campaigns";
      childRelation.RelatedField = "TemplateId";

      childRelation = mdObject.AddChildRelation("ABTestingCampaigns");
      childRelation.Field = field;
      childRelation.RelatedObject = "ABTestingCampaigns";
      childRelation.RelatedField = "TemplateId";

      // Name allows 50 characters and is required and updateable. Type is a read-only enum with
      // user as the default, filterable by equality, and Category is also filterable by equality.
      field = AddRequiredColumn(mdObject, "Name", "name", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 50, true);
      field = AddReadOnlyColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals, 10);
      field.EnumValues = new MetadataEnumValue[]
      { 
        new MetadataEnumValue { Name = "User", Value = "user", IsDefault = true }, 
        new MetadataEnumValue { Name = "Gallery", Value = "gallery" }, 
        new MetadataEnumValue { Name = "Base", Value = "base" },
      };
      field = AddReadOnlyColumn(mdObject, "Layout", "layout", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Category", "category", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals, 100);
      // PreviewImage allows 4000 characters. CreatedDate, Active and EditSource are read-only.
      field = AddReadOnlyColumn(mdObject, "PreviewImage", "preview_image", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 4000);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "date_created", MailChimpNativeType.DateTime);
      field = AddReadOnlyColumn(mdObject, "Active", "active", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "EditSource", "edit_source", MailChimpNativeType.Boolean);
      // FolderId is writable, filterable by equality and linked to Folders.Id. Html uses
      // int.MaxValue as its length and is writable.
      field = AddColumn(mdObject, "FolderId", "folder_id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Folders");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Folders";
      parentRelation.RelatedField = "Id";
      field = AddColumn(mdObject, "Html", "html", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, int.MaxValue);
    }

    /// <summary>
    /// ListId and CountryCode, read from id and cc, are both marked Primary, forming a composite
    /// key. AddReadOnlyColumn does not touch Nullable, so each is made non-nullable explicitly.
    /// Only ListId can be filtered, by equality.
    /// </summary>
    private void FillLocationsView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      field.Primary = true;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "CountryCode", "cc", MailChimpNativeType.String);
      field.Nullable = false;
      field.Primary = true;
      field = AddReadOnlyColumn(mdObject, "Country", "country", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Percent", "percent", MailChimpNativeType.Double);
      field = AddReadOnlyColumn(mdObject, "Total", "total", MailChimpNativeType.Double);
    }

    /// <summary>
    /// ListId is non-nullable, filterable by equality and linked to Lists.Id, but no column here is
    /// marked Primary. Type is a desktop/mobile enum, and Percent and TotalMembers are kept as
    /// strings.
    /// </summary>
    private void FillClientsView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "ListId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Type", "type", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.None, 10);
      field.EnumValues = new MetadataEnumValue[]
      { 
        new MetadataEnumValue { Name = "Desktop", Value = "desktop", IsDefault = true }, 
        new MetadataEnumValue { Name = "Mobile", Value = "mobile" }
      };
      field = AddReadOnlyColumn(mdObject, "Name", "client", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Icon", "icon", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Percent", "percent", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "TotalMembers", "members", MailChimpNativeType.String);
    }

    /// <summary>
    /// Id maps to unique_id and is the key and the parent of ConversationMessages. CampaignId and
    /// ListId are read-only, filterable by equality and linked to Campaigns.Id and Lists.Id.
    /// </summary>
    private void FillConversationsView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "unique_id", MailChimpNativeType.String, primaryKey: true);
      MetadataRelation childRelation = mdObject.AddChildRelation("ConversationMessages");
      childRelation.Field = field;
      childRelation.RelatedObject = "ConversationMessages";
      childRelation.RelatedField = "ConversationId";
      field = AddReadOnlyColumn(mdObject, "MessageCount", "message_count", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "CampaignId", "campaign_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "UnreadMessages", "unread_messages", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "FromLabel", "from_label", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "FromEmail", "from_email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Subject", "subject", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Timestamp", "timestamp", MailChimpNativeType.DateTime);
      // The LastMessage_ columns are read-only properties of the last_message object. The message
      // body allows 8000 characters.
      AddComplexColumn(mdObject, "LastMessage_FromLabel", "from_label", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_FromEmail", "from_email", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_Subject", "subject", "last_message", MailChimpNativeType.String, true);
      AddComplexColumn(mdObject, "LastMessage_Message", "message", "last_message", MailChimpNativeType.String, true, 8000);
      AddComplexColumn(mdObject, "LastMessage_Read", "read", "last_message", MailChimpNativeType.Boolean, true);
      AddComplexColumn(mdObject, "LastMessage_Timestamp", "timestamp", "last_message", MailChimpNativeType.DateTime, true);
    }

    private void FillConversationMessagesView(MailChimpMetadataObject mdObject)
    {
      // ConversationId is read from id, is non-nullable and links to Conversations.Id. The Message
      // column later allows 8000 characters through the named lenght argument.
      MetaField field = AddReadOnlyColumn(mdObject, "ConversationId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      field.SupportedFilterOperation = MailChimpFieldSupportedFilterOperation.Equals;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Conversations");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Conversations";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "FromLabel", "from_label", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "FromEmail", "from_email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Subject", "subject", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Message", "message", MailChimpNativeType.String, lenght: 8000);
      field = AddReadOnlyColumn(mdObject, "Read", "read", MailChimpNativeType.Boolean);
      field = AddReadOnlyColumn(mdObject, "Timestamp", "timestamp", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// ListId, read from list_id, is non-nullable, filterable by equality and linked to Lists.Id.
    /// The rest are read-only member details: name, email, rating and a DateTime for member_since.
    /// </summary>
    private void FillVIPsView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "ListName", "list_name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "Email", "email", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "FName", "fname", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "LName", "lname", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "MemberRating", "member_rating", MailChimpNativeType.Long);
      field = AddReadOnlyColumn(mdObject, "MemberSince", "member_since", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// Images and Files both use this layout. Id is a Long key that can also be filtered by
    /// equality, and its -1 length is ignored for a non-string type. CreatedDate, read from time,
    /// and Size are sortable, and Full and Thumbnail allow 4000 characters.
    /// </summary>
    private void FillGalleryItemView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "Id", "id", MailChimpNativeType.Long, MailChimpFieldSupportedFilterOperation.Equals, -1, true);
      field = AddReadOnlyColumn(mdObject, "Name", "name", MailChimpNativeType.String);
      field = AddReadOnlyColumn(mdObject, "CreatedDate", "time", MailChimpNativeType.DateTime);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "Size", "size", MailChimpNativeType.Long);
      field.Sortable = true;
      field = AddReadOnlyColumn(mdObject, "Full", "full", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 4000);
      field = AddReadOnlyColumn(mdObject, "Thumbnail", "thumb", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.None, 4000);
    }

    /// <summary>
    /// CampaignId, read from id, is non-nullable and linked to Campaigns.Id. Email and ListMemberId
    /// are read-only properties of the member object; Email is non-nullable, while ListMemberId is
    /// nullable and linked to ListMembers.Id.
    /// </summary>
    private void FillSentToView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "Email", "email", "member", MailChimpNativeType.String, true);
      field.Nullable = false;
      field = AddComplexColumn(mdObject, "ListMemberId", "leid", "member", MailChimpNativeType.String, true);
      field.Nullable = true;
      parentRelation = mdObject.AddParentRelation("ListMembers");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "ListMembers";
      parentRelation.RelatedField = "Id";
      // Status can be filtered by equality and has no value marked as default. SplitGroup, read
      // from absplit_group, is an enum without a filter and keeps the default length of 100.
      field = AddReadOnlyColumn(mdObject, "Status", "status", MailChimpNativeType.Enum, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "Sent", Value = "sent" },
        new MetadataEnumValue { Name = "Hard", Value = "hard" },
        new MetadataEnumValue { Name = "Soft", Value = "soft" },
      };
      field = AddReadOnlyColumn(mdObject, "SplitGroup", "absplit_group", MailChimpNativeType.Enum);
      field.EnumValues = new MetadataEnumValue[]
      {
        new MetadataEnumValue { Name = "A", Value = "a" },
        new MetadataEnumValue { Name = "B", Value = "b" },
        new MetadataEnumValue { Name = "Winner", Value = "winner" }
      };
      field = AddReadOnlyColumn(mdObject, "TimezoneGroup", "tz_group", MailChimpNativeType.String);
    }

    /// <summary>
    /// Uses the same CampaignId and member layout as SentTo and adds a read-only Long count of
    /// opens.
    /// </summary>
    private void FillOpenedView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "Email", "email", "member", MailChimpNativeType.String, true);
      field.Nullable = false;
      field = AddComplexColumn(mdObject, "ListMemberId", "leid", "member", MailChimpNativeType.String, true);
      field.Nullable = true;
      parentRelation = mdObject.AddParentRelation("ListMembers");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "ListMembers";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Opens", "opens", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Unlike its sibling views, Email and ListMemberId here are top-level leid and email
    /// properties added with plain AddColumn, not nested under member, and no read-only flags are
    /// set on them. ListMemberId is nullable and linked to ListMembers.Id.
    /// </summary>
    private void FillNotOpenedView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;

      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";
      field = AddColumn(mdObject, "Email", "email", MailChimpNativeType.String);
      field.Nullable = false;
      field = AddColumn(mdObject, "ListMemberId", "leid", MailChimpNativeType.String);
      field.Nullable = true;
      parentRelation = mdObject.AddParentRelation("ListMembers");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "ListMembers";
      parentRelation.RelatedField = "Id";
    }

    /// <summary>
    /// Uses the same CampaignId and member layout as SentTo. Date is a Date column that accepts
    /// only the Since filter operation, and Message allows 4000 characters.
    /// </summary>
    private void FillBounceMessagesView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddReadOnlyColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      field.Nullable = false;
      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";
      field = AddComplexColumn(mdObject, "Email", "email", "member", MailChimpNativeType.String, true);
      field.Nullable = false;
      field = AddComplexColumn(mdObject, "ListMemberId", "leid", "member", MailChimpNativeType.String, true);
      field.Nullable = true;
      parentRelation = mdObject.AddParentRelation("ListMembers");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "ListMembers";
      parentRelation.RelatedField = "Id";
      field = AddReadOnlyColumn(mdObject, "Date", "date", MailChimpNativeType.Date, MailChimpFieldSupportedFilterOperation.Since);
      field = AddReadOnlyColumn(mdObject, "Message", "message", MailChimpNativeType.String, lenght: 4000);
    }

    /// <summary>
    /// LinkId is the key and is the parent of ClickedMembers through their LinkId. CampaignId can
    /// be filtered by equality and links to Campaigns.Id.
    /// </summary>
    private void FillClickedView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "LinkId", "id", MailChimpNativeType.String, primaryKey: true);

      MetadataRelation childRelation = mdObject.AddChildRelation("ClickedMembers");
      childRelation.Field = field;
      childRelation.RelatedObject = "ClickedMembers";
      childRelation.RelatedField = "LinkId";

      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      MetadataRelation parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";

      // Url allows 255 characters. The click metrics are plain AddColumn columns: Long counts,
      // Double percentages and a DateTime for the last click.
      field = AddColumn(mdObject, "Url", "url", MailChimpNativeType.String, lenght: 255);
      field = AddColumn(mdObject, "TotalClicks", "total_clicks", MailChimpNativeType.Long);
      field = AddColumn(mdObject, "ClickPercentage", "click_percentage", MailChimpNativeType.Double);
      field = AddColumn(mdObject, "UniqueClicks", "unique_clicks", MailChimpNativeType.Long);
      field = AddColumn(mdObject, "UniqueClickPercentage", "unique_click_percentage", MailChimpNativeType.Double);
      field = AddColumn(mdObject, "LastClick", "last_click", MailChimpNativeType.DateTime);
    }

    /// <summary>
    /// LinkId and Email, read from email_address, are both passed primaryKey true, forming a
    /// composite key. LinkId also links to Clicked.LinkId.
    /// </summary>
    private void FillClickedMembersView(MailChimpMetadataObject mdObject)
    {
      MetaField field = AddColumn(mdObject, "LinkId", "id", MailChimpNativeType.String, primaryKey: true);

      MetadataRelation parentRelation = mdObject.AddParentRelation("Clicked");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Clicked";
      parentRelation.RelatedField = "LinkId";

      field = AddColumn(mdObject, "Email", "email_address", MailChimpNativeType.String, primaryKey: true);
      // CampaignId can be filtered by equality and links to Campaigns.Id. ListId has no filter and
      // links to Lists.Id. TotalClicks is read from clicks.
      field = AddColumn(mdObject, "CampaignId", "id", MailChimpNativeType.String, MailChimpFieldSupportedFilterOperation.Equals);
      parentRelation = mdObject.AddParentRelation("Campaigns");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Campaigns";
      parentRelation.RelatedField = "Id";

      field = AddColumn(mdObject, "ListId", "list_id", MailChimpNativeType.String);
      parentRelation = mdObject.AddParentRelation("Lists");
      parentRelation.Field = field;
      parentRelation.RelatedObject = "Lists";
      parentRelation.RelatedField = "Id";

      field = AddColumn(mdObject, "TotalClicks", "clicks", MailChimpNativeType.Long);
    }

    /// <summary>
    /// Records parentFieldName as the object that encloses apiName in the calls above; for example,
    /// Summary_Opens is opens inside summary. It never passes a filter operation or primaryKey, so
    /// nested columns are never filterable or keys. readOnly sets both Createable and Updateable to
    /// its negation, and a string column of either kind gets the default length of 100 unless
    /// lenght is given.
    /// </summary>
    private MetaField AddComplexColumn(MailChimpMetadataObject mdObject, string name, string apiName, string parentFieldName, MailChimpNativeType type, bool readOnly = false, int lenght = 100)
    {
      MetaField field = AddColumn(mdObject, name, apiName, type, lenght: lenght);
      field.ParentFieldName = parentFieldName;
      field.Createable = !readOnly;
      field.Updateable = !readOnly;
      return field;
    }

    /// <summary>
    /// Sets Required and clears Nullable, then sets Updateable from the argument, which defaults to
    /// true. Createable is left as AddColumn left it. Callers that later set Nullable back to true,
    /// as Campaigns does, keep Required true.
    /// </summary>
    private MetaField AddRequiredColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100, bool updateable = true)
    {
      MetaField field = AddColumn(mdObject, name, apiName, type, supportedFilterOperation, lenght);
      field.Required = true;
      field.Nullable = false;
      field.Updateable = updateable;
      return field;
    }

    /// <summary>
    /// Turns off create and update but leaves Nullable alone, which is why the views set Nullable
    /// false explicitly on their key and parent columns.
    /// </summary>
    private MetaField AddReadOnlyColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100)
    {
      MetaField field = AddColumn(mdObject, name, apiName, type, supportedFilterOperation, lenght);
      field.Createable = false;
      field.Updateable = false;
      return field;
    }

    /// <summary>
    /// Every column is created here. NativeType is stored as its int value next to the DbType
    /// derived from it. A primary key becomes non-nullable and neither createable nor updateable,
    /// and callers such as FillListMergeFields reopen those flags afterwards. Length is stored only
    /// when the DbType is String, which covers String, Json and Enum, so a Long key given -1 keeps
    /// no length. A filter operation of None leaves Filterable as it was.
    /// </summary>
    private MetaField AddColumn(MailChimpMetadataObject mdObject, string name, string apiName, MailChimpNativeType type, MailChimpFieldSupportedFilterOperation supportedFilterOperation = MailChimpFieldSupportedFilterOperation.None, int lenght = 100, bool primaryKey = false)
    {
      MetaField field = mdObject.AddField(name);
      field.ApiName = apiName;
      field.NativeType = (int)type;
      field.DbType = NativeTypeToDbType(type);
      field.Enum = type == MailChimpNativeType.Enum;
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
      if (supportedFilterOperation != MailChimpFieldSupportedFilterOperation.None)
      {
        field.Filterable = true;
        field.SupportedFilterOperation = supportedFilterOperation;
      }
      return field;
    }

    /// <summary>
    /// Maps each native type to one DbType: String, Json and Enum become DbType.String, Long
    /// becomes Int64, and the remaining listed types map to their namesakes. Any other value throws
    /// NotSupportedException with the type name. It is used both by AddColumn and by merge-field
    /// detection, so fixed and detected columns get the same mapping.
    /// </summary>
    internal static DbType NativeTypeToDbType(MailChimpNativeType type)
    {
      DbType dbType;
      switch (type)
      {
        case MailChimpNativeType.Boolean: dbType = DbType.Boolean; break;
        case MailChimpNativeType.String:
        case MailChimpNativeType.Json: dbType = DbType.String; break;
        case MailChimpNativeType.Long: dbType = DbType.Int64; break;
        case MailChimpNativeType.DateTime: dbType = DbType.DateTime; break;
        case MailChimpNativeType.Date: dbType = DbType.Date; break;
        case MailChimpNativeType.Double: dbType = DbType.Double; break;
        case MailChimpNativeType.Enum: dbType = DbType.String; break;
        default: throw new NotSupportedException(type.ToString());
      }
      return dbType;
    }

    #endregion
  }
}

/*
 * Describes the tables and columns that the MailChimp data provider exposes, as a
 * SchemaObjectCache of Table definitions. PopulateObjects registers each table name with its
 * table-level flags. PopulateObject then sends each table, by name, to a Create method that adds
 * its columns and its master/detail links to other tables. Every column is built by the core
 * AddColumn overload, reached directly or through MakeUpdateable and the other overloads, which
 * differ in the searchable, filterable, updatable, key and parent flags they set. ListMembers can
 * also get columns found at run time: two service requests fetch the account's lists and their
 * merge fields, which are reconciled across lists by the connection's detection behavior before
 * they are added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.MailChimp;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  internal sealed class MailChimpSchemaBuilder : SchemaObjectCache
  {
    /// <summary>
    /// Sends the two service requests that discover merge fields; nothing else in this builder uses
    /// it.
    /// </summary>
    private MailChimpConnection _connection;
    /// <summary>
    /// Supplies the merge-field settings: the detection behavior, and whether a field's tag or its
    /// display name becomes the column name.
    /// </summary>
    private MailChimpConnection2 _mailChimpConnection;

    /// <summary>
    /// The name mapper goes to the base cache. The two connections are only stored here; they are
    /// first read when ListMembers is populated.
    /// </summary>
    internal MailChimpSchemaBuilder(MailChimpConnection connection, INameMapper connectionInfo, MailChimpConnection2 mailChimpConnection)
      : base(connectionInfo)
    {
      _mailChimpConnection = mailChimpConnection;
      _connection = connection;
    }

    /// <summary>
    /// Each cached definition is a Table bound to this builder. The casts to Table in GetTable,
    /// GetTableAndSetFlag and AddTable hold only while this factory returns Table instances.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new Table(this);
    }

    /// <summary>
    /// Casts whatever AddObject returns for the native name to Table and changes none of its flags.
    /// </summary>
    internal Table GetTable(string nativeName)
    {
      return (Table)AddObject(nativeName);
    }
    /// <summary>
    /// Like GetTable, but also stores the given Flag on the table before returning it.
    /// </summary>
    internal Table GetTableAndSetFlag(string nativeName, bool flag)
    {
      Table table = (Table)AddObject(nativeName);
      table.Flag = flag;
      return table;
    }
    /// <summary>
    /// Every table declared here is selectable and writable at the table level: its columns take
    /// these flags as their defaults, and each column that cannot be written is marked so when it
    /// is added; the commands check the table's flags before a write, whose request the
    /// RequestFactory builds for the tables the service can write.
    /// </summary>
    internal Table AddTable(string nativeName, bool flag = false)
    {
      Table table = (Table)AddObject(nativeName);
      table.IsSelectable = true;
      table.IsInsertable = true;
      table.IsUpdatable = true;
      table.IsDeletable = true;
      // Flag defaults to false; PopulateObjects passes true for ABTestingCampaigns, Lists,
      // Conversations, Images and Files.
      table.Flag = flag;
      return table;
    }

    /// <summary>
    /// Registers all 24 tables by native name. PopulateObject matches on the same names, so any
    /// name added here also needs a case there, or populating that table throws
    /// NotSupportedException.
    /// </summary>
    protected override void PopulateObjects()
    {
      // Campaigns goes through GetTableAndSetFlag rather than AddTable, so only its Flag is set
      // here and its four table-level permissions stay as the Table was created.
      GetTableAndSetFlag("Campaigns", true);
      AddTable("ListMembers");
      AddTable("ListMergeFields");
      AddTable("SavedSegments");
      AddTable("StaticSegments");
      AddTable("InterestGroupings");
      AddTable("InterestGroups");
      AddTable("Folders");
      AddTable("ABTestingCampaigns", true);
      AddTable("Lists", true);
      AddTable("Templates");
      AddTable("Conversations", true);
      AddTable("ConversationMessages");
      AddTable("Images", true);
      AddTable("Files", true);
      AddTable("Clients");
      AddTable("VIPs");
      AddTable("Locations");
      AddTable("SentTo");
      AddTable("Opened");
      AddTable("NotOpened");
      AddTable("BounceMessages");
      AddTable("Clicked");
      AddTable("ClickedMembers");
    }

    /// <summary>
    /// Fills one table chosen by its Name, compared case-sensitively. Each case casts the node to
    /// Table, relying on CreateDefinition having produced it. Images and Files share CreateFiles,
    /// so both get identical columns; any other name throws NotSupportedException carrying that
    /// name.
    /// </summary>
    protected override void PopulateObject(EntityDefinition node)
    {
      switch (node.Name)
      {
        case "Campaigns":
          this.CreateCampaigns((Table)node);
          break;
        case "Folders":
          this.CreateFolders((Table)node);
          break;
        case "ListMembers":
          this.CreateListMembers((Table)node);
          break;
        case "ListMergeFields":
          this.CreateListMergeFields((Table)node);
          break;
        case "SavedSegments":
          this.CreateSavedSegments((Table)node);
          break;
        case "StaticSegments":
          this.CreateStaticSegments((Table)node);
          break;
        case "InterestGroupings":
          this.CreateInterestGroupings((Table)node);
          break;
        case "InterestGroups":
          this.CreateInterestGroups((Table)node);
          break;
        case "ABTestingCampaigns":
          this.CreateABTestingCampaigns((Table)node);
          break;
        case "Lists":
          this.CreateLists((Table)node);
          break;
        case "Templates":
          this.CreateTemplates((Table)node);
          break;
        case "Locations":
          this.CreateLocations((Table)node);
          break;
        case "Clients":
          this.CreateClients((Table)node);
          break;
        case "Conversations":
          this.CreateConversations((Table)node);
          break;
        case "ConversationMessages":
          this.CreateConversationMessages((Table)node);
          break;
        case "VIPs":
          this.CreateVIPs((Table)node);
          break;
        case "Images":
        case "Files":
          this.CreateFiles((Table)node);
          break;
        case "SentTo":
          this.CreateSentTo((Table)node);
          break;
        case "Opened":
          this.CreateOpened((Table)node);
          break;
        case "NotOpened":
          this.CreateNotOpened((Table)node);
          break;
        case "BounceMessages":
          this.CreateBounceMessages((Table)node);
          break;
        case "Clicked":
          this.CreateClicked((Table)node);
          break;
        case "ClickedMembers":
          this.CreateClickedMembers((Table)node);
          break;
        default:
          throw new NotSupportedException(node.Name);
      }
    }

    /// <summary>
    /// Folders is keyed by a Long Id and is the master of Templates, Campaigns and
    /// ABTestingCampaigns through their FolderId columns. Each of those tables declares the
    /// matching AddUniqueKey("Folders") entry pointing back at Id. Only Name is updatable.
    /// </summary>
    private void CreateFolders(Table table)
    {
      // The -1 length has no effect on this Long key, because the core AddColumn applies Length
      // only to columns whose DbType is String.
      MailChimpField folderId = this.AddColumn(table, "Id", "folder_id", 
        MailChimpNativeType.Long, FilterOperation.None, -1, true);

      // Each AddIndex entry is the detail side of a link: ReferencedTable holds this table's key
      // field, ParentColumn names the child table, and ReferencedColumn names the child's column
      // that holds the key.
      ForeignKeyInfo detail = table.AddIndex("Templates");
      detail.ReferencedTable = folderId;
      detail.ParentColumn = "Templates";
      detail.ReferencedColumn = "FolderId";

      detail = table.AddIndex("Campaigns");
      detail.ReferencedTable = folderId;
      detail.ParentColumn = "Campaigns";
      detail.ReferencedColumn = "FolderId";

      detail = table.AddIndex("ABTestingCampaigns");
      detail.ReferencedTable = folderId;
      detail.ParentColumn = "ABTestingCampaigns";
      detail.ReferencedColumn = "FolderId";

      MailChimpField col = this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      // The seven-argument call with primaryKey false leaves IsFilterable and IsUpdatable as
      // AddField set them, so Type clears IsUpdatable by hand below while staying searchable by
      // Equal.
      col = this.AddColumn(table, "Type", "type",
        MailChimpNativeType.Enum, FilterOperation.Equal, 20, false);
      // Each NamedValue pairs a display Name with the service's lower-case Value. Flag is true
      // only for the first choice, which is how merge-field enums flag the choice equal to their
      // default.
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Campaign", Value = "campaign", Flag = true},
        new NamedValue { Name = "Autoresponder", Value = "autoresponder"},
        new NamedValue { Name = "Template", Value = "template"}};
      col.IsIndexed = false;
      col.IsUpdatable = false;

      // Both columns use the six-argument overload, which clears IsFilterable and IsUpdatable; the
      // 100 length is ignored for DateTime and Long.
      this.AddColumn(table, "CreatedDate", "date_created",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "ItemsCount", "cnt",
        MailChimpNativeType.Long, FilterOperation.None, 100);
    }


    /// <summary>
    /// Campaigns has a string Id and is the master of seven report tables through their CampaignId
    /// columns, and the detail of Lists, Folders and Templates. The top-level columns come first.
    /// After them come groups read from the nested tracking, saved_segment, social_card and summary
    /// objects, all read-only.
    /// </summary>
    private void CreateCampaigns(Table table)
    {
      // As a primary key, Id has IsFilterable and IsUpdatable cleared. The Equal operation still
      // makes it searchable, because the core sets IsSearchable for any operation it is given.
      MailChimpField campaignId = this.AddColumn(table, "Id", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);

      ForeignKeyInfo detail = table.AddIndex("Conversations");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "Conversations";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("SentTo");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "SentTo";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("Opened");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "Opened";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("NotOpened");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "NotOpened";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("BounceMessages");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "BounceMessages";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("Clicked");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "Clicked";
      detail.ReferencedColumn = "CampaignId";

      detail = table.AddIndex("ClickedMembers");
      detail.ReferencedTable = campaignId;
      detail.ParentColumn = "ClickedMembers";
      detail.ReferencedColumn = "CampaignId";

      MailChimpField col = this.AddColumn(table, "WebId", "web_id",
       MailChimpNativeType.Long, FilterOperation.None, 100);

      // MakeUpdateable clears IsIndexed, so the next line turns indexing back on for ListId.
      // Subject, FromName, FromEmail and ToName repeat the same pattern below.
      col = this.MakeUpdateable(table, "ListId", "list_id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);
      col.IsIndexed = true;
      // AddUniqueKey is the master side of a link: ReferencedTable holds this table's foreign
      // column, ParentColumn names the master table, and ReferencedColumn names the master's key,
      // here Lists.Id.
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      // FolderId and TemplateId use the seven-argument overload with primaryKey false, so their
      // filterable and updatable flags stay at AddField's defaults. FolderId is also searchable by
      // Equal.
      col = this.AddColumn(table, "FolderId", "folder_id",
       MailChimpNativeType.Long, FilterOperation.Equal, 100, false);
      masterTable = table.AddUniqueKey("Folders");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Folders";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "TemplateId", "template_id",
        MailChimpNativeType.Long, FilterOperation.None, 100, false);
      masterTable = table.AddUniqueKey("Templates");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Templates";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "ParentId", "parent_id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);

      col = this.AddColumn(table, "Title", "title",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);

      col = this.MakeUpdateable(table, "Subject", "subject",
        MailChimpNativeType.String, FilterOperation.Equal, 150, true);
      col.IsIndexed = true;

      // MakeUpdateable with updateable false keeps Type from being updated while still marking it
      // IsAutoIncrement and unindexed, like the other MakeUpdateable columns.
      col = this.MakeUpdateable(table, "Type", "type",
        MailChimpNativeType.Enum, FilterOperation.Equal, 20, false);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Regular", Value = "regular", Flag = true},
        new NamedValue { Name = "Plaintext", Value = "plaintext"},
        new NamedValue { Name = "Absplit", Value = "absplit"},
        new NamedValue { Name = "Rss", Value = "rss"},
        new NamedValue { Name = "Auto", Value = "auto"}};
      col.IsUpdatable = false;

      // CreatedDate is marked nullable explicitly. SendTime combines GreaterThan and LessThan as
      // flags, so both bounds of a range can be searched.
      col = this.AddColumn(table, "CreatedDate", "create_time",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      col.IsNullable = true;
      col = this.AddColumn(table, "SendTime", "send_time", MailChimpNativeType.DateTime, FilterOperation.GreaterThan | FilterOperation.LessThan, 100);
      col = this.AddColumn(table, "EmailsSent", "emails_sent",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      // Status is a six-argument column: searchable by Equal, yet neither filterable nor
      // updatable.
      col = this.AddColumn(table, "Status", "status",
        MailChimpNativeType.Enum, FilterOperation.Equal, 10);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Save", Value = "save", Flag = true},
         new NamedValue { Name = "Paused", Value = "paused"},
        new NamedValue { Name = "Schedule", Value = "schedule"},
        new NamedValue { Name = "Sending", Value = "sending"},
        new NamedValue { Name = "Sent", Value = "sent"}};

      col = this.MakeUpdateable(table, "FromName", "from_name",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);
      col.IsIndexed = true;

      col = this.MakeUpdateable(table, "FromEmail", "from_email",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);
      col.IsIndexed = true;

      col = this.MakeUpdateable(table, "ToName", "to_name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);
      col.IsIndexed = true;

      col = this.AddColumn(table, "ArchiveUrl", "archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);
      col = this.AddColumn(table, "InlineCss", "inline_css",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "Analytics", "analytics",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "AnalyticsTag", "analytics_tag",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "Authenticate", "authenticate",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "Ecomm360", "ecomm360",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "AutoTweet", "auto_tweet",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "AutoFbPost", "auto_fb_post",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "AutoFooter", "auto_footer",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "TimeWarp", "timewarp",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col = this.AddColumn(table, "TimeWarpSchedule", "timewarp_schedule",
        MailChimpNativeType.String, FilterOperation.None, 100);

      col = this.AddColumn(table, "IsChild", "is_child",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);

      col = this.AddColumn(table, "TestsSent", "tests_sent",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "TestsRemain", "tests_remain",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      col = this.AddColumn(table, "ContentType", "content_type",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "ContentEditedBy", "content_edited_by",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "ContentEditedTime", "content_updated_time", 
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      // The two content bodies get int.MaxValue as their Length, the largest length used in this
      // builder. Passing primaryKey false leaves AddField's filterable and updatable defaults in
      // place.
      col = this.AddColumn(table, "ContentText", "text",
        MailChimpNativeType.String, FilterOperation.None, int.MaxValue, false);
      col = this.AddColumn(table, "ContentHtml", "html",
        MailChimpNativeType.String, FilterOperation.None, int.MaxValue, false);

      // The parent overload sets ParentFieldName, so html_clicks is read from the tracking object;
      // readOnly true clears both IsFilterable and IsUpdatable. API names repeat across groups,
      // such as opens under tracking and under summary, so the column names carry a group prefix
      // to stay unique.
      this.AddColumn(table, "Tracking_HtmlClicks", "html_clicks", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_TextClicks", "text_clicks", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_Opens", "opens", "tracking",
        MailChimpNativeType.Boolean, true, 100);

      col = this.AddColumn(table, "SegmentText", "segment_text",
        MailChimpNativeType.String, FilterOperation.None, int.MaxValue);
      col = this.AddColumn(table, "CommentsTotal", "comments_total",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      col = this.AddColumn(table, "CommentsUnread", "comments_unread",
        MailChimpNativeType.Long, FilterOperation.None, 100);

      // saved_segment reuses the API names id, type and name that other columns also use. The
      // parent name tells them apart, and the SavedSegment_ prefix keeps the column names
      // distinct.
      this.AddColumn(table, "SavedSegment_Id", "id", "saved_segment",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "SavedSegment_Type", "type", "saved_segment",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "SavedSegment_Name", "name", "saved_segment",
        MailChimpNativeType.String, true, 100);

      this.AddColumn(table, "SocialCard_Title", "title", "social_card",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "SocialCard_Description", "description", "social_card",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "SocialCard_ImageUrl", "image_url", "social_card",
        MailChimpNativeType.String, true, 1000);
      this.AddColumn(table, "SocialCard_Enabled", "enabled", "social_card",
        MailChimpNativeType.String, true, 100);

      // All summary counters are read-only Longs, while LastOpen and LastClick are kept as strings
      // rather than DateTime.
      this.AddColumn(table, "Summary_SyntaxErrors", "syntax_errors", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_HardBounces", "hard_bounces", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_SoftBounces", "soft_bounces", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_Unsubscribes", "unsubscribes", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_AbuseReports", "abuse_reports", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_Forwards", "forwards", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_ForwardsOpens", "forwards_opens", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_Opens", "opens", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_LastOpen", "last_open", "summary",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Summary_UniqueOpens", "unique_opens", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_Clicks", "clicks", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_UniqueClicks", "unique_clicks", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_LastClick", "last_click", "summary",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Summary_UsersWhoClicked", "users_who_clicked", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_EmailsSent", "emails_sent", "summary",
        MailChimpNativeType.Long, true, 100);

      this.AddColumn(table, "Summary_UniqueLikes", "unique_likes", "summary",
        MailChimpNativeType.Long, true, 100);

      this.AddColumn(table, "Summary_RecipientLikes", "recipient_likes", "summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_FacebookLikes", "facebook_likes", "summary",
        MailChimpNativeType.Long, true, 100);


    }

    /// <summary>
    /// Unlike Campaigns, most properties here come from nested objects: settings, tracking,
    /// report_summary and recipients. Id is a primary key with no filter operation, so nothing
    /// marks it searchable.
    /// </summary>
    private void CreateABTestingCampaigns(Table table)
    {
      MailChimpField campaignId = this.AddColumn(table, "Id", "id",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      // Title and Subject are read-only members of settings; the Subject column maps to
      // subject_line.
      this.AddColumn(table, "Title", "title", "settings",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Subject", "subject_line", "settings",
        MailChimpNativeType.String, true, 100);

      // Type is a plain string here rather than an enum as in Campaigns. CreatedDate and SendTime
      // both accept range filters, and SendTime is nullable.
      MailChimpField col = this.AddColumn(table, "Type", "type",
        MailChimpNativeType.String, FilterOperation.None, 20);
      col = this.AddColumn(table, "CreatedDate", "create_time",
        MailChimpNativeType.DateTime, FilterOperation.GreaterThan | FilterOperation.LessThan, 100);
      col = this.AddColumn(table, "SendTime", "send_time", 
        MailChimpNativeType.DateTime, FilterOperation.GreaterThan | FilterOperation.LessThan, 100);
      col.IsNullable = true;
      col = this.AddColumn(table, "EmailsSent", "emails_sent",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      col = this.AddColumn(table, "Status", "status",
        MailChimpNativeType.Enum, FilterOperation.Equal, 10);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Save", Value = "save", Flag = true},
         new NamedValue { Name = "Paused", Value = "paused"},
        new NamedValue { Name = "Schedule", Value = "schedule"},
        new NamedValue { Name = "Sending", Value = "sending"},
        new NamedValue { Name = "Sent", Value = "sent"}};

      col = this.AddColumn(table, "ArchiveUrl", "archive_url",
        MailChimpNativeType.String, FilterOperation.None, 1000);
      col = this.AddColumn(table, "ContentType", "content_type",
        MailChimpNativeType.String, FilterOperation.None, 100);

      // ListId, FolderId and TemplateId are read from nested objects with readOnly false, so the
      // parent overload makes them filterable and updatable. Each is also the foreign column of a
      // master link, and ListId is indexed.
      col = this.AddColumn(table, "ListId", "list_id", "recipients",
       MailChimpNativeType.String, false, 100);
      col.IsIndexed = true;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "FolderId", "folder_id", "settings",
       MailChimpNativeType.Long, false, 100);
      masterTable = table.AddUniqueKey("Folders");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Folders";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "TemplateId", "template_id", "settings",
         MailChimpNativeType.Long, false, 100);
      masterTable = table.AddUniqueKey("Templates");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Templates";
      masterTable.ReferencedColumn = "Id";

      // The settings booleans that follow are read-only, unlike the three key columns above them.
      col = this.AddColumn(table, "UseConversation", "use_conversation", "settings",
        MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "Authenticate", "authenticate", "settings",
     MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "InlineCss", "inline_css", "settings",
          MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "AutoTweet", "auto_tweet", "settings",
         MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "AutoFbPost", "auto_fb_post", "settings",
        MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "FbComments", "fb_comments", "settings",
        MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "AutoFooter", "auto_footer", "settings",
        MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "TimeWarp", "timewarp", "settings",
        MailChimpNativeType.Boolean, true, 100);
      col = this.AddColumn(table, "DragAndDrop", "drag_and_drop", "settings",
        MailChimpNativeType.Boolean, true, 100);

      this.AddColumn(table, "Tracking_Opens", "opens", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_HtmlClicks", "html_clicks", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_TextClicks", "text_clicks", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_GoalTracking", "goal_tracking", "tracking",
        MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_Ecomm360", "ecomm360", "tracking",
    MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "Tracking_GoogleAnalytics", "google_analytics", "tracking",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Tracking_ClickTale", "clicktale", "tracking",
     MailChimpNativeType.String, true, 100);

      // report_summary holds the statistics: the two rate columns are Double, and the counts are
      // Long.
      this.AddColumn(table, "Summary_Opens", "opens", "report_summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_UniqueOpens", "unique_opens", "report_summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_OpenRate", "open_rate", "report_summary",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Summary_Clicks", "clicks", "report_summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_SubscriberClicks", "subscriber_clicks", "report_summary",
        MailChimpNativeType.Long, true, 100);
      this.AddColumn(table, "Summary_ClickRate", "click_rate", "report_summary",
        MailChimpNativeType.Double, true, 100);

      // SegmentText is read-only from the recipients object, with Length int.MaxValue.
      col = this.AddColumn(table, "SegmentText", "segment_text", "recipients",
     MailChimpNativeType.String, true, int.MaxValue);
    }

    /// <summary>
    /// ListMembers is keyed by the leid value and is the master of SentTo, Opened, NotOpened and
    /// BounceMessages. After the fixed columns, the method may append the account's merge fields as
    /// extra columns.
    /// </summary>
    private void CreateListMembers(Table table)
    {
      MailChimpField listMemberId = this.AddColumn(table, "Id", "leid",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);

      ForeignKeyInfo detail = table.AddIndex("SentTo");
      detail.ReferencedTable = listMemberId;
      detail.ParentColumn = "SentTo";
      detail.ReferencedColumn = "ListMemberId";

      detail = table.AddIndex("Opened");
      detail.ReferencedTable = listMemberId;
      detail.ParentColumn = "Opened";
      detail.ReferencedColumn = "ListMemberId";

      detail = table.AddIndex("NotOpened");
      detail.ReferencedTable = listMemberId;
      detail.ParentColumn = "NotOpened";
      detail.ReferencedColumn = "ListMemberId";

      detail = table.AddIndex("BounceMessages");
      detail.ReferencedTable = listMemberId;
      detail.ParentColumn = "BounceMessages";
      detail.ReferencedColumn = "ListMemberId";

      // Email and ListId both receive the same KeyName, built from the table name; for this table
      // it is "UK_ListMembers".
      MailChimpField col = this.MakeUpdateable(table, "Email", "email",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);
      col.KeyName = "UK_" + table.Name;

      // ListId maps to the API name id, while this table's Id column maps to leid.
      col = this.MakeUpdateable(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);
      col.KeyName = "UK_" + table.Name;

      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      // EmailType keeps AddField's filterable and updatable defaults. Status, built the same way,
      // has IsUpdatable cleared explicitly.
      col = this.AddColumn(table, "EmailType", "email_type", MailChimpNativeType.Enum, FilterOperation.None, 10, false);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Html", Value = "html", Flag = true},
        new NamedValue { Name = "Text", Value = "text"}};


      col = this.AddColumn(table, "Status", "status",
        MailChimpNativeType.Enum, FilterOperation.Equal, 20, false);
      col.IsUpdatable = false;
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Subscribed", Value = "subscribed", Flag = true},
         new NamedValue { Name = "Unsubscribed", Value = "unsubscribed"},
        new NamedValue { Name = "Cleaned", Value = "cleaned"}};

      this.AddColumn(table, "CreatedDate", "timestamp",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "LastUpdate", "info_changed",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "IpSignup", "ip_signup",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "TimestampSignup", "timestamp_signup",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "IpOpt", "ip_opt",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "TimestampOpt", "timestamp_opt",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "MemberRating", "member_rating",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      this.AddColumn(table, "WebId", "web_id",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      this.AddColumn(table, "Language", "language",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      this.AddColumn(table, "IsGMonkey", "is_gmonkey",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);

      // Latitude and longitude under geo are writable because readOnly is false. The offsets and
      // timezone are read-only, and so are the clients columns.
      this.AddColumn(table, "Location_Latitude", "latitude", "geo",
        MailChimpNativeType.String, false, 100);
      this.AddColumn(table, "Location_Longitude", "longitude", "geo",
        MailChimpNativeType.String, false, 100);
      this.AddColumn(table, "Location_GMTOffset", "gmtoff", "geo",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Location_DSTOffset", "dstoff", "geo",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Location_Timezone", "timezone", "geo",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Clients_Name", "name", "clients",
        MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "Clients_IconUrl", "icon_url", "clients",
        MailChimpNativeType.String, true, 1000);

      //lists/merge-vars
      try
      {
        // Merge-field columns are added only when the detection behavior is not zero. Any
        // exception, whether from a request, a missing JSON member or an unknown field type, is
        // discarded here, so ListMembers keeps whatever columns existed before it.
        if (_mailChimpConnection.GetMergeFieldsBehavior() != 0)
          this.CreateListMergeFieldsCore(table);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Discovers per-list merge fields in three steps. It fetches a page of list ids, then fetches
    /// the merge fields of all those lists in one request, then reconciles same-named fields across
    /// lists according to the detection behavior. Each field that survives becomes a column nested
    /// under merges that is read-only and not searchable.
    /// </summary>
    private void CreateListMergeFieldsCore(Table table)
    {
      // The :apikey parameter is added with a null value; both requests refer to it by its index
      // through AddPlaceholder instead of writing a value themselves.
      ParameterCollection C2SParameters = new ParameterCollection();
      C2SParameters.Add(":apikey", DbType.String, null);

      ApiRequestConfig request = new ApiRequestConfig();
      // SupportLimit is set only on this first request, which asks for lists from start 0 with
      // limit 100; only the lists returned for that page are examined.
      request.SupportLimit = true;

      request.WriteStartObject();
      request.WritePropertyName("apikey");
      request.AddPlaceholder(C2SParameters.IndexOf(":apikey"), null, null);
      request.MethodUrl = "lists/list";
      request.WritePropertyName("start");
      request.WriteValue(0, DbType.Int32, null);
      request.WritePropertyName("limit");
      request.WriteValue(100, DbType.Int32, null);
      request.WriteEndObject();

      JToken result = _connection.SendRequest(request, C2SParameters);
      // Only each list's id is kept, collected in a JArray that becomes the id argument of the
      // merge-vars request.
      JArray lists = new JArray();
      foreach (var list in (JArray)result["data"])
        lists.Add(list["id"]);

      // With no lists there are no merge fields to add, so the table keeps its fixed columns and
      // no second request is sent.
      if (lists.Count == 0)
        return;

      request = new ApiRequestConfig();
      request.WriteStartObject();
      request.WritePropertyName("apikey");
      request.AddPlaceholder(C2SParameters.IndexOf(":apikey"), null, null);
      request.MethodUrl = "lists/merge-vars";
      request.WritePropertyName("id");
      // The whole id array is written as one value with DbType.Object, so a single request covers
      // every collected list.
      request.WriteValue(lists, DbType.Object, null);
      request.WriteEndObject();

      result = _connection.SendRequest(request, C2SParameters);

      // Merge fields with these tags are dropped. The check uses case-sensitive string equality,
      // so a tag is skipped only when it matches one of these spellings exactly.
      string[] standardMergeFields = new string[]
      {
        "INTERESTS", "UNSUB", "FORWARD", "REWARDS",
        "ARCHIVE", "USER_URL", "DATE",
        "EMAIL", "EMAIL_TYPE", "TO"
      };

      // allListFields holds one list of candidate fields per list in the response, in response
      // order. The comparison below depends on that order, because each list is compared only with
      // the lists after it.
      List<List<MailChimpField>> allListFields = new List<List<MailChimpField>>();
      //detect
      foreach (var list in (JArray)result["data"])
      {
        List<MailChimpField> listFields = new List<MailChimpField>();
        allListFields.Add(listFields);

        // Each merge field becomes a detached MailChimpField used only for comparison; the actual
        // column is built from it at the end.
        foreach (var mergeField in (JArray)list["merge_vars"])
        {
          if (standardMergeFields.Contains((string)mergeField["tag"]))
            continue;

          MailChimpField field = new MailChimpField();
          field.ApiName = (string)mergeField["tag"];
          // The Name is either the tag or the display name, depending on the connection setting.
          // Reconciliation matches fields by this Name, case-insensitively.
          if (_mailChimpConnection.GetUseMergeTagAsFieldName())
            field.Name = field.ApiName;
          else
            field.Name = (string)mergeField["name"];
          // IsAutoIncrement carries the merge field's req value, and reconciliation below may
          // clear it.
          field.IsAutoIncrement = (bool)mergeField["req"];
          // A missing, null or empty default becomes string.Empty, never null, so the default
          // comparison and the IsForeignKey test both see the same empty value.
          field.DefaultValue = (mergeField["default"] != null && !String.IsNullOrEmpty((string)mergeField["default"])) ? (string)mergeField["default"] : string.Empty;
          // IsForeignKey is set exactly when the field has a non-empty default. The Required, Show
          // and Public columns of ListMergeFields pair a default with this flag the same way.
          field.IsForeignKey = !String.IsNullOrEmpty(field.DefaultValue);
          MailChimpNativeType type = ParseMergeFieldType((string)mergeField["field_type"]);
          // Ordinal holds the native type as an int. The comparison treats a different Ordinal as
          // a type mismatch, and the final column is built by casting it back.
          field.Ordinal = (int)type;
          ((ColumnDefinition)field).DbType = ToDbType(type);

          // For example, field_type address gives Json, DbType String and Length 255, which the
          // next step raises to 2000. dropdown gives Enum with Length 50, and number gives Double
          // with no length set.
          if (field.DbType == DbType.String)
            ((ColumnDefinition)field).Length = type == MailChimpNativeType.Enum ? 50 : 255;
          if (type == MailChimpNativeType.Json)
            ((ColumnDefinition)field).Length = 2000;

          // An enum takes its choices verbatim as both Name and Value. Flag marks the choice equal
          // to the default, compared case-sensitively, so with an empty default no non-empty
          // choice is flagged.
          if (type == MailChimpNativeType.Enum)
          {
            field.IsIdentity = true;
            JArray enumValues = (JArray)mergeField["choices"];
            field.Columns = new NamedValue[enumValues.Count];
            for (int i = 0; i < enumValues.Count; i++)
              field.Columns[i] = new NamedValue
              {
                Name = (string)enumValues[i],
                Value = (string)enumValues[i],
                Flag = string.Equals((string)enumValues[i], field.DefaultValue)
              };
          }

          // Under JoinAll each field records the id of the list it came from. Matching fields from
          // other lists add their ids later, so the column ends up naming every list that defines
          // it.
          if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll)
            field.CustomFieldLists.Add((string)list["id"]);
          listFields.Add(field);
        }
      }

      // skippedFields gathers names dropped in any list; allFields gathers one field per accepted
      // name, in first-seen order.
      List<string> skippedFields = new List<string>();
      List<MailChimpField> allFields = new List<MailChimpField>();
      //compare
      for (int i = 0; i < allListFields.Count; i++)
      {
        foreach (var field in allListFields[i])
        {
          // Once a name is skipped, every later field of that name in any list is ignored; names
          // compare case-insensitively.
          if (skippedFields.Contains(field.Name, StringComparer.OrdinalIgnoreCase))
            continue;//field has been skipped previously

          // Each field is checked only against the lists after its own, because earlier lists were
          // already compared against it when they were processed.
          for (int j = i + 1; j < allListFields.Count; j++)
          {
            var nextListFields = allListFields[j];
            var nextField = nextListFields.FirstOrDefault(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase));
            if (nextField != null)
            {
              // Same-named fields conflict when their tags differ ignoring case, their types
              // differ, their defaults differ case-sensitively, or their choices differ. Choices
              // differ when one field has choices and the other has none, or when SequenceEqual,
              // using NamedValue's own equality, finds the two arrays unequal.
              bool betweenListsDiff =
                 !string.Equals(field.ApiName, nextField.ApiName, StringComparison.OrdinalIgnoreCase)
                   || !object.Equals(field.Ordinal, nextField.Ordinal)
                   || !string.Equals(field.DefaultValue, nextField.DefaultValue) || (field.Columns == null || nextField.Columns == null ? field.Columns != nextField.Columns : !field.Columns.SequenceEqual(nextField.Columns));

              // A definition conflict drops the name under every behavior, not only under
              // JoinCommon.
              if (betweenListsDiff)
              {
                skippedFields.Add(field.Name);
                break;
              }

              // Same definition, different req: JoinCommon drops the name, and any other behavior
              // keeps it but clears req on both copies. For example, FNAME required in list A and
              // optional in list B is dropped by JoinCommon and kept as optional by JoinAll.
              if (field.IsAutoIncrement != nextField.IsAutoIncrement)
              {
                if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
                {
                  skippedFields.Add(field.Name);
                  break;
                }
                else
                  field.IsAutoIncrement = nextField.IsAutoIncrement = false;
              }
            }
            else
            {
              // The name is absent from a later list. JoinCommon needs every list to have it, so
              // it is dropped; any other behavior keeps it but no longer treats it as required.
              if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
              {
                skippedFields.Add(field.Name);
                break;
              }
              else
                field.IsAutoIncrement = false;
            }
          }


          // A name skipped while comparing with later lists is not collected. The first accepted
          // occurrence is added; under JoinAll, a later occurrence only merges its list ids into
          // the first one and clears req on both when they disagree.
          if (!skippedFields.Contains(field.Name, StringComparer.OrdinalIgnoreCase))
          {
            var found = allFields.FirstOrDefault(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
              // A field first met in any list after the first is missing from the earlier lists, so
              // it is made optional here.
              if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll && i > 0)
                field.IsAutoIncrement = false;
              allFields.Add(field);
            }
            else if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinAll)
            {
              found.CustomFieldLists.AddRange(field.CustomFieldLists);
              if (found.IsAutoIncrement != field.IsAutoIncrement)
                found.IsAutoIncrement = field.IsAutoIncrement = false;
            }
          }
        }

        // JoinCommon stops after the first list. Its fields, already checked against every later
        // list, are the only candidates, since a name missing from the first list cannot be common
        // to all lists.
        if (_mailChimpConnection.GetMergeFieldsBehavior() == MergeFieldsDetectionBehavior.JoinCommon)
          break;
      }

      // A field becomes a column only if its name is not skipped, table.HasTable is false for its
      // name, and no other collected field shares its tag, ignoring case. For example, with
      // display names as column names, tag CITY named City in one list and Town in another yields
      // two fields under JoinAll with one tag, so neither becomes a column.
      foreach (var field in allFields)
        if (!skippedFields.Contains(field.Name, StringComparer.OrdinalIgnoreCase) && !table.HasTable(field.Name))
          if (!allFields.Exists(f => string.Equals(f.ApiName, field.ApiName, StringComparison.OrdinalIgnoreCase) && !object.ReferenceEquals(f, field)))
          {
            // The column is nested under merges and rebuilt from the detached field, with its type
            // restored from Ordinal. The parent overload with readOnly false first makes it
            // filterable and updatable. It is then forced read-only and unsearchable, and the req,
            // default, choices and list ids are copied over.
            MailChimpField column = this.AddColumn(table, field.Name, field.ApiName, "merges", (MailChimpNativeType)field.Ordinal, false, field.Length);
            column.IsReadOnly = true;
            column.IsSearchable = false;
            column.IsAutoIncrement = field.IsAutoIncrement;
            column.IsForeignKey = field.IsForeignKey;
            column.DefaultValue = field.DefaultValue;
            column.Columns = field.Columns;
            column.CustomFieldLists.AddRange(field.CustomFieldLists);
          }
    }

    /// <summary>
    /// Maps a merge field's field_type, lower-cased invariantly, to a native type. birthday stays a
    /// string while date becomes Date, and address becomes Json. Any other type throws
    /// ArgumentException during detection, before any merge column is added, so the catch in
    /// CreateListMembers leaves the table with no merge fields.
    /// </summary>
    private MailChimpNativeType ParseMergeFieldType(string fieldType)
    {
      switch (fieldType.ToLowerInvariant())
      {
        case "text":
        case "phone":
        case "url":
        case "imageurl":
        case "zip":
        case "birthday":
          return MailChimpNativeType.String;
        case "address":
          return MailChimpNativeType.Json;
        case "radio":
        case "dropdown":
          return MailChimpNativeType.Enum;
        case "number":
          return MailChimpNativeType.Double;
        case "date":
          return MailChimpNativeType.Date;
        default:
          throw new ArgumentException(String.Format("Invalid merge field type '{0}'.", fieldType));
      }
    }

    /// <summary>
    /// ListMergeFields describes merge fields as rows keyed by ListId and Tag. Both key columns get
    /// IsFilterable back after the core's key branch cleared it, and both carry IsAutoIncrement
    /// like MakeUpdateable columns. Tag is also made updatable again.
    /// </summary>
    private void CreateListMergeFields(Table table)
    {
      MailChimpField col = this.AddColumn(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, true);
      col.IsAutoIncrement = true;
      col.IsFilterable = true;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "Tag", "tag",
        MailChimpNativeType.String, FilterOperation.None, 10, true);
      col.IsAutoIncrement = true;
      col.IsFilterable = true;
      col.IsUpdatable = true;

      this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      // Type lists the same eleven field_type values that ParseMergeFieldType accepts; it is
      // neither updatable nor indexed.
      col = this.AddColumn(table, "Type", "field_type",
        MailChimpNativeType.Enum, FilterOperation.Equal, 20, false);
      col.IsUpdatable = false;
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Text", Value = "text", Flag = true},
        new NamedValue { Name = "Number", Value = "number"},
        new NamedValue { Name = "Radio", Value = "radio"},
        new NamedValue { Name = "Dropdown", Value = "dropdown"},
        new NamedValue { Name = "Date", Value = "date"},
        new NamedValue { Name = "Address", Value = "address"},
        new NamedValue { Name = "Phone", Value = "phone"},
        new NamedValue { Name = "Url", Value = "url"},
        new NamedValue { Name = "Imageurl", Value = "imageurl"},
        new NamedValue { Name = "Zip", Value = "zip"},
        new NamedValue { Name = "Birthday", Value = "birthday"}};
      col.IsIndexed = false;

      // Required, Show and Public each pair a default with IsForeignKey true. The defaults are the
      // strings "false" and "true", not Boolean values.
      col = this.AddColumn(table, "Required", "req",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col.DefaultValue = "false";
      col.IsForeignKey = true;

      col = this.AddColumn(table, "Show", "show",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col.DefaultValue = "true";
      col.IsForeignKey = true;

      col = this.AddColumn(table, "Public", "public",
        MailChimpNativeType.Boolean, FilterOperation.None, 100, false);
      col.DefaultValue = "true";
      col.IsForeignKey = true;

      // The remaining columns use the seven-argument overload with primaryKey false, so they keep
      // AddField's filterable and updatable defaults; Choices allows 255 characters.
      this.AddColumn(table, "Default", "default",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      this.AddColumn(table, "Order", "order",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      this.AddColumn(table, "HelpText", "helptext",
        MailChimpNativeType.String, FilterOperation.None, 100, false);
      this.AddColumn(table, "Choices", "choices",
        MailChimpNativeType.String, FilterOperation.None, 255, false);
    }

    /// <summary>
    /// SavedSegments is keyed by a Long Id and links to Lists through ListId. Name, ListId, Match
    /// and Conditions come from MakeUpdateable, and only ListId passes updateable false.
    /// </summary>
    private void CreateSavedSegments(Table table)
    {
      this.AddColumn(table, "Id", "id",
        MailChimpNativeType.Long, FilterOperation.None, -1, true);
      this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      MailChimpField col = this.MakeUpdateable(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      // Match is an updatable enum whose first choice, all, carries the Flag.
      col = this.MakeUpdateable(table, "Match", "match",
        MailChimpNativeType.Enum, FilterOperation.None, 10, true);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "All", Value = "all", Flag = true},
        new NamedValue { Name = "Any", Value = "any"}};

      // Conditions and the read-only segment Text both allow 8000 characters.
      this.MakeUpdateable(table, "Conditions", "conditions",
        MailChimpNativeType.String, FilterOperation.None, 8000, true);
      this.AddColumn(table, "Text", "segment_text",
        MailChimpNativeType.String, FilterOperation.None, 8000);
      this.AddColumn(table, "CreatedDate", "created_date",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "LastUpdate", "last_update",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
    }

    /// <summary>
    /// Same key and Lists link as SavedSegments. Only Name is updatable; the count and the three
    /// dates are read-only.
    /// </summary>
    private void CreateStaticSegments(Table table)
    {
      this.AddColumn(table, "Id", "id",
        MailChimpNativeType.Long, FilterOperation.None, -1, true);
      this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      MailChimpField col = this.MakeUpdateable(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "MemberCount", "member_count",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      this.AddColumn(table, "CreatedDate", "created_date",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "LastUpdate", "last_update",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
      this.AddColumn(table, "LastReset", "last_reset",
        MailChimpNativeType.DateTime, FilterOperation.None, 100);
    }

    /// <summary>
    /// InterestGroupings is keyed by a Long Id, is the master of InterestGroups through GroupingId,
    /// and is the detail of Lists.
    /// </summary>
    private void CreateInterestGroupings(Table table)
    {
      MailChimpField id = this.AddColumn(table, "Id", "id",
        MailChimpNativeType.Long, FilterOperation.None, -1, true);

      ForeignKeyInfo detail = table.AddIndex("InterestGroups");
      detail.ReferencedTable = id;
      detail.ParentColumn = "InterestGroups";
      detail.ReferencedColumn = "GroupingId";

      MailChimpField col = this.MakeUpdateable(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100, true);
      // Type maps to form_field and is an enum of four choices, with checkboxes flagged first.
      col = this.AddColumn(table, "Type", "form_field",
        MailChimpNativeType.Enum, FilterOperation.None, 20, false);

      col.Columns = new NamedValue[] {
        new NamedValue { Name = "CheckBoxes", Value = "checkboxes", Flag = true},
         new NamedValue { Name = "Hidden", Value = "hidden"},
        new NamedValue { Name = "DropDown", Value = "dropdown"},
        new NamedValue { Name = "Radio", Value = "radio"}};

      col = this.AddColumn(table, "GroupsCount", "groups_count",
        MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    /// <summary>
    /// InterestGroups is keyed by GroupingId and Name together. Both come from MakeUpdateable,
    /// which calls the core with primaryKey false, so setting IsPrimaryKey afterwards skips the
    /// core's key branch. IsFilterable stays at AddField's default, IsIndexed is already false, and
    /// IsUpdatable is cleared by hand.
    /// </summary>
    private void CreateInterestGroups(Table table)
    {
      MailChimpField groupingId = this.MakeUpdateable(table, "GroupingId", "grouping_id",
        MailChimpNativeType.Long, FilterOperation.Equal, 100, true);
      groupingId.IsPrimaryKey = true;
      groupingId.IsUpdatable = false;

      ForeignKeyInfo masterTable = table.AddUniqueKey("InterestGroupings");
      masterTable.ReferencedTable = groupingId;
      masterTable.ParentColumn = "InterestGroupings";
      masterTable.ReferencedColumn = "Id";

      MailChimpField name = this.MakeUpdateable(table, "Name", "name",
      MailChimpNativeType.String, FilterOperation.None, 100, true);
      name.IsUpdatable = false;
      name.IsPrimaryKey = true;

      // ListId links each group to Lists.Id, alongside its link to InterestGroupings.
      MailChimpField col = this.MakeUpdateable(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100, false);
      masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "Bit", "bit",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "DisplayOrder", "display_order",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "Subscribers", "subscribers",
        MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    /// <summary>
    /// Lists is the master of twelve tables through their ListId columns, and each of those tables
    /// declares the matching AddUniqueKey("Lists") entry. None of its own columns is updatable, and
    /// its counters and rates are read as Double from the nested stats object.
    /// </summary>
    private void CreateLists(Table table)
    {
      MailChimpField listId = this.AddColumn(table, "Id", "id",
        MailChimpNativeType.String, FilterOperation.None, 100, true);

      ForeignKeyInfo detail = table.AddIndex("Campaigns");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "Campaigns";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("ABTestingCampaigns");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "ABTestingCampaigns";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("ListMembers");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "ListMembers";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("SavedSegments");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "SavedSegments";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("StaticSegments");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "StaticSegments";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("InterestGroupings");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "InterestGroupings";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("InterestGroups");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "InterestGroups";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("Conversations");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "Conversations";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("ListMergeFields");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "ListMergeFields";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("Locations");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "Locations";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("VIPs");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "VIPs";
      detail.ReferencedColumn = "ListId";

      detail = table.AddIndex("ClickedMembers");
      detail.ReferencedTable = listId;
      detail.ParentColumn = "ClickedMembers";
      detail.ReferencedColumn = "ListId";

      this.AddColumn(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 100);
      // WebId and CreatedDate are marked nullable; CreatedDate also accepts a range filter.
      MailChimpField col = this.AddColumn(table, "WebId", "web_id",
        MailChimpNativeType.Long, FilterOperation.None, 100);
      col.IsNullable = true;
      col = this.AddColumn(table, "CreatedDate", "date_created",
        MailChimpNativeType.DateTime, FilterOperation.GreaterThan | FilterOperation.LessThan, 100);
      col.IsNullable = true;
      this.AddColumn(table, "EmailTypeOption", "email_type_option",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);
      this.AddColumn(table, "UseAwesomebar", "use_awesomebar",
        MailChimpNativeType.Boolean, FilterOperation.None, 100);
      this.AddColumn(table, "DefaultFromName", "default_from_name",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "DefaultFromEmail", "default_from_email",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "DefaultSubject", "default_subject",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "DefaultLanguage", "default_language",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "ListRating", "list_rating", MailChimpNativeType.Double, FilterOperation.None, 100);
      this.AddColumn(table, "SubscribeUrlShort", "subscribe_url_short",
        MailChimpNativeType.String, FilterOperation.None, 1000);
      this.AddColumn(table, "SubscribeUrlLong", "subscribe_url_long",
        MailChimpNativeType.String, FilterOperation.None, 1000);
      this.AddColumn(table, "BeamerAddress", "beamer_address", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Visibility", "visibility", MailChimpNativeType.String, FilterOperation.None, 100);

      // Every stats column is read-only and Double, including the plain counts.
      this.AddColumn(table, "Stats_MemberCount", "member_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_UnsubscribeCount", "unsubscribe_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_CleanedCount", "cleaned_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_MemberCountSinceSend", "member_count_since_send", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_UnsubscribeCountSinceSend", "unsubscribe_count_since_send", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_CleanedCountSinceSend", "cleaned_count_since_send", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_CampaignCount", "campaign_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_GroupingCount", "grouping_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_GroupCount", "group_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_MergeVarCount", "merge_var_count", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_AvgSubRate", "avg_sub_rate", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_AvgUnsubRate", "avg_unsub_rate", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_TargetSubRate", "target_sub_rate", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_OpenRate", "open_rate", "stats",
        MailChimpNativeType.Double, true, 100);
      this.AddColumn(table, "Stats_ClickRate", "click_rate", "stats",
        MailChimpNativeType.Double, true, 100);
    }

    /// <summary>
    /// Templates is keyed by a Long Id. It is the master of Campaigns and ABTestingCampaigns
    /// through TemplateId and the detail of Folders through FolderId. Only Name is updatable,
    /// limited to 50 characters.
    /// </summary>
    private void CreateTemplates(Table table)
    {
      MailChimpField templateId = AddColumn(table, "Id", "id",
        MailChimpNativeType.Long, FilterOperation.None, -1, true);

      ForeignKeyInfo detail = table.AddIndex("Campaigns");
      detail.ReferencedTable = templateId;
      detail.ParentColumn = "Campaigns";
      detail.ReferencedColumn = "TemplateId";

      detail = table.AddIndex("ABTestingCampaigns");
      detail.ReferencedTable = templateId;
      detail.ParentColumn = "ABTestingCampaigns";
      detail.ReferencedColumn = "TemplateId";

      this.MakeUpdateable(table, "Name", "name",
        MailChimpNativeType.String, FilterOperation.None, 50, true);
      MailChimpField col = this.AddColumn(table, "Type", "type",
        MailChimpNativeType.Enum, FilterOperation.Equal, 10);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "User", Value = "user", Flag = true},
         new NamedValue { Name = "Gallery", Value = "gallery"},
        new NamedValue { Name = "Base", Value = "base"}};

      col = this.AddColumn(table, "Layout", "layout", MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "Category", "category", MailChimpNativeType.String, FilterOperation.Equal, 100);
      col = this.AddColumn(table, "PreviewImage", "preview_image", MailChimpNativeType.String, FilterOperation.None, 4000);
      col = this.AddColumn(table, "CreatedDate", "date_created", MailChimpNativeType.DateTime, FilterOperation.None, 100);
      col = this.AddColumn(table, "Active", "active", MailChimpNativeType.Boolean, FilterOperation.None, 100);
      col = this.AddColumn(table, "EditSource", "edit_source", MailChimpNativeType.Boolean, FilterOperation.None, 100);
      // FolderId is searchable by Equal and keeps AddField's filterable and updatable defaults.
      col = this.AddColumn(table, "FolderId", "folder_id",
        MailChimpNativeType.Long, FilterOperation.Equal, 100, false);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Folders");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Folders";
      masterTable.ReferencedColumn = "Id";

      // Html gets int.MaxValue as its Length, like the campaign content bodies.
      col = this.AddColumn(table, "Html", "html", MailChimpNativeType.String, FilterOperation.None, int.MaxValue, false);
    }

    /// <summary>
    /// Locations has a two-column primary key, ListId and CountryCode. Both are set by hand on
    /// six-argument columns, so they skip the core's key branch, and both are marked unindexed.
    /// ListId is still searchable by Equal.
    /// </summary>
    private void CreateLocations(Table table)
    {
      MailChimpField col = this.AddColumn(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      col.IsIndexed = false;
      col.IsPrimaryKey = true;

      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "CountryCode", "cc",
        MailChimpNativeType.String, FilterOperation.None, 100);
      col.IsIndexed = false;
      col.IsPrimaryKey = true;


      this.AddColumn(table, "Country", "country",
        MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Percent", "percent",
        MailChimpNativeType.Double, FilterOperation.None, 100);
      this.AddColumn(table, "Total", "total",
        MailChimpNativeType.Double, FilterOperation.None, 100);
    }

    /// <summary>
    /// Clients rows belong to a list through ListId, which is searchable by Equal but is not a key.
    /// Percent and TotalMembers are kept as strings.
    /// </summary>
    private void CreateClients(Table table)
    {
      MailChimpField col = this.AddColumn(table, "ListId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      col.IsIndexed = false;

      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      // Type is an enum of desktop and mobile, with desktop flagged.
      col = this.AddColumn(table, "Type", "type",
        MailChimpNativeType.Enum, FilterOperation.None, 10);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Desktop", Value = "desktop", Flag = true},
         new NamedValue { Name = "Mobile", Value = "mobile"}};

      this.AddColumn(table, "Name", "client", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Icon", "icon", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Percent", "percent", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "TotalMembers", "members", MailChimpNativeType.String, FilterOperation.None, 100);
    }

    /// <summary>
    /// Conversations is keyed by unique_id, is the master of ConversationMessages, and is the
    /// detail of Campaigns and Lists. last_message repeats top-level API names such as from_label
    /// and subject; the parent name and the LastMessage_ prefix keep them distinct.
    /// </summary>
    private void CreateConversations(Table table)
    {
      MailChimpField id = this.AddColumn(table, "Id", "unique_id", MailChimpNativeType.String, FilterOperation.None, 100, true);
      ForeignKeyInfo detail = table.AddIndex("ConversationMessages");
      detail.ReferencedTable = id;
      detail.ParentColumn = "ConversationMessages";
      detail.ReferencedColumn = "ConversationId";

      this.AddColumn(table, "MessageCount", "message_count", MailChimpNativeType.Long, FilterOperation.None, 100);
      MailChimpField col = this.AddColumn(table, "CampaignId", "campaign_id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "ListId", "list_id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "UnreadMessages", "unread_messages", MailChimpNativeType.Long, FilterOperation.None, 100);
      this.AddColumn(table, "FromLabel", "from_label", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "FromEmail", "from_email", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Subject", "subject", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Timestamp", "timestamp", 
        MailChimpNativeType.DateTime, FilterOperation.None, 100);

      this.AddColumn(table, "LastMessage_FromLabel", "from_label", "last_message", MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "LastMessage_FromEmail", "from_email", "last_message", MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "LastMessage_Subject", "subject", "last_message", MailChimpNativeType.String, true, 100);
      this.AddColumn(table, "LastMessage_Message", "message", "last_message", MailChimpNativeType.String, true, 8000);
      this.AddColumn(table, "LastMessage_Read", "read", "last_message", MailChimpNativeType.Boolean, true, 100);
      this.AddColumn(table, "LastMessage_Timestamp", "timestamp", "last_message", MailChimpNativeType.DateTime, true, 100);
    }

    /// <summary>
    /// None of these columns is marked as a primary key. ConversationId maps to id, is searchable
    /// by Equal, and links each message to Conversations.Id.
    /// </summary>
    private void CreateConversationMessages(Table table)
    {
      MailChimpField col = this.AddColumn(table, "ConversationId", "id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      col.IsIndexed = false;
      col.SupportedFilterOperation = FilterOperation.Equal;

      ForeignKeyInfo masterTable = table.AddUniqueKey("Conversations");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Conversations";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "FromLabel", "from_label", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "FromEmail", "from_email", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Subject", "subject", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 8000);
      this.AddColumn(table, "Read", "read", MailChimpNativeType.Boolean, FilterOperation.None, 100);
      this.AddColumn(table, "Timestamp", "timestamp",
         MailChimpNativeType.DateTime, FilterOperation.None, 100);
    }

    /// <summary>
    /// VIPs rows link to Lists through ListId, which is searchable by Equal and unindexed. Every
    /// other column is read-only.
    /// </summary>
    private void CreateVIPs(Table table)
    {
      MailChimpField col = this.AddColumn(table, "ListId", "list_id",
        MailChimpNativeType.String, FilterOperation.Equal, 100);
      col.IsIndexed = false;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "ListName", "list_name", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "Email", "email", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "FName", "fname", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "LName", "lname", MailChimpNativeType.String, FilterOperation.None, 100);
      this.AddColumn(table, "MemberRating", "member_rating", MailChimpNativeType.Long, FilterOperation.None, 100);
      this.AddColumn(table, "MemberSince", "member_since", MailChimpNativeType.DateTime, FilterOperation.None, 100);
    }

    /// <summary>
    /// Shared by Images and Files, so both tables get the same columns. Id is a Long key searchable
    /// by Equal; CreatedDate and Size are nullable, and Full and Thumbnail allow 4000 characters.
    /// </summary>
    private void CreateFiles(Table table)
    {
      MailChimpField col = this.AddColumn(table, "Id", "id", MailChimpNativeType.Long,
        FilterOperation.Equal, -1, true);
      col = this.AddColumn(table, "Name", "name", MailChimpNativeType.String, FilterOperation.None, 100);
      col = this.AddColumn(table, "CreatedDate", "time", MailChimpNativeType.DateTime, FilterOperation.None, 100);
      col.IsNullable = true;
      col = this.AddColumn(table, "Size", "size", MailChimpNativeType.Long, FilterOperation.None, 100); col.IsNullable = true;
      col = this.AddColumn(table, "Full", "full", MailChimpNativeType.String, FilterOperation.None, 4000);
      col = this.AddColumn(table, "Thumbnail", "thumb", MailChimpNativeType.String, FilterOperation.None, 4000);
    }

    /// <summary>
    /// SentTo, Opened and BounceMessages share a shape. CampaignId is searchable by Equal and links
    /// to Campaigns.Id. Email and ListMemberId are read from the nested member object, and only
    /// ListMemberId is indexed and linked to ListMembers.Id.
    /// </summary>
    private void CreateSentTo(Table table)
    {
      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String, FilterOperation.Equal, 100);
      col.IsIndexed = false;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table,
        "Email", "email", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = false;

      col = this.AddColumn(table,
        "ListMemberId", "leid", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = true;
      masterTable = table.AddUniqueKey("ListMembers");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "ListMembers";
      masterTable.ReferencedColumn = "Id";

      // Status is searchable by Equal. Neither Status nor SplitGroup sets Flag on any of its
      // choices.
      col = this.AddColumn(table, "Status", "status",
        MailChimpNativeType.Enum, FilterOperation.Equal, 100);
      col.IsIndexed = false;
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "Sent", Value = "sent"},
         new NamedValue { Name = "Hard", Value = "hard"},
        new NamedValue { Name = "Soft", Value = "soft"}};

      col = this.AddColumn(table, "SplitGroup", "absplit_group",
        MailChimpNativeType.Enum, FilterOperation.None, 100);
      col.Columns = new NamedValue[] {
        new NamedValue { Name = "A", Value = "a"},
        new NamedValue { Name = "B", Value = "b"},
        new NamedValue { Name = "Winner", Value = "winner"}};
      this.AddColumn(table, "TimezoneGroup", "tz_group",
        MailChimpNativeType.String, FilterOperation.None, 100);
    }

    /// <summary>
    /// The key columns match SentTo, plus a read-only Opens count.
    /// </summary>
    private void CreateOpened(Table table)
    {
      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equal, 100);
      col.IsIndexed = false;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table,
        "Email", "email", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = false;

      col = this.AddColumn(table,
        "ListMemberId", "leid", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = true;

      masterTable = table.AddUniqueKey("ListMembers");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "ListMembers";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "Opens", "opens", MailChimpNativeType.Long, FilterOperation.None, 100);
    }

    /// <summary>
    /// Here Email and ListMemberId are top-level rather than nested under member. They use the
    /// seven-argument overload, so they keep AddField's filterable and updatable defaults.
    /// </summary>
    private void CreateNotOpened(Table table)
    {
      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equal, 100);
      col.IsIndexed = false;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "Email", "email", MailChimpNativeType.String,
        FilterOperation.None, 100, false);
      col.IsIndexed = false;

      col = this.AddColumn(table, "ListMemberId", "leid", MailChimpNativeType.String,
        FilterOperation.None, 100, false);
      col.IsIndexed = true;

      masterTable = table.AddUniqueKey("ListMembers");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "ListMembers";
      masterTable.ReferencedColumn = "Id";
    }

    /// <summary>
    /// The key columns match SentTo. Date is a Date rather than a DateTime, and it accepts only
    /// GreaterOrEqual as a filter.
    /// </summary>
    private void CreateBounceMessages(Table table)
    {
      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equal, 100);
      col.IsIndexed = false;
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table,
        "Email", "email", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = false;

      col = this.AddColumn(table,
        "ListMemberId", "leid", "member", MailChimpNativeType.String, true, 100);
      col.IsIndexed = true;

      masterTable = table.AddUniqueKey("ListMembers");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "ListMembers";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "Date", "date", MailChimpNativeType.Date,
        FilterOperation.GreaterOrEqual, 100);
      this.AddColumn(table, "Message", "message", MailChimpNativeType.String, FilterOperation.None, 4000);
    }

    /// <summary>
    /// Clicked is keyed by LinkId, is the master of ClickedMembers, and is the detail of Campaigns.
    /// The statistics columns use the seven-argument overload, so they keep AddField's filterable
    /// and updatable defaults.
    /// </summary>
    private void CreateClicked(Table table)
    {
      MailChimpField linkId = this.AddColumn(table, "LinkId", "id", MailChimpNativeType.String,
        FilterOperation.None, 100, true);
      ForeignKeyInfo detail = table.AddIndex("ClickedMembers");
      detail.ReferencedTable = linkId;
      detail.ParentColumn = "ClickedMembers";
      detail.ReferencedColumn = "LinkId";

      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String,
        FilterOperation.Equal, 100, false);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "Url", "url", MailChimpNativeType.String, FilterOperation.None, 255, false);
      this.AddColumn(table, "TotalClicks", "total_clicks", MailChimpNativeType.Long, FilterOperation.None, 100, false);
      this.AddColumn(table, "ClickPercentage", "click_percentage", MailChimpNativeType.Double, FilterOperation.None, 100, false);
      this.AddColumn(table, "UniqueClicks", "unique_clicks", MailChimpNativeType.Long, FilterOperation.None, 100, false);
      this.AddColumn(table, "UniqueClickPercentage", "unique_click_percentage", MailChimpNativeType.Double, FilterOperation.None, 100, false);
      this.AddColumn(table, "LastClick", "last_click", MailChimpNativeType.DateTime, FilterOperation.None, 100, false);
    }

    /// <summary>
    /// ClickedMembers has a two-column primary key, LinkId and Email. It links to Clicked through
    /// LinkId, where the referenced column is LinkId rather than Id, and to Campaigns and Lists.
    /// </summary>
    private void CreateClickedMembers(Table table)
    {
      MailChimpField linkId = this.AddColumn(table, "LinkId", "id", MailChimpNativeType.String,
        FilterOperation.None, 100, true);
      ForeignKeyInfo masterTable = table.AddUniqueKey("Clicked");
      masterTable.ReferencedTable = linkId;
      masterTable.ParentColumn = "Clicked";
      masterTable.ReferencedColumn = "LinkId";

      this.AddColumn(table, "Email", "email_address", MailChimpNativeType.String,
        FilterOperation.None, 100, true);

      MailChimpField col = this.AddColumn(table, "CampaignId", "id", MailChimpNativeType.String,
       FilterOperation.Equal, 100, false);
      masterTable = table.AddUniqueKey("Campaigns");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Campaigns";
      masterTable.ReferencedColumn = "Id";

      col = this.AddColumn(table, "ListId", "list_id", MailChimpNativeType.String,
        FilterOperation.None, 100, false);
      masterTable = table.AddUniqueKey("Lists");
      masterTable.ReferencedTable = col;
      masterTable.ParentColumn = "Lists";
      masterTable.ReferencedColumn = "Id";

      this.AddColumn(table, "TotalClicks", "clicks", MailChimpNativeType.Long,
        FilterOperation.None, 100, false);
    }


    /// <summary>
    /// Builds a column through the core overload with primaryKey false, then marks it
    /// IsAutoIncrement, unindexed, and updatable unless updateable is false. IsFilterable is left
    /// as AddField set it. Callers that want the column indexed or keyed set IsIndexed or
    /// IsPrimaryKey afterwards, as Campaigns and InterestGroups do.
    /// </summary>
    private MailChimpField MakeUpdateable(Table table, string propertyName, string apiName,
      MailChimpNativeType type, FilterOperation filterOperation = FilterOperation.None,
      int length = 100, bool updateable = true)
    {
      MailChimpField col = this.AddColumn(table, propertyName, apiName, type, filterOperation, length, false);
      col.IsAutoIncrement = true;
      col.IsIndexed = false;
      col.IsUpdatable = updateable;
      return col;
    }

    /// <summary>
    /// Read-only top-level column: clears IsFilterable and IsUpdatable after the core overload. A
    /// call with exactly six arguments binds here, because C# prefers the overload that needs no
    /// omitted optional parameter. Adding a seventh primaryKey argument, even false, selects the
    /// core overload instead and leaves both flags untouched.
    /// </summary>
    private MailChimpField AddColumn(Table table, string propertyName, string apiName,
      MailChimpNativeType type, FilterOperation filterOperation = FilterOperation.None, int length = 100)
    {
      MailChimpField col = this.AddColumn(table, propertyName, apiName, type,
        filterOperation, length, false);
      col.IsFilterable = false;
      col.IsUpdatable = false;
      return col;
    }

    /// <summary>
    /// Core builder that every other helper calls. It stores the native type in Ordinal and derives
    /// DbType from it, marks enums through IsIdentity, and applies Length only to string-typed
    /// columns, which are String, Json and Enum. It makes a column searchable only when
    /// filterOperation is not zero.
    /// </summary>
    private MailChimpField AddColumn(Table table, string propertyName, string apiName,
      MailChimpNativeType type, FilterOperation filterOperation = FilterOperation.None,
      int length = 100, bool primaryKey = false)
    {

      // AddField's result is cast to MailChimpField, so every helper depends on the table
      // producing fields of that type.
      MailChimpField col = (MailChimpField)table.AddField(propertyName);
      col.ApiName = apiName;

      col.Ordinal = (int)type;
      ((ColumnDefinition)col).DbType = ToDbType(type);

      col.IsIdentity = (type == MailChimpNativeType.Enum);
      // A primary key is taken out of indexing, filtering and updating. It can still be searchable
      // when an operation is passed, as the Campaigns Id is.
      if (primaryKey)
      {
        col.IsPrimaryKey = true;
        col.IsIndexed = false;
        col.IsFilterable = false;
        col.IsUpdatable = false;
      }

      // For example, length -1 on a Long Id is ignored, while int.MaxValue on a String column
      // becomes its Length.
      if (col.DbType == DbType.String)
        ((ColumnDefinition)col).Length = length;

      // The operation is stored exactly as given, so combined flags such as GreaterThan | LessThan
      // remain a single value.
      if (filterOperation != 0)
      {
        col.IsSearchable = true;
        col.SupportedFilterOperation = filterOperation;
      }

      return col;
    }

    /// <summary>
    /// Column read from a member of the nested JSON object named parentName. readOnly sets
    /// IsFilterable and IsUpdatable together, and FilterOperation.None is passed to the core.
    /// Merge-field columns built here then clear IsSearchable themselves.
    /// </summary>
    private MailChimpField AddColumn(Table table, string propertyName, string apiName,
      string parentName, MailChimpNativeType type, bool readOnly = false, int length = 100)
    {
      MailChimpField col = this.AddColumn(table, propertyName, apiName, type,
         FilterOperation.None, length, false);
      col.ParentFieldName = parentName;
      col.IsFilterable = !readOnly;
      col.IsUpdatable = !readOnly;
      return col;
    }

    /// <summary>
    /// Maps a native type to its ADO.NET DbType. Json and Enum both become String, which is why
    /// they receive a Length in the core builder, and any unlisted type throws
    /// NotSupportedException naming it.
    /// </summary>
    internal static DbType ToDbType(MailChimpNativeType value)
    {
      switch (value)
      {
        case MailChimpNativeType.Boolean:
          return DbType.Boolean;
        case MailChimpNativeType.String:
        case MailChimpNativeType.Json:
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
          throw new NotSupportedException(value.ToString());
      }
    }
  }
}

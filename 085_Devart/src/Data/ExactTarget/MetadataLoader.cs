/*
 * Builds table and column metadata for the SOAP partner API. PopulateObjects registers a fixed set
 * of object types that also appear as complex types in ExactTargetWsdl.Metadata, marking some as
 * retrieve-only. With admin settings it also adds one table per data extension, found by a paged
 * Retrieve call. PopulateObject later fills one table's columns in one of two ways: from the
 * Describe response with hard-coded exclusion, type, length, editability and relation rules
 * (LoadStandardTable), or from DataExtensionField records filtered by the table's CustomerKey
 * (LoadSpecialTable). Both paged loops send a first envelope and then follow the returned
 * RequestID while the status is MoreDataAvailable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Devart.Data;


namespace Devart.Data.ExactTarget
{

  /// <summary>
  /// Schema cache for the service. It shares the connection and settings given at construction with
  /// every load step; the base cache holds the registered tables.
  /// </summary>
  internal sealed class MetadataLoader : SchemaObjectCache
  {
    /// <summary>
    /// XML namespace for every element looked up in service responses. Elements in any other
    /// namespace are not matched, so lookups return null or find nothing.
    /// </summary>
    private static readonly XNamespace enterpriseNs = "http://exacttarget.com/wsdl/partnerAPI";

    /// <summary>
    /// The name mapper goes to the base cache. The connection supplies DataSourceName, envelope
    /// sending, continuation and Describe calls, and the settings supply the IsAdmin flag read in
    /// PopulateObjects.
    /// </summary>
    internal MetadataLoader(ExactTargetConnection connection, INameMapper command, IExactTargetSettings settings)
      : base (command)
    {
      this._settings = settings;
      this._connection = connection;
    }

    /// <summary>
    /// Creates the table definition.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      // Each definition carries a reference to this loader. The casts of cached tables to
      // ExactTargetTable throughout this class depend on tables being of this type.
      return new ExactTargetTable(this);
    }

    /// <summary>
    /// Registers the available objects.
    /// </summary>
    override protected void PopulateObjects()
    {
      // Object types exposed with full model settings; AccountUser and SubscriberList are narrowed
      // further below.
      List<String> objectsNames = new List<String>();
      objectsNames.Add("ContentArea");
      objectsNames.Add("Email");
      objectsNames.Add("EmailSendDefinition");
      objectsNames.Add("List");
      objectsNames.Add("QueryDefinition");
      objectsNames.Add("SendClassification");
      objectsNames.Add("SenderProfile");
      objectsNames.Add("Subscriber");
      objectsNames.Add("SubscriberList");
      objectsNames.Add("SuppressionListDefinition");
      objectsNames.Add("TriggeredSendDefinition");
      objectsNames.Add("AccountUser");

      // Object types exposed for reading only: sort, update and insert are switched off for these
      // below.
      List<String> retriveOnlyObjectsNames = new List<String>();
      retriveOnlyObjectsNames.Add("Account");
      retriveOnlyObjectsNames.Add("BusinessUnit");
      retriveOnlyObjectsNames.Add("ReplyMailManagementConfiguration");
      retriveOnlyObjectsNames.Add("FilterDefinition");
      retriveOnlyObjectsNames.Add("ImportDefinition");
      retriveOnlyObjectsNames.Add("Portfolio");
      retriveOnlyObjectsNames.Add("Send");
      retriveOnlyObjectsNames.Add("OpenEvent");
      retriveOnlyObjectsNames.Add("ClickEvent");
      retriveOnlyObjectsNames.Add("BounceEvent");
      retriveOnlyObjectsNames.Add("SMSMOEvent");
      retriveOnlyObjectsNames.Add("SMSMTEvent");
      retriveOnlyObjectsNames.Add("UnsubEvent");
      retriveOnlyObjectsNames.Add("SurveyEvent");
      retriveOnlyObjectsNames.Add("ForwardedEmailEvent");
      retriveOnlyObjectsNames.Add("ForwardedEmailOptInEvent");
      retriveOnlyObjectsNames.Add("SentEvent");
      retriveOnlyObjectsNames.Add("NotSentEvent");
      retriveOnlyObjectsNames.Add("DataExtension");
      retriveOnlyObjectsNames.Add("DataExtensionField");
      retriveOnlyObjectsNames.Add("DataExtensionTemplate");
      retriveOnlyObjectsNames.Add("DataFolder");
      retriveOnlyObjectsNames.Add("DoubleOptInMOKeyword");
      retriveOnlyObjectsNames.Add("Group");
      retriveOnlyObjectsNames.Add("HelpMOKeyword");
      retriveOnlyObjectsNames.Add("ListSend");
      retriveOnlyObjectsNames.Add("ListSubscriber");
      retriveOnlyObjectsNames.Add("PrivateIP");
      retriveOnlyObjectsNames.Add("Role");
      retriveOnlyObjectsNames.Add("SendEmailMOKeyword");
      retriveOnlyObjectsNames.Add("SendSMSMOKeyword");
      retriveOnlyObjectsNames.Add("SMSSharedKeyword");
      retriveOnlyObjectsNames.Add("SMSTriggeredSend");
      retriveOnlyObjectsNames.Add("SMSTriggeredSendDefinition");
      retriveOnlyObjectsNames.Add("SuppressionListContext");
      retriveOnlyObjectsNames.Add("Template");
      retriveOnlyObjectsNames.Add("TimeZone");
      retriveOnlyObjectsNames.Add("TriggeredSendSummary");
      retriveOnlyObjectsNames.Add("UnsubscribeFromSMSPublicationMOKeyword");
      retriveOnlyObjectsNames.Add("ImportResultsSummary");

      // Only complex types from the WSDL metadata are considered, so a listed name with no
      // matching complex type produces no table.
      WsdlMetadata metadata = ExactTargetWsdl.Metadata;
      foreach (var wsdlComplexType in metadata.Types.Values.OfType<WsdlComplexType>())
      {
        // A type name must appear in one of the two lists. Every other WSDL type is ignored.
        if (!(objectsNames.Contains(wsdlComplexType.Name) || retriveOnlyObjectsNames.Contains(wsdlComplexType.Name))) continue;

        // The table is named after the WSDL type, and EnhancedModel keeps that same name. Later
        // steps (Describe, reference wiring, special-case rules) compare against EnhancedModel.
        ExactTargetTable table = (ExactTargetTable)AddObject(wsdlComplexType.Name);
        table.EnhancedModel = wsdlComplexType.Name;
        // Columns of these standard tables are not marked lazy, unlike the data extension tables
        // added by GetFolderCollection.
        table.HasLazyColumns = false;
        table.StrictParsing = true;

        // Retrieve-only membership is checked separately because a name may qualify through either
        // list.
        if (retriveOnlyObjectsNames.Contains(wsdlComplexType.Name))
        {
          table.EnhancedSort = false;
          table.EnhancedUpdate = false;
          table.EnhancedInsert = false;
        }

        // Per-type exceptions within the writable list: SubscriberList rows cannot be updated and
        // AccountUser rows cannot be inserted. These flags later feed column Insertable and
        // Updatable defaults.
        if (table.EnhancedModel == "SubscriberList") table.EnhancedUpdate = false;
        if (table.EnhancedModel == "AccountUser") table.EnhancedInsert = false;
      }

      // Data extension tables are added only for admin settings. Any exception while retrieving
      // them is swallowed, so the standard tables stay registered even if that call fails.
      try
      {
        if (this._settings.IsAdmin)
          GetFolderCollection();
      }
      catch { }
    }

    /// <summary>
    /// Writes one inline element with the value formatted for the given DbType, for example
    /// ObjectType with the text DataExtension. The element opens, closes its header, receives its
    /// value and closes in a single call.
    /// </summary>
    private static void AppendValue(XmlPropertyFormatter request, String name, Object value, System.Data.DbType dbType)
    {
      request.StartInlineElement(name, "");
      request.CloseTagHeader();
      request.WriteValue(value, dbType, null);
      request.EndTag();
    }

    /// <summary>
    /// Opens RetrieveRequestMsg and RetrieveRequest and writes ObjectType. Both elements are left
    /// open: the caller appends Properties (and optionally a Filter) and must then call EndTag once
    /// per open element. The caller's EndTag count must match what it opened, or the XML is
    /// malformed.
    /// </summary>
    private XmlPropertyFormatter CreateRetrieveRequest(String objectType)
    {
      XmlPropertyFormatter request = new XmlPropertyFormatter();
      request.Action = "Retrieve";
      request.StartBlockElement("RetrieveRequestMsg", "");
      // The default namespace is declared on the root element, so child elements written without a
      // prefix belong to the partner API namespace.
      request.WriteAttribute("xmlns", "http://exacttarget.com/wsdl/partnerAPI", System.Data.DbType.String, null);
      request.CloseTagHeader();
      request.StartBlockElement("RetrieveRequest", "");
      request.CloseTagHeader();
      AppendValue(request, "ObjectType", objectType, System.Data.DbType.String);

      // With a non-empty DataSourceName, the request is limited to the listed client accounts. For
      // example, "A,B" yields two ID elements inside ClientIDs, followed by QueryAllAccounts set
      // to true.
      if (!String.IsNullOrEmpty(_connection.DataSourceName))
      {
        request.StartBlockElement("ClientIDs", "");
        request.CloseTagHeader();
        foreach (var clientId in _connection.DataSourceName.Split(','))
          AppendValue(request, "ID", clientId, System.Data.DbType.String);
        // Closes ClientIDs only; the two outer elements stay open for the caller.
        request.EndTag();
        AppendValue(request, "QueryAllAccounts", true, System.Data.DbType.Boolean);
      }

      return request;
    }

    private void GetFolderCollection()
    {
      // Asks only for CustomerKey and Name of every data extension; these are the two values read
      // from each result below.
      XmlPropertyFormatter retrieveRequest1 = CreateRetrieveRequest("DataExtension");
      AppendValue(retrieveRequest1, "Properties", "CustomerKey", System.Data.DbType.String);
      AppendValue(retrieveRequest1, "Properties", "Name", System.Data.DbType.String);
      // Two EndTag calls close RetrieveRequest and RetrieveRequestMsg opened by
      // CreateRetrieveRequest.
      retrieveRequest1.EndTag();
      retrieveRequest1.EndTag();

      // Paging loop. The first pass sends the built request. Later passes ask for the continuation
      // of the previous RequestID until the status is OK.
      Boolean repeat = true;
      String requestId = String.Empty;
      while (repeat)
      {
        XDocument response1;
        // An empty requestId marks the first page. After that, the RequestID from the last
        // response drives RetrieveContinuation.
        if (String.IsNullOrEmpty(requestId)) response1 = _connection.SendEnvelope(retrieveRequest1, new ParameterCollection(), true);
        else response1 = _connection.RetrieveContinuation(requestId, true);

        // Single throws unless the response has exactly one OverallStatus. Any status other than
        // OK or MoreDataAvailable ends the method without adding tables from that page.
        String overallStatus = response1.Descendants(enterpriseNs + "OverallStatus").Single().Value;
        if (overallStatus == "OK") repeat = false;
        else if (overallStatus == "MoreDataAvailable") repeat = true;
        else return;

        // The RequestID is read on every page, including the last. It is only used if the status
        // asked for more data.
        requestId = response1.Descendants(enterpriseNs + "RequestID").Single().Value;

        foreach (var xResult in response1.Descendants(enterpriseNs + "Results"))
        {
          String CustomerKey = xResult.Element(enterpriseNs + "CustomerKey").Value;
          String Name = xResult.Element(enterpriseNs + "Name").Value;
          // Names that are empty, begin with an underscore, or already exist in the cache are
          // skipped. This keeps a data extension from replacing a standard table of the same name
          // and prevents duplicates across pages.
          if (!String.IsNullOrEmpty(Name) && !Name.StartsWith("_") && !Contains(Name))
          {
            // Each data extension becomes a table with lazy columns. Its CustomerKey is stored
            // because LoadSpecialTable filters DataExtensionField records by it when the columns
            // are later loaded.
            ExactTargetTable folderTable = (ExactTargetTable)AddObject(Name);
            folderTable.EnhancedModel = Name;
            folderTable.HasLazyColumns = true;
            folderTable.CustomerKey = CustomerKey;
            folderTable.ForceXmlAttributes = true;
          }
        }
      }
    }

    /// <summary>
    /// Loads the columns of the table.
    /// </summary>
    /// <param name="table">The table.</param>
    override protected void PopulateObject(EntityDefinition table)
    {
      // Tables for which IsSpecialTable is true get their columns from DataExtensionField records.
      // All others are described through the WSDL-based Describe call.
      if (((ExactTargetTable)table).IsSpecialTable())
        LoadSpecialTable(table);
      else
        LoadStandardTable(table);
    }

    /// <summary>
    /// Builds the columns of one standard table from the Describe response. Each property passes
    /// through, in order: exclusion, type mapping, naming, length, editability and key rules.
    /// Extended properties are then added as user-defined columns, an ObjectID key fallback is
    /// applied, and relations are added. Rules applied later override flags set earlier for the
    /// same column.
    /// </summary>
    private void LoadStandardTable(EntityDefinition table)
    {
      ExactTargetTable crmTable = (ExactTargetTable)table;

      // Per-model columns forced to Insertable and IsRequired, even on tables whose insert flag is
      // off. Keys are column names after dots become underscores.
      Dictionary<String, String[]> writableFields = new Dictionary<String, String[]>();
      writableFields.Add("Email", new String[] { "Subject" });
      writableFields.Add("ContentArea", new String[] { "Name", "Content" });
      writableFields.Add("List", new String[] { "ListName" });
      writableFields.Add("QueryDefinition", new String[] { "Name", "QueryText", "DataExtensionTarget_CustomerKey", "DataExtensionTarget_Name", "TargetUpdateType" });
      writableFields.Add("Subscriber", new String[] { "EmailAddress", "SubscriberKey" });
      writableFields.Add("SenderProfile", new String[] { "Name", "FromName", "FromAddress" });
      writableFields.Add("SuppressionListDefinition", new String[] { "Name" });
      writableFields.Add("SendClassification", new String[] { "Name", "SenderProfile_ObjectID", "DeliveryProfile_ObjectID" });
      writableFields.Add("EmailSendDefinition", new String[] { "Name", "SendClassification_CustomerKey", "Email_ID" });
      writableFields.Add("TriggeredSendDefinition", new String[] { "Name", "SendClassification_ObjectID", "Email_ID" });
      writableFields.Add("AccountUser", new String[] { "Name", "Email", "UserID", "Password", "Client_ID" });

      // Per-model columns whose Insertable flag is cleared. This runs after the writable list, so
      // it wins when a column is in both.
      Dictionary<String, String[]> notNullableFields = new Dictionary<String, String[]>();
      notNullableFields.Add("SuppressionListDefinition", new String[] { "SubscriberCount" });
      notNullableFields.Add("ContentArea", new String[] { "IsDynamicContent", "IsSurvey", "IsBlank" });
      notNullableFields.Add("Email", new String[] { "IsHTMLPaste", "HasDynamicSubjectLine", "ClonedFromID", "ContentCheckStatus" });
      notNullableFields.Add("EmailSendDefinition", new String[] { "Additional", "DeliveryProfile_SourceAddressType", "DeliveryProfile_PrivateIP",
        "DeliveryProfile_DomainType", "DeliveryProfile_PrivateDomain", "DeliveryProfile_HeaderSalutationSource", "DeliveryProfile_HeaderSalutationSource", "DeliveryProfile_FooterSalutationSource" });
      notNullableFields.Add("SendClassification", new String[] { "DeliveryProfile_CustomerKey" });
      notNullableFields.Add("Subscriber", new String[] { "UnsubscribedDate" });
      notNullableFields.Add("QueryDefinition", new String[] { "TargetType" });

      // Per-model columns whose Updatable flag is cleared, applied after all other editability
      // rules.
      Dictionary<String, String[]> hiddenFields = new Dictionary<string, string[]>();
      hiddenFields.Add("SuppressionListDefinition", new String[] { "SubscriberCount" });
      hiddenFields.Add("ContentArea", new string[] { "CustomerKey", "CategoryID", "IsDynamicContent", "IsSurvey", "IsBlank", "Layout" });
      hiddenFields.Add("Email", new String[] { "PartnerKey", "IsActive", "EmailType", "Status", "IsHTMLPaste", "HasDynamicSubjectLine", "ClonedFromID", "ContentCheckStatus" });
      hiddenFields.Add("EmailSendDefinition", new String[] { "SenderProfile_CustomerKey", "SenderProfile_FromName", "SenderProfile_FromAddress", "TestEmailAddr", "SendLimit",
        "AutoBccEmail", "BccEmail", "CCEmail", "Additional", "DeliveryProfile_CustomerKey", "DeliveryProfile_SourceAddressType", "DeliveryProfile_PrivateIP",
        "DeliveryProfile_DomainType", "DeliveryProfile_PrivateDomain", "DeliveryProfile_HeaderSalutationSource", "DeliveryProfile_HeaderSalutationSource", "DeliveryProfile_FooterSalutationSource" });
      hiddenFields.Add("SendClassification", new String[] { "SenderProfile_ObjectID", "DeliveryProfile_ObjectID", "DeliveryProfile_CustomerKey" });
      hiddenFields.Add("SenderProfile", new String[] { "ReplyManagementRuleSet_ObjectID", "RMMRuleCollection_ObjectID" });
      hiddenFields.Add("Subscriber", new String[] { "UnsubscribedDate" });
      hiddenFields.Add("TriggeredSendDefinition", new String[] { "Email_ID" });
      hiddenFields.Add("QueryDefinition", new String[] { "DataExtensionTarget_Name", "DataExtensionTarget_CustomerKey", "Status", "TargetType" });

      // Per-model columns made non-nullable if still nullable after the key and read-only check.
      Dictionary<String, String[]> mandatoryFields = new Dictionary<string, string[]>();
      mandatoryFields.Add("SendClassification", new String[] { "SendClassificationType" });
      mandatoryFields.Add("EmailSendDefinition", new String[] { "IsMultipart" });

      // Describe is sent for this table's model only. Every returned ObjectDefinition is still
      // checked against the model name before use.
      XDocument descResult = _connection.BuildDescribeRequest(new String[] { crmTable.EnhancedModel });
      foreach (var obj in descResult.Descendants(enterpriseNs + "ObjectDefinition"))
      {
        String enhancedModel = obj.Element(enterpriseNs + "ObjectType").Value;
        if (crmTable.EnhancedModel == enhancedModel)
        {
          List<XElement> objProperties = new List<XElement>();
          // Collects Properties elements anywhere below the definition; see FindAtom for how deep
          // it searches.
          FindAtom("Properties", obj.Nodes(), objProperties);

          foreach (var CurrentProperty in objProperties)
          {
            // Properties that say IsRetrievable false are dropped. Properties without that element
            // are kept.
            var xIsRetrievable = CurrentProperty.Element(enterpriseNs + "IsRetrievable");
            if (xIsRetrievable != null && !Boolean.Parse(xIsRetrievable.Value))
              continue;

            var fieldName = CurrentProperty.Element(enterpriseNs + "Name").Value;
            // Hard-coded exclusions per model, matched on the dotted API name. For
            // TriggeredSendDefinition, "Email.Name" is dropped (Email. prefix without .ID), while
            // "Email.ID" is kept. For ParentAccount children, only ParentAccount.Name and
            // ParentAccount.ID remain.
            if (fieldName == "RowObjectID" || (enhancedModel == "BusinessUnit" && fieldName == "MasterUnsubscribeBehavior") || 
                (enhancedModel == "EmailSendDefinition" && (fieldName == "SendWindowCloses" || fieldName == "SendWindowOpen" ||
                fieldName == "DeliveryProfile.CusomterKey" || fieldName == "DeliveryProfile.HeaderContentArea.ID" || fieldName == "DeliveryProfile.FooterContentArea.ID")) ||
                (enhancedModel == "DataExtension" && fieldName == "DataRetentionPeriod") ||
                (fieldName.StartsWith("ParentAccount.") && fieldName != "ParentAccount.Name" && fieldName != "ParentAccount.ID") || 
                (enhancedModel == "FilterDefinition" && (fieldName == "Owner.ID" || fieldName.StartsWith("DataSource."))) ||
                (enhancedModel == "SenderProfile" && (fieldName == "DataRetentionPeriodUnitOfMeasure" || fieldName == "DataRetentionPeriodLength")) ||
                (enhancedModel == "ListSubscriber" && (fieldName == "ID")) ||
                (enhancedModel == "ImportResultsSummary" && fieldName == "ID") ||
                (enhancedModel == "ListSend" && fieldName == "ID") ||
                (enhancedModel == "AccountUser" && fieldName == "AccountUserID") ||
                (enhancedModel == "TriggeredSendSummary" && fieldName == "Queued") ||
                ((enhancedModel == "ClickEvent" || enhancedModel == "OpenEvent" || enhancedModel == "NotSentEvent" || enhancedModel == "SentEvent" ||
                  enhancedModel == "BounceEvent" || enhancedModel == "UnsubEvent" || enhancedModel == "SurveyEvent" || enhancedModel == "ForwardedEmailEvent" ||
                  enhancedModel == "ForwardedEmailOptInEvent") && fieldName == "ID") ||
                (enhancedModel == "SendClassification" && (fieldName == "ArchiveEmail" || (fieldName.StartsWith("SenderProfile.") && !fieldName.EndsWith(".ObjectID")))) ||
                (enhancedModel == "SubscriberList" && (fieldName == "ID" || fieldName == "ListSubID" || fieldName == "PartnerKey" || fieldName == "Status" || fieldName == "CreatedDate")) ||
                (enhancedModel == "TriggeredSendDefinition" && (
                  ((fieldName.StartsWith("SendClassification.") || fieldName.StartsWith("PrivateDomain.") || fieldName.StartsWith("SenderProfile.")) && !fieldName.EndsWith(".ObjectID")) ||
                  ((fieldName.StartsWith("PrivateIP.") || fieldName.StartsWith("Email.") || fieldName.StartsWith("List.")) && !fieldName.EndsWith(".ID")))) ||
                (enhancedModel == "ContentArea" && fieldName == "Key"))
            {
              continue;
            }

            // The declared DataType is the starting point. The chain below may replace it with the
            // name of a WSDL type to look up instead.
            String backType = CurrentProperty.Element(enterpriseNs + "DataType").Value;
            // Type overrides, first match wins. Identifier-like and key-like names become String.
            // SenderProfile./DeliveryProfile. fields of the two listed models get enum types for
            // the named cases and String otherwise. Then ID or .ID becomes Int32, and names ending
            // in Date become DateTime. For example, "SendClassification.ObjectID" becomes String
            // and "Email.ID" becomes Int32.
            if (fieldName == "ObjectID" || fieldName.EndsWith(".ObjectID") || fieldName == "LocaleCode" || fieldName.EndsWith(".LocaleCode") || fieldName.EndsWith(".ListName") ||
                fieldName.EndsWith(".ListClassification") || fieldName.EndsWith(".CustomerKey") || fieldName == "ParentAccount.Name" || fieldName == "TimeZone.Name" ||
                (fieldName == "Subscription.Period"))
              backType = "String";
            else if ((enhancedModel == "SendClassification" || enhancedModel == "EmailSendDefinition") &&
                     (fieldName.StartsWith("SenderProfile.") || fieldName.StartsWith("DeliveryProfile.")))
              switch (fieldName)
              {
                case "SendClassificationType":
                  backType = "SendClassificationTypeEnum";
                  break;
                case "DeliveryProfile.SourceAddressType":
                  backType = "DeliveryProfileSourceAddressTypeEnum";
                  break;
                case "DeliveryProfile.DomainType":
                  backType = "DeliveryProfileDomainTypeEnum";
                  break;
                case "DeliveryProfile.HeaderSalutationSource":
                case "DeliveryProfile.FooterSalutationSource":
                  backType = "SalutationSourceEnum";
                  break;
                default:
                  backType = "String";
                  break;
              }
            else if (enhancedModel == "SubscriberList" && fieldName == "Subscriber.Status")
              backType = "SubscriberStatus";
            else if (fieldName == "ID" || fieldName.EndsWith(".ID"))
              backType = "Int32";
            else if (fieldName.EndsWith("Date") || (enhancedModel == "DataExtension" && fieldName == "RetainUntil"))
              backType = "DateTime";

            // Case-insensitive lookup of the type name in the WSDL metadata. With no match,
            // FirstOrDefault returns a default pair whose Value is null, so neither test below
            // matches and the property is skipped.
            var metaType = ExactTargetWsdl.Metadata.Types.FirstOrDefault(pair => String.Equals(pair.Key, backType, StringComparison.InvariantCultureIgnoreCase));

            ExactTargetNativeType exactTargetDataType;
            WsdlType t = metaType.Value;
            // Scalar types keep their native type and WSDL enums become Enum. Any other type, such
            // as a complex type, yields no column.
            if (t is WsdlScalarType) exactTargetDataType = ((WsdlScalarType)t).Type;
            else if (t is WsdlEnum) exactTargetDataType = ExactTargetNativeType.Enum;
            else continue;

            // Guid values are exposed as strings, so the column's DbType becomes String rather
            // than Guid.
            if (exactTargetDataType == ExactTargetNativeType.Guid) exactTargetDataType = ExactTargetNativeType.String;

            // Dots become underscores in the column name. "DeliveryProfile.SourceAddressType"
            // becomes column DeliveryProfile_SourceAddressType with ApiName SourceAddressType and
            // ParentFields ["DeliveryProfile"].
            ExactTargetColumn objColumn = (ExactTargetColumn)crmTable.MakeColumn(fieldName.Replace(".", "_"));
            if (fieldName.Contains("."))
            {
              // All segments except the last form the path of parent elements; the last segment is
              // the API name of the field itself.
              String[] spl = fieldName.Split('.');
              objColumn.ApiName = spl.Last();
              if (spl.Length > 1)
              {
                objColumn.ParentFields = new String[spl.Length - 1];
                Array.Copy(spl, objColumn.ParentFields, spl.Length - 1);
              }
            }
            else objColumn.ApiName = fieldName;

            objColumn.NativeType = (int)exactTargetDataType;
            objColumn.DbType = MetadataLoader.GetDBType(exactTargetDataType);
            // Only a column literally named ID is a key, plus SendID on ListSend. Dotted names
            // such as Email_ID never match here.
            objColumn.IsKey = (objColumn.Name == "ID" || (crmTable.EnhancedModel == "ListSend" && objColumn.Name == "SendID"));

            // String lengths: names ending in ObjectID get 50, CustomerKey or SubscriberKey get
            // 100, URL gets 1000. Otherwise MaxLength from Describe is used, or 255 when it is
            // absent.
            if (exactTargetDataType == ExactTargetNativeType.String)
              if (fieldName.EndsWith("ObjectID"))
                objColumn.Length = 50;
              else if (fieldName.EndsWith("CustomerKey") || fieldName.EndsWith("SubscriberKey"))
                objColumn.Length = 100;
              else if (fieldName.EndsWith("URL"))
                objColumn.Length = 1000;
              else
              {
                var xMaxLength = CurrentProperty.Element(enterpriseNs + "MaxLength");
                if (xMaxLength != null)
                {
                  objColumn.Length = Int32.Parse(xMaxLength.Value);
                  // Strings longer than 4000 characters are excluded from filtering; 4000 itself
                  // stays filterable.
                  if (objColumn.Length > 4000) objColumn.Filterable = false;
                }
                else
                  objColumn.Length = 255;
              }


            // Creation and modification audit columns and ObjectID are never insertable or
            // updatable, whatever the table allows.
            if (objColumn.Name.EndsWith("CreatedDate") || objColumn.Name.EndsWith("ModifiedDate") || objColumn.Name == "ObjectID" ||
                fieldName.EndsWith("CreatedBy") || fieldName.EndsWith("ModifiedBy") || fieldName.EndsWith("CreatedByName") || fieldName.EndsWith("ModifiedByName"))
            {
              objColumn.Insertable = false;
              objColumn.Updatable = false;
            }
            else
            {
              // Other non-key columns follow the table's insert and update flags, so retrieve-only
              // tables start with no editable columns.
              objColumn.Insertable = !objColumn.IsKey && crmTable.EnhancedInsert;
              objColumn.Updatable = !objColumn.IsKey && crmTable.EnhancedUpdate;
            }

            // These two DataExtensionTemplate columns are kept but cannot be used in filters.
            if (crmTable.EnhancedModel == "DataExtensionTemplate")
              if (objColumn.Name == "SendableSubscriberField" || objColumn.Name == "SendableCustomObjectField")
                objColumn.Filterable = false;

            // Marks the column by which these rows can be identified besides the primary key.
            if (crmTable.EnhancedModel == "SendClassification" && objColumn.Name == "CustomerKey" ||
                crmTable.EnhancedModel == "SMSTriggeredSend" && objColumn.Name == "SmsSendId")
              objColumn.IsAlternateKey = true;

            // SubscriberKey on Subscriber is required and an alternate key, and it cannot be
            // changed once set.
            if (crmTable.EnhancedModel == "Subscriber" && objColumn.Name == "SubscriberKey")
            {
              objColumn.IsRequired = true;
              objColumn.IsAlternateKey = true;
              objColumn.Updatable = false;
            }

            String[] writables;
            // Writable columns become insertable and required even when the steps above disabled
            // insert.
            if (writableFields.TryGetValue(crmTable.EnhancedModel, out writables) && writables.Contains(objColumn.Name))
            {
              objColumn.Insertable = true;
              objColumn.IsRequired = true;
            }

            // SubscriberList rows are keyed by Subscriber_ID and List_ID together. EmailAddress
            // and SubscriberKey of the subscriber are required on insert, and every other column
            // is read-only.
            if (crmTable.EnhancedModel == "SubscriberList")
              if (fieldName == "Subscriber.ID" || fieldName == "List.ID")
              {
                objColumn.IsKey = true;
                objColumn.Updatable = false;
              }
              else if (fieldName == "List.ID" || fieldName == "Subscriber.EmailAddress" || fieldName == "Subscriber.SubscriberKey")
              {
                objColumn.IsNullable = false;
                objColumn.IsRequired = true;
                objColumn.Updatable = false;
              }
              else
              {
                objColumn.Insertable = false;
                objColumn.Updatable = false;
              }

            // Clearing Insertable here overrides the writable list, so a column named in both
            // cannot be inserted.
            String[] nullables;
            if (notNullableFields.TryGetValue(crmTable.EnhancedModel, out nullables) && nullables.Contains(objColumn.Name))
              objColumn.Insertable = false;

            // Hidden columns stay insertable where earlier rules allowed it but can no longer be
            // updated.
            String[] hiddens;
            if (hiddenFields.TryGetValue(crmTable.EnhancedModel, out hiddens) && hiddens.Contains(objColumn.Name))
              objColumn.Updatable = false;

            // Key and read-only columns become non-nullable. A column already non-nullable stays
            // that way.
            if (objColumn.IsNullable)
              objColumn.IsNullable = !objColumn.IsKey && !objColumn.ReadOnly;

            // Mandatory columns are made non-nullable only if they are still nullable at this
            // point.
            String[] mandatorys;
            if (objColumn.IsNullable && mandatoryFields.TryGetValue(crmTable.EnhancedModel, out mandatorys) && mandatorys.Contains(objColumn.Name))
              objColumn.IsNullable = false;

            // Enum columns list every WSDL enum value, using the same string for both its name and
            // its value.
            if (exactTargetDataType == ExactTargetNativeType.Enum)
            {
              objColumn.OmitEnumType = true;
              objColumn.Values = new EnumValueInfo[((WsdlEnum)t).Values.Count];

              for (Int32 i = 0; i < ((WsdlEnum)t).Values.Count; i++)
                objColumn.Values[i] = new NamedValue() { Name = ((WsdlEnum)t).Values[i], Value = ((WsdlEnum)t).Values[i] };
            }
          }

          // Extended properties are optional in the Describe output; without them only the
          // standard columns exist.
          XElement xExtendedProperties = obj.Element(enterpriseNs + "ExtendedProperties");
          if (xExtendedProperties != null)
          {
            List<XElement> extendedProperties = new List<XElement>();
            FindAtom("ExtendedProperty", xExtendedProperties.Nodes(), extendedProperties);

            foreach (var CurrentProperty in extendedProperties)
            {
              String fieldName = CurrentProperty.Element(enterpriseNs + "Name").Value;
              // Extended properties whose name matches an existing column are ignored, so standard
              // columns take precedence.
              if (crmTable.ColumnExists(fieldName)) continue;

              ExactTargetNativeType exactTargetDataType;
              var typeA = CurrentProperty.Element(enterpriseNs + "DataType").Value;
              // The service type names date, numeric and text are mapped directly, ignoring case.
              // Any other DataType falls back to a WSDL lookup of PropertyType, and non-scalar or
              // unknown types are skipped.
              if (String.Equals("date", typeA, StringComparison.InvariantCultureIgnoreCase))
                exactTargetDataType = ExactTargetNativeType.Date;
              else if (String.Equals("numeric", typeA, StringComparison.InvariantCultureIgnoreCase))
                exactTargetDataType = ExactTargetNativeType.Double;
              else if (String.Equals("text", typeA, StringComparison.InvariantCultureIgnoreCase))
                exactTargetDataType = ExactTargetNativeType.String;
              else
              {
                typeA = CurrentProperty.Element(enterpriseNs + "PropertyType").Value;

                var metaType = ExactTargetWsdl.Metadata.Types.FirstOrDefault(pair => String.Equals(pair.Key, typeA, StringComparison.InvariantCultureIgnoreCase));

                WsdlType t = metaType.Value;
                if (t is WsdlScalarType) exactTargetDataType = ((WsdlScalarType)t).Type;
                else
                  continue;
              }

              // Extended property names are used as column names unchanged; they are not split on
              // dots.
              ExactTargetColumn objColumn = (ExactTargetColumn)crmTable.MakeColumn(fieldName);
              objColumn.IsUserDefinedProperty = true;
              objColumn.Filterable = false;
              objColumn.ApiName = fieldName;
              objColumn.NativeType = (Int32)exactTargetDataType;
              objColumn.DbType = MetadataLoader.GetDBType(exactTargetDataType);

              objColumn.IsNullable = true;
              if (exactTargetDataType == ExactTargetNativeType.String)
              {
                var xMaxLength = CurrentProperty.Element(enterpriseNs + "MaxLength");
                if (xMaxLength != null)
                  objColumn.Length = Int32.Parse(xMaxLength.Value);
                else
                  objColumn.Length = 255;
              }

              // Required is taken from the service but never set for a key column. Absent
              // IsRequired leaves the default.
              var xIsRequired = CurrentProperty.Element(enterpriseNs + "IsRequired");
              if (xIsRequired != null)
                objColumn.IsRequired = !objColumn.IsKey && Boolean.Parse(xIsRequired.Value);

              var xIsEditable = CurrentProperty.Element(enterpriseNs + "IsEditable");
              // Editability comes only from IsEditable. When it is missing, the column can be
              // neither inserted nor updated.
              objColumn.Insertable = !objColumn.IsKey && xIsEditable != null && Boolean.Parse(xIsEditable.Value);
              objColumn.Updatable = !objColumn.IsKey && xIsEditable != null && Boolean.Parse(xIsEditable.Value);

              var defaultValue = CurrentProperty.Element(enterpriseNs + "DefaultValue");
              // Date defaults are parsed with the invariant culture and rewritten as
              // "yyyy-MM-ddTHH:mm:ss". Other defaults are stored as given, and a date that cannot
              // be parsed throws.
              if (defaultValue != null)
                if (exactTargetDataType == ExactTargetNativeType.Date)
                  objColumn.DefaultValue = DateTime.Parse(defaultValue.Value, CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss");
                else
                  objColumn.DefaultValue = defaultValue.Value;

              // A restricted picklist turns the column into a fixed value list. The native type is
              // replaced with code 10 and each PicklistItem adds one value.
              var xIsRestrictedPicklist = CurrentProperty.Element(enterpriseNs + "IsRestrictedPicklist");
              if (xIsRestrictedPicklist != null && Boolean.Parse(xIsRestrictedPicklist.Value))
              {
                objColumn.NativeType = 10;
                objColumn.OmitEnumType = true;

                // Each value shows its Label as name and keeps its Value. Flag is set from
                // IsDefaultValue when present.
                List<EnumValueInfo> values = new List<EnumValueInfo>();
                foreach (var xPickValue in CurrentProperty.Descendants(enterpriseNs + "PicklistItem"))
                {
                  NamedValue value = new NamedValue();
                  value.Name = xPickValue.Element(enterpriseNs + "Label").Value;
                  value.Value = xPickValue.Element(enterpriseNs + "Value").Value;

                  var xIsDefaultValue = xPickValue.Element(enterpriseNs + "IsDefaultValue");
                  if (xIsDefaultValue != null)
                    value.Flag = Boolean.Parse(xIsDefaultValue.Value);

                  values.Add(value);
                }

                objColumn.Values = values.ToArray();
              }
            }
          }
        }

        // Fallback key: a table with no primary column but with an ObjectID column gets ObjectID
        // as a non-nullable key that is not required on input.
        if (!crmTable.Columns.Any(_ => _.Primary) && crmTable.ColumnExists("ObjectID"))
        {
          var id = (ExactTargetColumn)crmTable.GetColumn("ObjectID");
          if (id != null)
          {
            id.IsKey = true;
            id.IsNullable = false;
            id.IsRequired = false;
          }
        }

        // Relations are added once the columns exist, even if no ObjectDefinition matched the
        // model.
        ExtractPartnerKeyReferences(crmTable);
      }
    }

    private void LoadSpecialTable(EntityDefinition table)
    {
      // Builds the columns of a data extension table from its DataExtensionField records. Fields
      // are read page by page and, within each page, added in ascending Ordinal order.
      ExactTargetTable crmTable = (ExactTargetTable)table;

      // Requests the field properties read below for every DataExtensionField.
      XmlPropertyFormatter description = CreateRetrieveRequest("DataExtensionField");
      AppendValue(description, "Properties", "Name", System.Data.DbType.String);
      AppendValue(description, "Properties", "Ordinal", System.Data.DbType.String);
      AppendValue(description, "Properties", "FieldType", System.Data.DbType.String);
      AppendValue(description, "Properties", "IsPrimaryKey", System.Data.DbType.String);
      AppendValue(description, "Properties", "IsRequired", System.Data.DbType.String);
      AppendValue(description, "Properties", "MaxLength", System.Data.DbType.String);
      AppendValue(description, "Properties", "Scale", System.Data.DbType.String);
      AppendValue(description, "Properties", "DefaultValue", System.Data.DbType.String);
      // A SimpleFilterPart restricts the results to fields whose DataExtension.CustomerKey equals
      // the key stored on this table by GetFolderCollection.
      description.StartBlockElement("Filter", "");
      description.WriteAttribute("xsi:type", "SimpleFilterPart", System.Data.DbType.String, null);
      description.CloseTagHeader();
      AppendValue(description, "Property", "DataExtension.CustomerKey", System.Data.DbType.String);
      AppendValue(description, "SimpleOperator", "equals", System.Data.DbType.String);
      AppendValue(description, "Value", crmTable.CustomerKey, System.Data.DbType.String);
      description.EndTag();
      description.EndTag();
      // The three EndTag calls close Filter, RetrieveRequest and RetrieveRequestMsg, in that
      // order.
      description.EndTag();

      // Same paging scheme as GetFolderCollection. A status other than OK or MoreDataAvailable
      // returns and keeps the columns added from earlier pages.
      Boolean repeat = true;
      String requestId = String.Empty;
      while (repeat)
      {
        XDocument response;
        if (String.IsNullOrEmpty(requestId)) response = _connection.SendEnvelope(description, new ParameterCollection(), true);
        else response = _connection.RetrieveContinuation(requestId, true);

        String overallStatus = response.Descendants(enterpriseNs + "OverallStatus").Single().Value;
        if (overallStatus == "OK") repeat = false;
        else if (overallStatus == "MoreDataAvailable") repeat = true;
        else return;

        requestId = response.Descendants(enterpriseNs + "RequestID").Single().Value;

        // The ordering map is rebuilt for each page, so Ordinal sorting and duplicate handling
        // apply within a page only.
        Dictionary<Int32, ExactTargetColumn> ordering = new Dictionary<Int32, ExactTargetColumn>();
        foreach (XElement obj in response.Descendants(enterpriseNs + "Results"))
        {
          String ApiName = obj.Element(enterpriseNs + "Name").Value;
          // GetDataType throws NotSupportedException for an unknown FieldType, which aborts
          // loading the remaining fields.
          ExactTargetNativeType exactTargetDataType = GetDataType(obj.Element(enterpriseNs + "FieldType").Value);
          Int32 Order = Int32.Parse(obj.Element(enterpriseNs + "Ordinal").Value);

          ExactTargetColumn objColumn = new ExactTargetColumn();
          objColumn.Name = ApiName;
          objColumn.ApiName = ApiName;
          objColumn.NativeType = (Int32)exactTargetDataType;
          objColumn.DbType = MetadataLoader.GetDBType(exactTargetDataType);

          // A duplicate Ordinal moves the field to the first free slot from 1000 upward. With
          // ordinals 1, 2 and 2, the second field at 2 is stored at 1000 and sorts after all
          // normal ordinals.
          if (ordering.ContainsKey(Order))
          {
            Order = 1000;
            while (ordering.ContainsKey(Order)) Order++;
          }

          ordering.Add(Order, objColumn);

          var xIsPrimaryKey = obj.Element(enterpriseNs + "IsPrimaryKey");
          if (xIsPrimaryKey != null)
            objColumn.IsKey = Boolean.Parse(xIsPrimaryKey.Value);

          var xIsRequired = obj.Element(enterpriseNs + "IsRequired");
          if (xIsRequired != null)
            objColumn.IsRequired = Boolean.Parse(xIsRequired.Value);
          // Keys and required fields are non-nullable; all other fields accept null.
          objColumn.IsNullable = !objColumn.IsKey && !objColumn.IsRequired;

          if (exactTargetDataType == ExactTargetNativeType.String)
          {
            var xMaxLength = obj.Element(enterpriseNs + "MaxLength");
            if (xMaxLength != null)
              objColumn.Length = Int32.Parse(xMaxLength.Value);
            else
              objColumn.Length = 255;
          }

          // For decimals, MaxLength is read as precision (default 18) and Scale as scale (default
          // 0).
          if (exactTargetDataType == ExactTargetNativeType.Decimal)
          {
            var xMaxLength = obj.Element(enterpriseNs + "MaxLength");
            if (xMaxLength != null)
              objColumn.Precision = Int32.Parse(xMaxLength.Value);
            else
              objColumn.Precision = 18;

            var xScale = obj.Element(enterpriseNs + "Scale");
            if (xScale != null)
              objColumn.Scale = Int32.Parse(xScale.Value);
            else
              objColumn.Scale = 0;
          }

          var xDefaultValue = obj.Element(enterpriseNs + "DefaultValue");
          if (xDefaultValue != null)
            if (exactTargetDataType == ExactTargetNativeType.Date || exactTargetDataType == ExactTargetNativeType.DateTime)
            {
              DateTime dDefaultValue;
              // Date defaults that parse are treated as UTC, kept in UTC and written as
              // "yyyy-MM-ddTHH:mm:ss". Unparseable date defaults leave DefaultValue unset.
              if (DateTime.TryParse(xDefaultValue.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dDefaultValue))
                objColumn.DefaultValue = dDefaultValue.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            else
              objColumn.DefaultValue = xDefaultValue.Value;
        }

        // Columns are added in ascending key order, copying each staged column's settings onto the
        // column the table creates. Every column is marked user-defined, filterable and not
        // read-only.
        foreach (var pair in from s in ordering orderby s.Key select s)
        {
          ExactTargetColumn objColumn = (ExactTargetColumn)crmTable.MakeColumn(pair.Value.Name);
          objColumn.IsUserDefinedProperty = true;
          objColumn.Filterable = true;
          objColumn.ReadOnly = false;
          objColumn.ApiName = pair.Value.ApiName;
          objColumn.NativeType = pair.Value.NativeType;
          objColumn.DbType = pair.Value.DbType;
          objColumn.IsKey = pair.Value.IsKey;
          objColumn.IsRequired = pair.Value.IsRequired;
          objColumn.IsNullable = pair.Value.IsNullable;
          objColumn.Length = pair.Value.Length;
          objColumn.Precision = pair.Value.Precision;
          objColumn.Scale = pair.Value.Scale;
          objColumn.DefaultValue = pair.Value.DefaultValue;
        }
      }
    }

    /// <summary>
    /// Depth-first search that collects elements with the given local name, ignoring namespace.
    /// Matches that are siblings are all collected. Once a level holds a match, its non-matching
    /// siblings are not searched. If a child subtree yields matches before any match at the current
    /// level, the method returns at once and leaves later siblings unvisited. It returns true when
    /// at least one element was added.
    /// </summary>
    private Boolean FindAtom(String atomName, IEnumerable<XNode> nodes, List<XElement> list)
    {
      Boolean found = false;
      foreach (var elem in nodes.OfType<XElement>())
        if (elem.Name.LocalName == atomName)
        {
          list.Add(elem);
          found = true;
        }
        else if (!found && FindAtom(atomName, elem.Nodes(), list))
          return true;
      return found;
    }

    /// <summary>
    /// Adds the relations of a table by its lowercased model name. Most links are declared from
    /// both ends: MakeReference on the table that holds the column, and AddReference on the
    /// referenced table. For example, List's AutomatedEmail_ID to Email.ID appears under list and
    /// again under email. Models not listed get no relations.
    /// </summary>
    private void ExtractPartnerKeyReferences(ExactTargetTable table)
    {
      switch (table.EnhancedModel.ToLowerInvariant())
      {
        case "account":
          table.MakeReference("TimeZone_ID", "TimeZone", "ID", null);
          break;
        case "accountuser":
          table.MakeReference("TimeZone_ID", "TimeZone", "ID", null);
          break;
        case "businessunit":
          table.MakeReference("DefaultSendClassification_ObjectID", "SendClassification", "ObjectID", null);
          break;
        case "timezone":
          table.AddReference("Account", "TimeZone_ID", "ID");
          table.AddReference("AccountUser", "TimeZone_ID", "ID");
          break;

        case "doubleoptinmokeyword":
          table.MakeReference("DefaultPublication_ID", "List", "ID", null);
          break;

        case "emailsenddefinition":
          table.MakeReference("Email_ID", "Email", "ID", null);
          table.MakeReference("SendClassification_CustomerKey", "SendClassification", "CustomerKey", null);
          table.AddReference("Send", "EmailSendDefinition_ObjectID", "ObjectID");
          break;
        case "email":
          table.AddReference("List", "AutomatedEmail_ID", "ID");
          table.AddReference("Send", "Email_ID", "ID");
          table.AddReference("TriggeredSendDefinition", "Email_ID", "ID");
          table.AddReference("EmailSendDefinition", "Email_ID", "ID");
          break;
        case "list":
          table.MakeReference("AutomatedEmail_ID", "Email", "ID", null);
          table.AddReference("DoubleOptInMOKeyword", "DefaultPublication_ID", "ID");
          table.AddReference("SMSTriggeredSendDefinition", "Publication_ID", "ID");
          table.AddReference("ListSend", "List_ID", "ID");
          table.AddReference("ListSubscriber", "ListID", "ID");
          table.AddReference("SubscriberList", "List_ID", "ID");
          table.AddReference("NotSentEvent", "ListID", "ID");
          table.AddReference("SentEvent", "ListID", "ID");
          table.AddReference("TriggeredSendDefinition", "List_ID", "ID");
          break;
        case "listsend":
          table.MakeReference("List_ID", "List", "ID", null);
          break;
        case "listsubscriber":
          table.MakeReference("ListID", "List", "ID", null);
          break;
        case "send":
          table.MakeReference("Email_ID", "Email", "ID", null);
          table.MakeReference("EmailSendDefinition_ObjectID", "EmailSendDefinition", "ObjectID", null);
          table.AddReference("ForwardedEmailEvent", "SendID", "ID");
          table.AddReference("ForwardedEmailOptInEvent", "SendID", "ID");
          table.AddReference("SentEvent", "SendID", "ID");
          table.AddReference("NotSentEvent", "SendID", "ID");
          table.AddReference("OpenEvent", "SendID", "ID");
          table.AddReference("SurveyEvent", "SendID", "ID");
          table.AddReference("BounceEvent", "SendID", "ID");
          table.AddReference("ClickEvent", "SendID", "ID");
          table.AddReference("SuppressionListContext", "Send_ID", "ID");
          break;
        case "triggeredsenddefinition":
          table.MakeReference("Email_ID", "Email", "ID", null);
          table.MakeReference("List_ID", "List", "ID", null);
          // Two relations join TriggeredSendDefinition to ContentArea, so each gets an explicit
          // name, for example "TriggeredSendDefinition_Header_ContentArea". The same pattern names
          // the AutoForward and AutoReply links with SenderProfile.
          table.MakeReference("HeaderContentArea_ID", "ContentArea", "ID", table.EnhancedModel + "_Header_ContentArea");
          table.MakeReference("FooterContentArea_ID", "ContentArea", "ID", table.EnhancedModel + "_Footer_ContentArea");
          table.MakeReference("SendClassification_ObjectID", "SendClassification", "ObjectID", null);
          table.MakeReference("SenderProfile_ObjectID", "SenderProfile", "ObjectID", null);
          table.MakeReference("PrivateIP_ID", "PrivateIP", "ID", null);
          table.AddReference("ForwardedEmailEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("ForwardedEmailOptInEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("NotSentEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("ClickEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("OpenEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("SentEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("SurveyEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("BounceEvent", "TriggeredSendDefinitionObjectID", "ObjectID");
          table.AddReference("TriggeredSendSummary", "TriggeredSendDefinition_ObjectID", "ObjectID");
          table.AddReference("SenderProfile", "AutoForwardTriggeredSend_ObjectID", "ObjectID", table.EnhancedModel + "_AutoForward_SenderProfile");
          table.AddReference("SenderProfile", "AutoReplyTriggeredSend_ObjectID", "ObjectID", table.EnhancedModel + "_AutoReply_SenderProfile");
          break;
        case "contentarea":
          table.AddReference("TriggeredSendDefinition", "HeaderContentArea_ID", "ID", table.EnhancedModel + "_Header_TriggeredSendDefinition");
          table.AddReference("TriggeredSendDefinition", "FooterContentArea_ID", "ID", table.EnhancedModel + "_Footer_TriggeredSendDefinition");
          table.AddReference("SMSTriggeredSendDefinition", "Content_ID", "ID");
          break;
        case "privateip":
          table.AddReference("TriggeredSendDefinition", "PrivateIP_ID", "ID");
          break;
        case "subscriber":
          table.AddReference("NotSentEvent", "SubscriberID", "ID");
          table.AddReference("SentEvent", "SubscriberID", "ID");
          table.AddReference("SMSMTEvent", "Subscriber_ID", "ID");
          table.AddReference("SubscriberList", "Subscriber_ID", "ID");
          break;
        case "forwardedemailevent":
        case "forwardedemailoptinevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "notsentevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("ListID", "List", "ID", null);
          table.MakeReference("SubscriberID", "Subscriber", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "openevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "clickevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "surveyevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "sentevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("ListID", "List", "ID", null);
          table.MakeReference("SubscriberID", "Subscriber", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "bounceevent":
          table.MakeReference("SendID", "Send", "ID", null);
          table.MakeReference("TriggeredSendDefinitionObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "smsmtevent":
          table.MakeReference("Subscriber_ID", "Subscriber", "ID", null);
          table.MakeReference("SMSTriggeredSend_SmsSendId", "SMSTriggeredSend", "SmsSendId", null);
          table.MakeReference("SMSTriggeredSend_SMSTriggeredSendDefinition_ObjectID", "SMSTriggeredSendDefinition", "ObjectID", null);
          break;
        case "smstriggeredsend":
          table.MakeReference("SMSTriggeredSendDefinition_ObjectID", "SMSTriggeredSendDefinition", "ObjectID", null);
          table.AddReference("SMSMTEvent", "SMSTriggeredSend_SmsSendId", "SmsSendId");
          break;
        case "smstriggeredsenddefinition":
          table.MakeReference("Content_ID", "ContentArea", "ID", null);
          table.MakeReference("DataExtension_ObjectID", "DataExtension", "ObjectID", null);
          table.MakeReference("Publication_ID", "List", "ID", null);
          table.AddReference("SMSMTEvent", "SMSTriggeredSend_SMSTriggeredSendDefinition_ObjectID", "ObjectID");
          table.AddReference("SMSTriggeredSend", "SMSTriggeredSendDefinition_ObjectID", "ObjectID");
          break;
        case "dataextension":
          table.AddReference("SMSTriggeredSendDefinition", "DataExtension_ObjectID", "ObjectID");
          break;
        case "subscriberlist":
          table.MakeReference("Subscriber_ID", "Subscriber", "ID", null);
          table.MakeReference("List_ID", "List", "ID", null);
          break;
        case "suppressionlistcontext":
          table.MakeReference("Definition_ObjectID", "SuppressionListDefinition", "ObjectID", null);
          table.MakeReference("SendClassification_ObjectID", "SendClassification", "ObjectID", null);
          table.MakeReference("SenderProfile_ObjectID", "SenderProfile", "ObjectID", null);
          table.MakeReference("Send_ID", "Send", "ID", null);
          break;
        case "suppressionlistdefinition":
          table.AddReference("SuppressionListContext", "Definition_ObjectID", "ObjectID");
          break;
        case "sendclassification":
          table.AddReference("BusinessUnit", "DefaultSendClassification_ObjectID", "ObjectID");
          table.AddReference("SuppressionListContext", "SendClassification_ObjectID", "ObjectID");
          table.AddReference("TriggeredSendDefinition", "SendClassification_ObjectID", "ObjectID");
          table.AddReference("EmailSendDefinition", "SendClassification_CustomerKey", "CustomerKey");
          break;
        case "triggeredsendsummary":
          table.MakeReference("TriggeredSendDefinition_ObjectID", "TriggeredSendDefinition", "ObjectID", null);
          break;
        case "senderprofile":
          table.MakeReference("AutoForwardTriggeredSend_ObjectID", "TriggeredSendDefinition", "ObjectID", table.EnhancedModel + "_AutoForward_TriggeredSendDefinition");
          table.MakeReference("AutoReplyTriggeredSend_ObjectID", "TriggeredSendDefinition", "ObjectID", table.EnhancedModel + "_AutoReply_TriggeredSendDefinition");
          table.AddReference("SuppressionListContext", "SenderProfile_ObjectID", "ObjectID");
          table.AddReference("TriggeredSendDefinition", "SenderProfile_ObjectID", "ObjectID");
          break;
      }
    }

    /// <summary>
    /// Maps native types to ADO.NET DbType. Object and Enum are carried as strings, and any
    /// unlisted native type throws NotSupportedException with the type's name.
    /// </summary>
    private static System.Data.DbType GetDBType(ExactTargetNativeType exactTargetDataType)
    {
      switch (exactTargetDataType)
      {
        case ExactTargetNativeType.Int16: return System.Data.DbType.Int16;
        case ExactTargetNativeType.Int32: return System.Data.DbType.Int32;
        case ExactTargetNativeType.Int64: return System.Data.DbType.Int64;
        case ExactTargetNativeType.Boolean: return System.Data.DbType.Boolean;
        case ExactTargetNativeType.String: return System.Data.DbType.String;
        case ExactTargetNativeType.Double: return System.Data.DbType.Double;
        case ExactTargetNativeType.Decimal: return System.Data.DbType.Decimal;
        case ExactTargetNativeType.DateTime: return System.Data.DbType.DateTime;
        case ExactTargetNativeType.Date: return System.Data.DbType.Date;
        case ExactTargetNativeType.Time: return System.Data.DbType.Time;
        case ExactTargetNativeType.Guid: return System.Data.DbType.Guid;
        case ExactTargetNativeType.ByteA: return System.Data.DbType.Binary;
        case ExactTargetNativeType.Object: return System.Data.DbType.String;
        case ExactTargetNativeType.Enum: return System.Data.DbType.String;
      }
      throw new NotSupportedException(exactTargetDataType.ToString());
    }

    /// <summary>
    /// Maps DataExtensionField FieldType names: Number becomes Int32, Date becomes DateTime,
    /// Decimal and Boolean keep their kind, and every text-like type becomes String. Matching is
    /// case-sensitive, and any other name throws NotSupportedException.
    /// </summary>
    private static ExactTargetNativeType GetDataType(String typeName)
    {
      switch (typeName)
      {
        case "Text": return ExactTargetNativeType.String;
        case "Number": return ExactTargetNativeType.Int32;
        case "Date": return ExactTargetNativeType.DateTime;
        case "Boolean": return ExactTargetNativeType.Boolean;
        case "Decimal": return ExactTargetNativeType.Decimal;
        case "EmailAddress": return ExactTargetNativeType.String;
        case "Phone": return ExactTargetNativeType.String;
        case "Locale": return ExactTargetNativeType.String;
        case "Base16Encrypted": return ExactTargetNativeType.String;
        case "Base16EncryptedEmail": return ExactTargetNativeType.String;
      }
      throw new NotSupportedException(typeName.ToString());
    }
    #region Fileds
    /// <summary>
    /// Read in PopulateObjects to decide whether data extension tables are loaded.
    /// </summary>
    private readonly IExactTargetSettings _settings;
    private readonly ExactTargetConnection _connection;
    #endregion
  }
}

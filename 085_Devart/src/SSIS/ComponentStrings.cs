namespace Devart.SSIS
{
  /// <summary>
  /// Property names, descriptions and message formats shared by the components. Some constant names
  /// differ from the value they hold, such as IRowEnumerable and CommandFactory, so callers depend
  /// on the value, not the name.
  /// </summary>
  internal static class ComponentStrings
  {
    // Summary:
    //     ErrorDescription
    public const string ErrorDescriptionProperty = "ErrorDescription";

    // Summary:
    //     Please select а {0} connection manager.
    public const string SelectConnectionManagerPrompt = "Please select а {0} connection manager.";
    //
    // Summary:
    //     Test connection succeeded.
    public const string TestConnectionSucceeded = "Test connection succeeded.";
    //
    // Summary:
    //     Are you sure you want to delete the selected Cached ID Storage(s)?
    public const string ConfirmDeleteCachedIdStorages = "Are you sure you want to delete the selected Cached ID Storage(s)?";

    // ConnectionManager properties
    //
    // Summary:
    //     Password
    public const string PasswordProperty = "Password";
    //
    // Summary:
    //     SecurityToken
    public const string SecurityTokenProperty = "SecurityToken";
    //
    // Summary:
    //     ProxyPassword
    public const string ProxyPasswordProperty = "ProxyPassword";
    //
    // Summary:
    //     ClientSecret
    public const string ClientSecretProperty = "ClientSecret";
    //
    // Summary:
    //     RefreshToken
    public const string RefreshTokenProperty = "RefreshToken";
    //
    // Summary:
    //     ConnectionString
    public const string ConnectionStringProperty = "ConnectionString";
    //
    // Summary:
    //     DesignObject
    public const string DesignObjectProperty = "DesignObject";

    // Properties
    //
    // Summary:
    //     BatchSize
    public const string BatchSizeProperty = "BatchSize";
    //
    // Summary:
    //     Specifies the number of rows to be sent as a batch to the server.
    public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
    //
    // Summary:
    //     BufferSize
    public const string BufferSizeProperty = "BufferSize";
    //
    // Summary:
    //     Specifies the max size of local buffer.
    public const string BufferSizeDescription = "Specifies the max size of local buffer.";
    //
    // Summary:
    //     UseBulkApi
    public const string IRowEnumerable = "UseBulkApi";
    //
    // Summary:
    //     Specifies whether to use Bulk API or SOAP API.
    public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
    //
    // Summary:
    //     Action
    public const string ActionProperty = "Action";
    //
    // Summary:
    //     Specifies destination action type.
    public const string ActionDescription = "Specifies destination action type.";
    //
    // Summary:
    //     ExternalId
    public const string ExternalIdProperty = "ExternalId";
    //
    // Summary:
    //     Specifies external identifier field.
    public const string ExternalIdDescription = "Specifies external identifier field.";
    //
    // Summary:
    //     CacheId
    public const string CacheIdProperty = "CacheId";
    //
    // Summary:
    //     Cached id in the local storage.
    public const string CacheIdDescription = "Cached id in the local storage.";
    //
    // Summary:
    //     SourceKey
    public const string SourceKeyProperty = "SourceKey";
    //
    // Summary:
    //     The unique column in the source table that should be associate to the Salesforce
    //     ID.
    public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";

    // Summary:
    //     The name of the Salesforce Object to load or update data.
    public const string ObjectNameDescription = "The name of the Salesforce Object to load or update data.";
    //
    // Summary:
    //     input
    public const string InputName = "input";
    //
    // Summary:
    //     Insert operation
    public const string InsertOperationLabel = "Insert operation";
    //
    // Summary:
    //     Error Output
    public const string ErrorOutputName = "Error Output";
    //
    // Summary:
    //     RecordId Output
    public const string RecordIdOutputName = "RecordId Output";
    //
    // Summary:
    //     RedirectErrorsOnly
    public const string RedirectErrorsOnlyProperty = "RedirectErrorsOnly";
    //
    // Summary:
    //     Redirect only error rows to error output.
    public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
    //
    // Summary:
    //     ParallelBatchProcessing
    public const string ParallelBatchProcessingProperty = "ParallelBatchProcessing";
    //
    // Summary:
    //     Determines whether multiple batches associated with a bulk load operation are
    //     processed by Salesforce in parallel or one at a time. The default is true.
    public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are " + "processed by Salesforce in parallel or one at a time. The default is true.";
    //
    // Summary:
    //     Assignment Rule Id
    public const string AssignmentRuleIdLabel = "Assignment Rule Id";
    //
    // Summary:
    //     Specifies the ID of a specific assignment rule to run for the Case or Lead.
    public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";

    // Summary:
    //     BatchSize
    public const string BatchSizeKey = "BatchSize";
    //
    // Summary:
    //     Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default
    //     value is 500.
    public const string BatchSizeQueryDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
    //
    // Summary:
    //     SelectStatement
    public const string SelectStatementProperty = "SelectStatement";
    //
    // Summary:
    //     Specifies the SQL statement used by the component to extract data from Salesforce.com.
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
    //
    // Summary:
    //     IncludeDeleted
    public const string IncludeDeletedProperty = "IncludeDeleted";
    //
    // Summary:
    //     BulkQuery
    public const string BulkQueryProperty = "BulkQuery";
    //
    // Summary:
    //     Use Bulk API to query large data sets and reduce the number of API requests.
    public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
    //
    // Summary:
    //     Including the deleted records in the result.
    public const string IncludeDeletedDescription = "Including the deleted records in the result.";
    //
    // Summary:
    //     Source Output
    public const string SourceOutputName = "Source Output";
    //
    // Summary:
    //     OptimizeQuery
    public const string OptimizeQueryProperty = "OptimizeQuery";
    //
    // Summary:
    //     Determines whether to use optimizations for retrieving large amount of data. If
    //     True, provider tries to apply ORDER BY and LIMIT to get parts of result set step
    //     by step to avoid possible timeouts. Default value is False.
    public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If " + "True, provider tries to apply ORDER BY and LIMIT to get parts of result set step " + "by step to avoid possible timeouts. Default value is False.";

    // Summary:
    //     Id
    public const string CommandFactory = "Id";
    //
    // Summary:
    //     ErrorDescription
    public const string ErrorDescriptionColumn = "ErrorDescription";

    // Summary:
    //     ReferencedObject
    public const string ReferencedObjectProperty = "ReferencedObject";
    //
    // Summary:
    //     Name of Referenced Object
    public const string ReferencedObjectNameDescription = "Name of Referenced Object";
    //
    // Summary:
    //     ExternalId
    public const string ExternalIdColumn = "ExternalId";
    //
    // Summary:
    //     Specifies external identifier field.
    public const string ExternalIdColumnDescription = "Specifies external identifier field.";
    //
    // Summary:
    //     CachedId
    public const string CachedIdColumn = "CachedId";
    //
    // Summary:
    //     Cached id in the local storage.
    public const string CachedIdColumnDescription = "Cached id in the local storage.";
    //
    // Summary:
    //     RelationshipUpdateMode
    public const string RelationshipUpdateModeProperty = "RelationshipUpdateMode";
    //
    // Summary:
    //     Determines the way to insert related objects - use an external id field or use
    //     cached IDs.
    public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use " + "cached IDs.";
    //
    // Summary:
    //     ExternalIdType
    public const string ExternalIdTypeProperty = "ExternalIdType";
    //
    // Summary:
    //     RelationName
    public const string RelationNameProperty = "RelationName";

    // Summary:
    //     IsPolymorphicReference
    public const string IsPolymorphicReferenceProperty = "IsPolymorphicReference";

    /// <summary>
    /// Marker string for properties that should not appear in the property browser.
    /// </summary>
    public const string NotBrowsableFlag = "NOTBROWSABLE";
    //
    // Summary:
    //     Lookup Object
    public const string LookupObjectName = "Lookup Object";
    //
    // Summary:
    //     The name of the reference CRM Object.
    public const string LookupObjectDescription = "The name of the reference CRM Object.";
    //
    // Summary:
    //     KeyFields
    public const string KeyFieldsProperty = "KeyFields";
    //
    // Summary:
    //     Specify one or more key fields.
    public const string KeyFieldsDescription = "Specify one or more key fields.";

    // Summary:
    //     LookupFields
    public const string LookupFieldsProperty = "LookupFields";
    //
    // Summary:
    //     Specify one or more lookup fields.
    public const string LookupFieldsDescription = "Specify one or more lookup fields.";

    /// <summary>
    /// Property name for the constraints list, next to the key and lookup field properties.
    /// </summary>
    public const string ConstraintsProperty = "Constraints";
    //
    // Summary:
    //     Specify one or more Constraints.
    public const string ConstraintsDescription = "Specify one or more Constraints.";

    // Summary:
    //     NoMatchAsError
    public const string NoMatchAsErrorProperty = "NoMatchAsError";
    //
    // Summary:
    //     Redirect no matching rows to error output.
    public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";

    // Summary:
    //     Lookup Input
    public const string LookupInputName = "Lookup Input";
    //
    // Summary:
    //     Lookup Match Output
    public const string LookupMatchOutputName = "Lookup Match Output";
    //
    // Summary:
    //     Lookup No Match Output
    public const string LookupNoMatchOutputName = "Lookup No Match Output";
    //
    // Summary:
    //     Lookup Error Output
    public const string LookupErrorOutputName = "Lookup Error Output";

    /// <summary>
    /// The {0} in these messages takes the detail text from the caught error.
    /// </summary>
    public const string TestConnectionFailedMessage = "Test connection failed: {0}.";

    public const string PersistedTypeMismatchMessage = "Persisted element is not of type {0}.";

    public const string RetrieveStoragesFailedMessage = "Retrieving storages for cached IDs failed: {0}.";

    public const string DeleteStorageFailedMessage = "Deleting storage for cached IDs failed: {0}.";

    public const string NoServerUrlMessage = "No Server URL (Host) specified.";

    public const string NoDomainMessage = "No domain specified.";

    public const string NoUserNameMessage = "No user name specified.";

    public const string NoLoginPasswordMessage = "No login password specified.";

    public const string NoSecurityTokenMessage = "No security token specified.";

    public const string NoClientIdMessage = "No client id specified.";

    public const string NoClientSecretMessage = "No client secret specified.";

    public const string NoApiKeyMessage = "No API key specified.";

    public const string NoAccessTokenMessage = "No access token specified.";

    public const string NoRefreshTokenMessage = "No refresh token specified.";

    public const string NoAccessTokenSecretMessage = "No access token secret specified.";

    public const string NoConsumerKeyMessage = "No consumer key specified.";

    public const string NoConsumerSecretMessage = "No consumer secret specified.";

    public const string NoCompanyIdMessage = "No company id specified.";

    public const string NoAuthenticationTokenMessage = "No authentication token specified.";

    public const string NoAccountIdMessage = "No account id specified.";

    public const string NoAccountUrlMessage = "No account URL specified.";

    public const string NoCompanyNameMessage = "No company name specified.";

    public const string NoCachedIdStorageSelectedMessage = "No cached ID storages selected for preview.";

    public const string SingleStoragePreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";

    public const string InputNotAllowedMessage = "Has an input when no input should exist.";

    public const string OutputCountMessage = "The component has {0} output but should be one.";

    public const string NoConnectionManagerMessage = "No ConnectionManager specified.";

    /// <summary>
    /// {0} is the type that was given and {1} is the supported connection manager type.
    /// </summary>
    public const string UnsupportedConnectionManagerMessage = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";

    public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";

    public const string OutputColumnCountMessage = "The number of output columns  does not match the data source.";

    public const string ErrorOccurredMessage = "An error occurred with the following error message: \"{0}\"";

    public const string ConnectionManagerNotAssignedMessage = "A connection manager has not been assigned to the {0}.";

    public const string InputCountMessage = "The number of inputs is incorrect. There must be exactly {0} inputs.";

    public const string OutputCountExactMessage = "The number of outputs is incorrect. There must be exactly {0} outputs.";

    public const string OutputCountNumberMessage = "The number of outputs is incorrect. There must be {0} outputs.";

    public const string InputColumnsZeroMessage = "The number of input columns for {0} cannot be zero.";

    public const string OutputColumnsZeroMessage = "The number of output columns for {0} cannot be zero.";

    public const string SchemaFailedMessage = "Failed to get the schema from data source. Detailed error messages are: {0}";

    public const string RelatedObjectsFailedMessage = "Failed to get the related objects from data source. Detailed error messages are: {0}";

    public const string ExternalColumnMissingMessage = "The {0} is mapped to an external metadata column that does not exist.";

    public const string ExternalMetadataZeroMessage = "The number of external metdata columns for {0} cannot be zero.";

    public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n " + "If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";

    public const string ConnectionMustBeOpenMessage = "Connection must be open.";

    public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";

    /// <summary>
    /// {0} is the column and {1} describes its current external definition.
    /// </summary>
    public const string OutputColumnOutOfSyncMessage = "The output column {0} does not match the external column.\r\n" + "The latest column has {1}.\r\nUse advanced editor to update output column.";

    public const string InputColumnOutOfSyncMessage = "The input column {0} does not match the external column.\r\n" + "The latest column has {1}.\r\nUse advanced editor to update input column.";

    public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";

    public const string UnsupportedDataTypeMessage = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";

    public const string OperationExceptionMessage = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";

    public const string LineageIdNotFoundMessage = "Cannot find the column with LineageID {0} in input buffer.";

    public const string MetadataColumnIdZeroMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";

    public const string SqlStatementMissingMessage = "The SQL statement is not specified.";

    public const string LookupObjectMissingMessage = "The lookup object is not specified.";
 
    public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";

    public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";

    public const string IncompatibleDataTypesMessage = "The input column named {0} and external key column named {1} have incompatible data types.";

    /// <summary>
    /// Raised when the loader gives back a number of results that differs from the number of rows
    /// sent.
    /// </summary>
    public const string InvalidResultCountMessage = "Loader returned invalid number of results.";

    public const string UnsupportedActionMessage = "The \"{0}\" component does not support the \"{1}\" action.";

    public const string SourceColumnOutOfSyncMessage = "The {0} has been out of synchronization with the source column.\r\n" + "The latest column has {1}.\r\nUse advanced editor to refresh available source columns.";

    public const string SourceColumnMissingMessage = "The {0} does not exist in the source. It may have been removed or renamed.\r\n" + "Use Advanced Editor to refresh the available source columns if needed.";

    public const string SourceColumnAddedMessage = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";

    public const string LookupColumnOutOfSyncMessage = "The {0} has been out of synchronization with the database column.\r\n" + "The latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";

    public const string LookupColumnMissingMessage = "The {0} does not exist in the database. It may have been removed or renamed.\r\n" + "Use Advanced Editor to refresh the available lookup columns if needed.";

    public const string LookupColumnAddedMessage = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";

    public const string ConnectionNotFoundMessage = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";

    public const string RuntimeConnectionNotFoundMessage = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";

    public const string SalesforceConnectionFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";

    /// <summary>
    /// Thin wrappers around string.Format; a format with more placeholders than arguments throws
    /// FormatException.
    /// </summary>
    public static string FormatMessage(string format, string arg)
    {
      return string.Format(format, arg);
    }

    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }
  }
}

/*
 * Gathers the fixed English strings the SSIS components use in one place: property names, property
 * descriptions, input and output names, and user-facing messages. Several of the messages are
 * composite-format templates with {0} or {1} placeholders. Callers read the constants directly and
 * fill the templates through the two FormatMessage overloads, which only wrap string.Format. No
 * state is kept and no call order matters, but a template's placeholder count decides which
 * overload it must go through.
 */
using System;


namespace Devart.SSIS
{
  /// <summary>
  /// Being static and holding only const fields, the class has no instances. Each const value is
  /// copied into the calling code when that code is compiled, so a changed text takes effect only
  /// after the code that uses it is rebuilt.
  /// </summary>
  internal static class ComponentText
  {
    /// <summary>
    /// Holds the same text as ErrorDescriptionName below, so both name the same column; changing
    /// one without the other makes them stop matching.
    /// </summary>
    public const string ErrorDescriptionColumn = "ErrorDescription";
    /// <summary>
    /// Template with one placeholder; FormatMessage(SelectConnectionManagerMessage, "Sugar") puts
    /// Sugar where {0} stands.
    /// </summary>
    public const string SelectConnectionManagerMessage = "Please select а {0} connection manager.";
    public const string TestConnectionSucceededMessage = "Test connection succeeded.";
    public const string ConfirmDeleteStoragesMessage = "Are you sure you want to delete the selected Cached ID Storage(s)?";
    public const string PasswordProperty = "Password";
    public const string SecurityTokenProperty = "SecurityToken";
    public const string ProxyPasswordProperty = "ProxyPassword";
    public const string ClientSecretProperty = "ClientSecret";
    public const string RefreshTokenProperty = "RefreshToken";
    public const string ConnectionStringProperty = "ConnectionString";
    public const string DesignObjectProperty = "DesignObject";
    /// <summary>
    /// Same value as BatchSizeName further down. It pairs with BatchSizeDescription, while
    /// BatchSizeQueryDescription is a separate text.
    /// </summary>
    public const string BatchSizeProperty = "BatchSize";
    public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
    public const string BufferSizeProperty = "BufferSize";
    public const string BufferSizeDescription = "Specifies the max size of local buffer.";
    public const string UseBulkApiProperty = "UseBulkApi";
    public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
    public const string ActionProperty = "Action";
    public const string ActionDescription = "Specifies destination action type.";
    /// <summary>
    /// ExternalIdProperty and ExternalIdName carry identical text, as do ExternalIdDescription and
    /// ExternalIdFieldDescription, so each pair is interchangeable as a value.
    /// </summary>
    public const string ExternalIdProperty = "ExternalId";
    public const string ExternalIdDescription = "Specifies external identifier field.";
    /// <summary>
    /// CacheIdProperty ("CacheId") and CachedIdProperty ("CachedId") differ by one letter, although
    /// their descriptions hold the same text; a property stored under one name is not found under
    /// the other.
    /// </summary>
    public const string CacheIdProperty = "CacheId";
    public const string CacheIdDescription = "Cached id in the local storage.";
    public const string SourceKeyProperty = "SourceKey";
    public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
    public const string ObjectNameDescription = "The name of the Salesforce Object to load or update data.";
    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string RecordIdOutputName = "RecordId Output";
    public const string RedirectErrorsOnlyProperty = "RedirectErrorsOnly";
    public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
    public const string ParallelBatchProcessingProperty = "ParallelBatchProcessing";
    public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
    public const string AssignmentRuleIdName = "Assignment Rule Id";
    public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
    public const string BatchSizeName = "BatchSize";
    /// <summary>
    /// The limit of 2000 and the default of 500 exist only in this text and nothing here enforces
    /// them, so the text must be kept in step with the code that applies the batch size.
    /// </summary>
    public const string BatchSizeQueryDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
    public const string SelectStatementProperty = "SelectStatement";
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
    public const string IncludeDeletedProperty = "IncludeDeleted";
    public const string BulkQueryProperty = "BulkQuery";
    public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
    public const string IncludeDeletedDescription = "Including the deleted records in the result.";
    public const string SourceOutputName = "Source Output";
    public const string OptimizeQueryProperty = "OptimizeQuery";
    public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
    public const string IdName = "Id";
    public const string ErrorDescriptionName = "ErrorDescription";
    public const string ReferencedObjectProperty = "ReferencedObject";
    public const string ReferencedObjectDescription = "Name of Referenced Object";
    public const string ExternalIdName = "ExternalId";
    public const string ExternalIdFieldDescription = "Specifies external identifier field.";
    public const string CachedIdProperty = "CachedId";
    public const string CachedIdDescription = "Cached id in the local storage.";
    public const string RelationshipUpdateModeProperty = "RelationshipUpdateMode";
    public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use cached IDs.";
    public const string ExternalIdTypeProperty = "ExternalIdType";
    public const string RelationNameProperty = "RelationName";
    public const string IsPolymorphicReferenceProperty = "IsPolymorphicReference";
    public const string NotBrowsableFlag = "NOTBROWSABLE";
    public const string LookupObjectName = "Lookup Object";
    public const string LookupObjectDescription = "The name of the reference CRM Object.";
    public const string KeyFieldsProperty = "KeyFields";
    public const string KeyFieldsDescription = "Specify one or more key fields.";
    public const string LookupFieldsProperty = "LookupFields";
    public const string LookupFieldsDescription = "Specify one or more lookup fields.";
    public const string ConstraintsProperty = "Constraints";
    public const string ConstraintsDescription = "Specify one or more Constraints.";
    public const string NoMatchAsErrorProperty = "NoMatchAsError";
    public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
    public const string LookupInputName = "Lookup Input";
    public const string LookupMatchOutputName = "Lookup Match Output";
    public const string LookupNoMatchOutputName = "Lookup No Match Output";
    public const string LookupErrorOutputName = "Lookup Error Output";
    /// <summary>
    /// The placeholder comes just before a closing period:
    /// FormatMessage(TestConnectionFailedMessage, "timeout") gives "Test connection failed:
    /// timeout.".
    /// </summary>
    public const string TestConnectionFailedMessage = "Test connection failed: {0}.";
    public const string PersistedElementTypeMessage = "Persisted element is not of type {0}.";
    /// <summary>
    /// This and DeleteStorageFailedMessage follow the same pattern, with the failure text filling
    /// {0} before the final period.
    /// </summary>
    public const string RetrieveStoragesFailedMessage = "Retrieving storages for cached IDs failed: {0}.";
    public const string DeleteStorageFailedMessage = "Deleting storage for cached IDs failed: {0}.";
    /// <summary>
    /// The Missing...Message texts below have no placeholders and are used as they stand; passing
    /// one through FormatMessage returns it unchanged.
    /// </summary>
    public const string MissingServerUrlMessage = "No Server URL (Host) specified.";
    public const string MissingDomainMessage = "No domain specified.";
    public const string MissingUserNameMessage = "No user name specified.";
    public const string MissingPasswordMessage = "No login password specified.";
    public const string MissingSecurityTokenMessage = "No security token specified.";
    public const string MissingClientIdMessage = "No client id specified.";
    public const string MissingClientSecretMessage = "No client secret specified.";
    public const string MissingApiKeyMessage = "No API key specified.";
    public const string MissingAccessTokenMessage = "No access token specified.";
    public const string MissingRefreshTokenMessage = "No refresh token specified.";
    public const string MissingAccessTokenSecretMessage = "No access token secret specified.";
    public const string MissingConsumerKeyMessage = "No consumer key specified.";
    public const string MissingConsumerSecretMessage = "No consumer secret specified.";
    public const string MissingCompanyIdMessage = "No company id specified.";
    public const string MissingAuthenticationTokenMessage = "No authentication token specified.";
    public const string MissingAccountIdMessage = "No account id specified.";
    public const string MissingAccountUrlMessage = "No account URL specified.";
    public const string MissingCompanyNameMessage = "No company name specified.";
    public const string NoStorageSelectedMessage = "No cached ID storages selected for preview.";
    public const string SingleStorageRequiredMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";
    public const string UnexpectedInputMessage = "Has an input when no input should exist.";
    /// <summary>
    /// {0} receives the actual output count as text; "2" gives "The component has 2 output but
    /// should be one."
    /// </summary>
    public const string OutputCountSingleMessage = "The component has {0} output but should be one.";
    public const string MissingConnectionManagerMessage = "No ConnectionManager specified.";
    /// <summary>
    /// Needs the two-argument overload, and each value lands inside the quotes already escaped in
    /// the literal; arguments "A" and "B" give: Unsupported connection manager type 'A'. Only "B"
    /// connection managers are supported.
    /// </summary>
    public const string UnsupportedConnectionTypeMessage = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
    public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
    public const string ErrorOccurredMessage = "An error occurred with the following error message: \"{0}\"";
    public const string ConnectionManagerNotAssignedMessage = "A connection manager has not been assigned to the {0}.";
    /// <summary>
    /// InputCountExactMessage, OutputCountExactMessage and OutputCountRangeMessage each take the
    /// expected count as {0} and fit the one-argument overload.
    /// </summary>
    public const string InputCountExactMessage = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string OutputCountExactMessage = "The number of outputs is incorrect. There must be exactly {0} outputs.";
    public const string OutputCountRangeMessage = "The number of outputs is incorrect. There must be {0} outputs.";
    public const string InputColumnsZeroMessage = "The number of input columns for {0} cannot be zero.";
    public const string OutputColumnsZeroMessage = "The number of output columns for {0} cannot be zero.";
    /// <summary>
    /// This and RelatedObjectsFailedMessage put the detailed error text at the very end, so a
    /// multi-line argument simply continues the message.
    /// </summary>
    public const string SchemaRetrievalFailedMessage = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string RelatedObjectsFailedMessage = "Failed to get the related objects from data source. Detailed error messages are: {0}";
    public const string UnmappedExternalColumnMessage = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalColumnsZeroMessage = "The number of external metdata columns for {0} cannot be zero.";
    /// <summary>
    /// Contains a \r\n break followed by a space, so wherever line breaks are honoured, the second
    /// sentence starts on a new line with a leading space.
    /// </summary>
    public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string ConnectionMustBeOpenMessage = "Connection must be open.";
    public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
    /// <summary>
    /// The out-of-sync templates here and further down need two arguments: {0} names the column and
    /// {1} follows "The latest column has" on its own line. With the one-argument overload,
    /// string.Format would throw FormatException on {1}.
    /// </summary>
    public const string OutputColumnOutOfSyncMessage = "The output column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
    public const string InputColumnOutOfSyncMessage = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
    public const string InvalidInputMappingMessage = "The input column mapping is not valid.";
    /// <summary>
    /// {0} receives the data type and {1} the column name, in the order they appear in the
    /// sentence.
    /// </summary>
    public const string UnsupportedDataTypeMessage = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    /// <summary>
    /// {0} names the operation, and {1} is the provider's message on the next line.
    /// </summary>
    public const string ProviderExceptionMessage = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
    /// <summary>
    /// Both overloads take only strings, so a numeric LineageID must be converted to text before it
    /// fills {0}.
    /// </summary>
    public const string LineageIdNotFoundMessage = "Cannot find the column with LineageID {0} in input buffer.";
    public const string InvalidExternalMappingMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementMissingMessage = "The SQL statement is not specified.";
    public const string LookupObjectMissingMessage = "The lookup object is not specified.";
    public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";
    public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";
    public const string IncompatibleDataTypesMessage = "The input column named {0} and external key column named {1} have incompatible data types.";
    public const string InvalidLoaderResultsMessage = "Loader returned invalid number of results.";
    /// <summary>
    /// Arguments "X" and "Y" give: The "X" component does not support the "Y" action.
    /// </summary>
    public const string UnsupportedActionMessage = "The \"{0}\" component does not support the \"{1}\" action.";
    public const string SourceColumnOutOfSyncMessage = "The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.";
    /// <summary>
    /// The missing and added templates for source and lookup columns use only {0}, unlike the
    /// out-of-sync ones.
    /// </summary>
    public const string SourceColumnMissingMessage = "The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.";
    public const string SourceColumnAddedMessage = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";
    public const string LookupColumnOutOfSyncMessage = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";
    public const string LookupColumnMissingMessage = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available lookup columns if needed.";
    public const string LookupColumnAddedMessage = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";
    /// <summary>
    /// This takes a connection name and RuntimeConnectionNotFoundMessage takes an ID, each as {0}
    /// inside quotes.
    /// </summary>
    public const string ConnectionNotFoundMessage = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundMessage = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string SalesforceConnectionFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";

    /// <summary>
    /// Fills a one-placeholder template by handing it to string.Format with the argument as an
    /// object. A null arg0 becomes an empty string in the result, and a null format throws
    /// ArgumentNullException. A template that refers to {1} throws FormatException, because only
    /// index 0 exists.
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, (object) arg0);
    }

    /// <summary>
    /// Two-argument form for templates that use {0} and {1}. string.Format ignores surplus
    /// arguments, so a one-placeholder template silently drops arg1. For example,
    /// OutputColumnOutOfSyncMessage with "Name" and "length 50" puts Name in the first sentence and
    /// "The latest column has length 50." after the first line break.
    /// </summary>
    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, (object) arg0, (object) arg1);
    }
  }
}

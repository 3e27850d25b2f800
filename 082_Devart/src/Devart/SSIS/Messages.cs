/*
 * Holds the fixed texts that the components share: property and column names, their descriptions,
 * output names, and error and status messages. All of them are compile-time constants, plus two
 * helpers that fill placeholders. Texts containing {0} or {1} are complete only after formatting
 * with that many arguments, and the rest are used as written. Several constants share one value,
 * so either name of such a pair matches the same property or column.
 */
namespace Devart.SSIS
{
  /// <summary>
  /// The class holds no state. Each const value is copied into the code that uses it when that code
  /// is compiled.
  /// </summary>
  internal static class Messages
  {
    /// <summary>
    /// Same value as ErrorDescriptionColumnName, so code using either name refers to the same
    /// column.
    /// </summary>
    public const string ErrorDescriptionName = "ErrorDescription";

    /// <summary>
    /// Calls string.Format with one argument. A format containing {1} throws FormatException, and a
    /// null arg0 leaves {0} empty. For example, TestConnectionFailedMessage with "timeout" gives
    /// "Test connection failed: timeout.".
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, (object) arg0);
    }

    /// <summary>
    /// The two-argument form, for texts with {0} and {1}. ActionNotSupportedMessage with
    /// "Destination" and "Delete" gives: The "Destination" component does not support the "Delete"
    /// action. An argument with no placeholder is ignored, as string.Format does.
    /// </summary>
    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, (object) arg0, (object) arg1);
    }

    /// <summary>
    /// Has one placeholder, so it goes through the one-argument FormatMessage.
    /// </summary>
    public const string SelectConnectionManagerMessage = "Please select а {0} connection manager.";
    public const string TestConnectionSucceededMessage = "Test connection succeeded.";
    public const string DeleteCachedIdConfirmationMessage = "Are you sure you want to delete the selected Cached ID Storage(s)?";
    /// <summary>
    /// The names from here to DesignObjectName have no description constants, unlike most of the
    /// property names that follow.
    /// </summary>
    public const string PasswordName = "Password";
    public const string SecurityTokenName = "SecurityToken";
    public const string ProxyPasswordName = "ProxyPassword";
    public const string ClientSecretName = "ClientSecret";
    public const string RefreshTokenName = "RefreshToken";
    public const string ConnectionStringName = "ConnectionString";
    public const string DesignObjectName = "DesignObject";
    /// <summary>
    /// Same value as QueryBatchSizeName. The BigQuery destination looks up a property by this
    /// literal name and overwrites its description with a byte-size text, so it does not show the
    /// row-count wording of BatchSizeDescription.
    /// </summary>
    public const string BatchSizeName = "BatchSize";
    public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
    public const string BufferSizeName = "BufferSize";
    public const string BufferSizeDescription = "Specifies the max size of local buffer.";
    public const string UseBulkApiName = "UseBulkApi";
    public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
    public const string ActionName = "Action";
    public const string ActionDescription = "Specifies destination action type.";
    public const string ExternalIdName = "ExternalId";
    public const string ExternalIdDescription = "Specifies external identifier field.";
    /// <summary>
    /// CacheIdName and CachedIdName differ by one letter and are separate names, yet
    /// CacheIdDescription and CachedIdDescription hold identical text.
    /// </summary>
    public const string CacheIdName = "CacheId";
    public const string CacheIdDescription = "Cached id in the local storage.";
    public const string SourceKeyName = "SourceKey";
    public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
    public const string SalesforceObjectNameDescription = "The name of the Salesforce Object to load or update data.";
    /// <summary>
    /// Input and output names are display names and may contain spaces, as InsertOperationName and
    /// ErrorOutputName do.
    /// </summary>
    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string RecordIdOutputName = "RecordId Output";
    public const string RedirectErrorsOnlyName = "RedirectErrorsOnly";
    public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
    public const string ParallelBatchProcessingName = "ParallelBatchProcessing";
    /// <summary>
    /// The default stated in this description is only text. Nothing in this class sets or checks
    /// it.
    /// </summary>
    public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
    public const string AssignmentRuleIdName = "Assignment Rule Id";
    public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
    /// <summary>
    /// Shares the value BatchSize with BatchSizeName but has its own description for query batches.
    /// </summary>
    public const string QueryBatchSizeName = "BatchSize";
    /// <summary>
    /// The maximum of 2000 and the default of 500 exist only as words here. No code in this class
    /// enforces them.
    /// </summary>
    public const string QueryBatchSizeDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
    public const string SelectStatementName = "SelectStatement";
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
    public const string IncludeDeletedName = "IncludeDeleted";
    public const string BulkQueryName = "BulkQuery";
    public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
    /// <summary>
    /// Declared after the BulkQuery pair, away from IncludeDeletedName. Declaration order has no
    /// effect on constant values.
    /// </summary>
    public const string IncludeDeletedDescription = "Including the deleted records in the result.";
    public const string SourceOutputName = "Source Output";
    public const string OptimizeQueryName = "OptimizeQuery";
    public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
    public const string IdName = "Id";
    public const string ErrorDescriptionColumnName = "ErrorDescription";
    public const string ReferencedObjectName = "ReferencedObject";
    public const string ReferencedObjectDescription = "Name of Referenced Object";
    /// <summary>
    /// ExternalIdColumnName and ExternalIdColumnDescription repeat ExternalIdName and
    /// ExternalIdDescription exactly.
    /// </summary>
    public const string ExternalIdColumnName = "ExternalId";
    public const string ExternalIdColumnDescription = "Specifies external identifier field.";
    public const string CachedIdName = "CachedId";
    public const string CachedIdDescription = "Cached id in the local storage.";
    public const string RelationshipUpdateModeName = "RelationshipUpdateMode";
    public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use cached IDs.";
    /// <summary>
    /// ExternalIdTypeName, RelationNameName and IsPolymorphicReferenceName have no description
    /// constants.
    /// </summary>
    public const string ExternalIdTypeName = "ExternalIdType";
    public const string RelationNameName = "RelationName";
    public const string IsPolymorphicReferenceName = "IsPolymorphicReference";
    /// <summary>
    /// Written in upper case, unlike the other names, so a case-sensitive comparison matches only
    /// this exact spelling.
    /// </summary>
    public const string NotBrowsableName = "NOTBROWSABLE";
    /// <summary>
    /// The object and output names from here to LookupErrorOutputName contain spaces, while
    /// KeyFieldsName, LookupFieldsName, ConstraintsName and NoMatchAsErrorName do not.
    /// </summary>
    public const string LookupObjectName = "Lookup Object";
    public const string LookupObjectDescription = "The name of the reference CRM Object.";
    public const string KeyFieldsName = "KeyFields";
    public const string KeyFieldsDescription = "Specify one or more key fields.";
    public const string LookupFieldsName = "LookupFields";
    public const string LookupFieldsDescription = "Specify one or more lookup fields.";
    public const string ConstraintsName = "Constraints";
    public const string ConstraintsDescription = "Specify one or more Constraints.";
    public const string NoMatchAsErrorName = "NoMatchAsError";
    public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
    public const string LookupInputName = "Lookup Input";
    public const string LookupMatchOutputName = "Lookup Match Output";
    public const string LookupNoMatchOutputName = "Lookup No Match Output";
    public const string LookupErrorOutputName = "Lookup Error Output";
    /// <summary>
    /// From here on are messages. Those with {0} or {1} must be formatted first, and the rest are
    /// complete as written.
    /// </summary>
    public const string TestConnectionFailedMessage = "Test connection failed: {0}.";
    public const string PersistedElementTypeMessage = "Persisted element is not of type {0}.";
    public const string RetrievingStoragesFailedMessage = "Retrieving storages for cached IDs failed: {0}.";
    public const string DeletingStorageFailedMessage = "Deleting storage for cached IDs failed: {0}.";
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
    public const string NoCachedIdStoragesPreviewMessage = "No cached ID storages selected for preview.";
    public const string OnlyOneStoragePreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";
    public const string HasInputMessage = "Has an input when no input should exist.";
    /// <summary>
    /// FormatMessage accepts only strings, so the count is passed as text. For example, "2" gives
    /// "The component has 2 output but should be one.".
    /// </summary>
    public const string OutputCountSingleMessage = "The component has {0} output but should be one.";
    public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
    /// <summary>
    /// Takes two arguments. The first appears in single quotes and the second in escaped double
    /// quotes.
    /// </summary>
    public const string UnsupportedConnectionManagerMessage = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
    public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
    /// <summary>
    /// {0} sits inside escaped double quotes, so the inserted provider message appears quoted.
    /// </summary>
    public const string ProviderErrorMessage = "An error occurred with the following error message: \"{0}\"";
    /// <summary>
    /// Each text from here to OutputColumnsZeroMessage takes exactly one argument.
    /// </summary>
    public const string ConnectionManagerNotAssignedMessage = "A connection manager has not been assigned to the {0}.";
    public const string InputCountExactMessage = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string OutputCountExactMessage = "The number of outputs is incorrect. There must be exactly {0} outputs.";
    public const string OutputCountMessage = "The number of outputs is incorrect. There must be {0} outputs.";
    public const string InputColumnsZeroMessage = "The number of input columns for {0} cannot be zero.";
    public const string OutputColumnsZeroMessage = "The number of output columns for {0} cannot be zero.";
    /// <summary>
    /// {0} comes last, so the detailed error text follows the fixed sentence.
    /// </summary>
    public const string SchemaFailedMessage = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string RelatedObjectsFailedMessage = "Failed to get the related objects from data source. Detailed error messages are: {0}";
    public const string ExternalColumnMissingMessage = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataZeroMessage = "The number of external metdata columns for {0} cannot be zero.";
    /// <summary>
    /// Contains an embedded \r\n, so the text always breaks into two lines with a Windows line
    /// ending, whatever Environment.NewLine is.
    /// </summary>
    public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string ConnectionNotOpenMessage = "Connection must be open.";
    public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
    /// <summary>
    /// {0} and {1} fall on separate lines because of the embedded line breaks. Format it with the
    /// two-argument FormatMessage.
    /// </summary>
    public const string OutputColumnOutOfSyncMessage = "The output column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
    public const string InputColumnOutOfSyncMessage = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
    public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";
    public const string UnsupportedDataTypeMessage = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    public const string OperationExceptionMessage = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
    /// <summary>
    /// Same wording as the literal the BigQuery destination throws when a mapped column's LineageID
    /// is missing from the input buffer. Changing one does not change the other.
    /// </summary>
    public const string LineageIdNotFoundMessage = "Cannot find the column with LineageID {0} in input buffer.";
    public const string ExternalMetadataMappingInvalidMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementMissingMessage = "The SQL statement is not specified.";
    public const string LookupObjectMissingMessage = "The lookup object is not specified.";
    public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";
    public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";
    /// <summary>
    /// Takes two arguments: {0} is the input column name and {1} is the external key column name.
    /// </summary>
    public const string IncompatibleDataTypesMessage = "The input column named {0} and external key column named {1} have incompatible data types.";
    public const string InvalidResultCountMessage = "Loader returned invalid number of results.";
    public const string ActionNotSupportedMessage = "The \"{0}\" component does not support the \"{1}\" action.";
    /// <summary>
    /// This text and DatabaseColumnOutOfSyncMessage take two arguments. SourceColumnMissingMessage,
    /// NewSourceColumnMessage, DatabaseColumnMissingMessage and NewDatabaseColumnMessage take one.
    /// </summary>
    public const string SourceOutOfSyncMessage = "The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.";
    public const string SourceColumnMissingMessage = "The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.";
    public const string NewSourceColumnMessage = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";
    public const string DatabaseColumnOutOfSyncMessage = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";
    public const string DatabaseColumnMissingMessage = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available lookup columns if needed.";
    public const string NewDatabaseColumnMessage = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";
    /// <summary>
    /// {0} appears between escaped double quotes here and in RuntimeConnectionNotFoundMessage,
    /// where it holds the connection manager ID.
    /// </summary>
    public const string ConnectionNotFoundMessage = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundMessage = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    /// <summary>
    /// This last message has no placeholder and is used as written.
    /// </summary>
    public const string SalesforceConnectionMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";
  }
}

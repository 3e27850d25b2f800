/*
 * Holds the custom property names and their descriptions, the input and output names, and the
 * user-facing messages of the SSIS components, plus two helpers that fill placeholders. Constants
 * ending in Format contain {0} or {1} and are meant to go through FormatMessage; the others are
 * finished text. Several property-name constants share one string value and so address the same
 * persisted property.
 */
namespace Devart.SSIS
{
  /// <summary>
  /// Property names and messages of the components.
  /// </summary>
  internal static class ComponentStrings
  {
    /// <summary>
    /// Has the same value as ErrorDescriptionName; renaming only one of them would make the two
    /// refer to different names.
    /// </summary>
    public const string ErrorDescriptionKey = "ErrorDescription";
    /// <summary>
    /// Filled with a connection label through the one-argument FormatMessage.
    /// </summary>
    public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
    public const string TestConnectionSuccessMessage = "Test connection succeeded.";
    /// <summary>
    /// The "(s)" lets one prompt serve both single and multiple selections.
    /// </summary>
    public const string CachedIdDeleteConfirmation = "Are you sure you want to delete the selected Cached ID Storage(s)?";
    public const string Password = "Password";
    /// <summary>
    /// These secret names are written without spaces, unlike the spaced connection-string keys such
    /// as "Security Token" used by SalesforceConnectionManagerInfo, so the two sets are not
    /// interchangeable.
    /// </summary>
    public const string SecurityToken = "SecurityToken";
    public const string ProxyPassword = "ProxyPassword";
    public const string ClientSecret = "ClientSecret";
    public const string RefreshToken = "RefreshToken";
    public const string ConnectionString = "ConnectionString";
    /// <summary>
    /// Same value as ConnectionManagerBase3.DesignObject, the key TablesListConverter reads from
    /// the component's custom properties.
    /// </summary>
    public const string DesignObject = "DesignObject";
    /// <summary>
    /// QueryBatchSize has the same value, so the source and destination batch settings persist
    /// under one property name with different descriptions.
    /// </summary>
    public const string BatchSize = "BatchSize";
    public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
    public const string BufferSize = "BufferSize";
    public const string BufferSizeDescription = "Specifies the max size of local buffer.";
    public const string UseBulkApi = "UseBulkApi";
    public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
    /// <summary>
    /// Each property name here is followed by its matching Description constant, which supplies the
    /// text shown for that property.
    /// </summary>
    public const string Action = "Action";
    public const string ActionDescription = "Specifies destination action type.";
    public const string ExternalId = "ExternalId";
    public const string ExternalIdDescription = "Specifies external identifier field.";
    public const string CacheId = "CacheId";
    public const string CacheIdDescription = "Cached id in the local storage.";
    public const string SourceKey = "SourceKey";
    public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
    public const string SalesforceObjectNameDescription = "The name of the Salesforce Object to load or update data.";
    /// <summary>
    /// Names given to the destination's input and outputs; RecordIdOutputName is a third output
    /// alongside the insert and error outputs.
    /// </summary>
    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string RecordIdOutputName = "RecordId Output";
    public const string RedirectErrorsOnly = "RedirectErrorsOnly";
    public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
    /// <summary>
    /// These constants only hold text; the default named in this description, and the maximum and
    /// default in QueryBatchSizeDescription, are not enforced by this class.
    /// </summary>
    public const string ParallelBatchProcessing = "ParallelBatchProcessing";
    public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
    /// <summary>
    /// Unlike the other property names this value contains spaces, so lookups must use the constant
    /// rather than a guessed spelling.
    /// </summary>
    public const string AssignmentRuleId = "Assignment Rule Id";
    public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
    public const string QueryBatchSize = "BatchSize";
    public const string QueryBatchSizeDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
    public const string SelectStatement = "SelectStatement";
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
    /// <summary>
    /// IncludeDeleted and its description are split by the BulkQuery pair; the pairing goes by
    /// name, not by position.
    /// </summary>
    public const string IncludeDeleted = "IncludeDeleted";
    public const string BulkQuery = "BulkQuery";
    public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
    public const string IncludeDeletedDescription = "Including the deleted records in the result.";
    public const string SourceOutputName = "Source Output";
    public const string OptimizeQuery = "OptimizeQuery";
    public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
    /// <summary>
    /// Id and ErrorDescriptionName name columns rather than custom properties.
    /// </summary>
    public const string Id = "Id";
    public const string ErrorDescriptionName = "ErrorDescription";
    public const string ReferencedObject = "ReferencedObject";
    public const string ReferencedObjectDescription = "Name of Referenced Object";
    /// <summary>
    /// Equal to ExternalId, so the lookup and destination external-id settings share one property
    /// name.
    /// </summary>
    public const string LookupExternalId = "ExternalId";
    public const string LookupExternalIdDescription = "Specifies external identifier field.";
    /// <summary>
    /// "CachedId" differs from CacheId's "CacheId", so these two are distinct properties despite
    /// the similar meaning.
    /// </summary>
    public const string LookupCachedId = "CachedId";
    public const string LookupCachedIdDescription = "Cached id in the local storage.";
    public const string RelationshipUpdateMode = "RelationshipUpdateMode";
    public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use cached IDs.";
    /// <summary>
    /// ExternalIdType, RelationName and IsPolymorphicReference have no description constants.
    /// </summary>
    public const string ExternalIdType = "ExternalIdType";
    public const string RelationName = "RelationName";
    public const string IsPolymorphicReference = "IsPolymorphicReference";
    /// <summary>
    /// Kept in upper case as it stands; code comparing against it must use this exact value.
    /// </summary>
    public const string NotBrowsable = "NOTBROWSABLE";
    /// <summary>
    /// Contains a space, like the lookup input and output names below.
    /// </summary>
    public const string LookupObjectName = "Lookup Object";
    public const string LookupObjectDescription = "The name of the reference CRM Object.";
    /// <summary>
    /// KeyFields, LookupFields and Constraints each take one or more entries, as their descriptions
    /// state.
    /// </summary>
    public const string KeyFields = "KeyFields";
    public const string KeyFieldsDescription = "Specify one or more key fields.";
    public const string LookupFields = "LookupFields";
    public const string LookupFieldsDescription = "Specify one or more lookup fields.";
    public const string Constraints = "Constraints";
    public const string ConstraintsDescription = "Specify one or more Constraints.";
    public const string NoMatchAsError = "NoMatchAsError";
    public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
    /// <summary>
    /// The lookup component's single input and three outputs: match, no match and error.
    /// </summary>
    public const string LookupInputName = "Lookup Input";
    public const string LookupMatchOutputName = "Lookup Match Output";
    public const string LookupNoMatchOutputName = "Lookup No Match Output";
    public const string LookupErrorOutputName = "Lookup Error Output";

    // error messages
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    /// <summary>
    /// {0} is filled with the expected type name.
    /// </summary>
    public const string PersistedTypeMismatchFormat = "Persisted element is not of type {0}.";
    /// <summary>
    /// Both cached-ID storage formats take the failure message as {0}.
    /// </summary>
    public const string CachedIdRetrieveFailedFormat = "Retrieving storages for cached IDs failed: {0}.";
    public const string CachedIdDeleteFailedFormat = "Deleting storage for cached IDs failed: {0}.";
    /// <summary>
    /// Messages from here down to NoCompanyNameMessage have no placeholders and no braces, so they
    /// can be shown directly or passed through FormatMessage unchanged.
    /// </summary>
    public const string NoServerUrlMessage = "No Server URL (Host) specified.";
    public const string NoDomainMessage = "No domain specified.";
    public const string NoUserNameMessage = "No user name specified.";
    public const string NoPasswordMessage = "No login password specified.";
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
    public const string NoCachedIdPreviewMessage = "No cached ID storages selected for preview.";
    public const string SingleCachedIdPreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";
    public const string UnexpectedInputMessage = "Has an input when no input should exist.";
    /// <summary>
    /// Despite the Message suffix, this string holds a {0} placeholder, so it must go through
    /// FormatMessage to show the count.
    /// </summary>
    public const string OutputCountMessage = "The component has {0} output but should be one.";
    public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
    /// <summary>
    /// Takes two arguments, the rejected type and the supported type, so it needs the two-argument
    /// FormatMessage; the one-argument overload throws FormatException on {1}.
    /// </summary>
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
    public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
    public const string ErrorOccurredFormat = "An error occurred with the following error message: \"{0}\"";
    public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
    public const string InvalidInputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    /// <summary>
    /// InvalidOutputCountFormat and InvalidOutputCountExactFormat differ only in the word
    /// "exactly"; both take the count as {0}.
    /// </summary>
    public const string InvalidOutputCountFormat = "The number of outputs is incorrect. There must be exactly {0} outputs.";
    public const string InvalidOutputCountExactFormat = "The number of outputs is incorrect. There must be {0} outputs.";
    public const string InputColumnsZeroFormat = "The number of input columns for {0} cannot be zero.";
    public const string OutputColumnsZeroFormat = "The number of output columns for {0} cannot be zero.";
    /// <summary>
    /// {0} receives the detailed error text gathered while reading the schema or related objects.
    /// </summary>
    public const string SchemaFetchFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string RelatedObjectsFetchFailedFormat = "Failed to get the related objects from data source. Detailed error messages are: {0}";
    public const string ExternalMetadataColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataColumnsZeroFormat = "The number of external metdata columns for {0} cannot be zero.";
    /// <summary>
    /// The second line begins with a space after the line break.
    /// </summary>
    public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n " +
                                                      "If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string ConnectionMustBeOpenMessage = "Connection must be open.";
    public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
    /// <summary>
    /// {0} is the column name and {1} describes the latest external column; the message spans three
    /// lines separated by CR LF.
    /// </summary>
    public const string OutputColumnUpdateFormat = "The output column {0} does not match the external column.\r\n" +
                                                   "The latest column has {1}.\r\n" +
                                                   "Use advanced editor to update output column.";
    public const string InputColumnUpdateFormat = "The input column {0} does not match the external column.\r\n" +
                                                  "The latest column has {1}.\r\n" +
                                                  "Use advanced editor to update input column.";
    public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";
    public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    /// <summary>
    /// {0} names the operation and {1} carries the provider's message, so only the two-argument
    /// overload fits.
    /// </summary>
    public const string ProviderExceptionFormat = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
    /// <summary>
    /// FormatMessage takes strings only, so a numeric lineage ID must be converted to text before
    /// it is passed.
    /// </summary>
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
    public const string InvalidExternalColumnIdMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementNotSpecifiedMessage = "The SQL statement is not specified.";
    public const string LookupObjectNotSpecifiedMessage = "The lookup object is not specified.";
    public const string DestinationObjectNotSpecifiedMessage = "A destination salesforce object has not been specified.";
    public const string CrmObjectNameNotSpecifiedMessage = "The name of the crm object is not specified.";
    /// <summary>
    /// {0} is the input column name and {1} the external key column name.
    /// </summary>
    public const string IncompatibleDataTypesFormat = "The input column named {0} and external key column named {1} have incompatible data types.";
    public const string InvalidLoaderResultsMessage = "Loader returned invalid number of results.";
    /// <summary>
    /// {0} is the component name and {1} the action name.
    /// </summary>
    public const string UnsupportedActionFormat = "The \"{0}\" component does not support the \"{1}\" action.";
    /// <summary>
    /// The source and lookup families use the same three formats (out of sync, missing, added) and
    /// differ only in which columns the last sentence says to refresh.
    /// </summary>
    public const string SourceOutOfSyncFormat = "The {0} has been out of synchronization with the source column.\r\n" +
                                                "The latest column has {1}.\r\n" +
                                                "Use advanced editor to refresh available source columns.";
    public const string SourceColumnMissingFormat = "The {0} does not exist in the source. It may have been removed or renamed.\r\n" +
                                                    "Use Advanced Editor to refresh the available source columns if needed.";
    public const string SourceColumnAddedFormat = "A new column with name {0} has been added to the external source object. " +
                                                  "Use advanced editor to refresh available source columns if needed.";
    public const string LookupOutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\n" +
                                                "The latest column has {1}.\r\n" +
                                                "Use advanced editor to refresh available lookup columns.";
    public const string LookupColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\n" +
                                                    "Use Advanced Editor to refresh the available lookup columns if needed.";
    public const string LookupColumnAddedFormat = "A new column with name {0} has been added to the external database table. " +
                                                  "Use advanced editor to refresh available lookup columns if needed.";
    /// <summary>
    /// {0} is the connection name here, while RuntimeConnectionNotFoundFormat takes the connection
    /// manager ID.
    /// </summary>
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    /// <summary>
    /// Finished text with the provider name built in, so it needs no formatting.
    /// </summary>
    public const string SalesforceConnectionAcquireFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";

    /// <summary>
    /// Wraps string.Format: only the format is parsed, so braces inside arg0 are inserted as is,
    /// and a null argument becomes empty text. A format that uses {1} throws FormatException here.
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, arg0);
    }

    /// <summary>
    /// Use this overload for formats that reference both {0} and {1}.
    /// </summary>
    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }
  }
}

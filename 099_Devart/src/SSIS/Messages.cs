/*
 * Gathers the fixed text used across the SSIS components: property names, the descriptions shown
 * beside them, input and output names, and user-facing error and status messages. Most entries are
 * plain constants used as they are. Templates with {0} or {1} placeholders are filled in by the
 * two FormatMessage helpers, which pass their string arguments straight to string.Format. The
 * class holds no state, so any member can be used at any point without setup.
 */
namespace Devart.SSIS
{
    /// <summary>
    /// Every member here is a const, so each use is compiled with the literal text copied in rather
    /// than read from this class at run time.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// Holds the same text as ErrorDescriptionProperty, but the two are separate constants, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public const string ErrorDescriptionColumn = "ErrorDescription";
        /// <summary>
        /// Template with a single {0} slot, meant for the one-argument FormatMessage overload.
        /// </summary>
        public const string SelectConnectionManagerMessage = "Please select а {0} connection manager.";
        public const string TestConnectionSucceeded = "Test connection succeeded.";
        public const string ConfirmDeleteStorages = "Are you sure you want to delete the selected Cached ID Storage(s)?";
        /// <summary>
        /// The credential entries from here to RefreshTokenProperty are only property names; no
        /// credential values are kept in this class.
        /// </summary>
        public const string PasswordProperty = "Password";
        public const string SecurityTokenProperty = "SecurityToken";
        public const string ProxyPasswordProperty = "ProxyPassword";
        public const string ClientSecretProperty = "ClientSecret";
        public const string RefreshTokenProperty = "RefreshToken";
        public const string ConnectionStringProperty = "ConnectionString";
        public const string DesignObjectProperty = "DesignObject";
        /// <summary>
        /// Shares its text with QueryBatchSizeProperty; the two are independent constants and can
        /// drift apart if only one is edited.
        /// </summary>
        public const string BatchSizeProperty = "BatchSize";
        /// <summary>
        /// Most ...Description constants sit directly after the ...Property constant they describe,
        /// so keep such pairs together when adding entries.
        /// </summary>
        public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
        public const string BufferSizeProperty = "BufferSize";
        public const string BufferSizeDescription = "Specifies the max size of local buffer.";
        public const string UseBulkApiProperty = "UseBulkApi";
        public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
        public const string ActionProperty = "Action";
        public const string ActionDescription = "Specifies destination action type.";
        /// <summary>
        /// Same text as ExternalIdLookupProperty, and ExternalIdDescription matches
        /// ExternalIdLookupDescription word for word.
        /// </summary>
        public const string ExternalIdProperty = "ExternalId";
        public const string ExternalIdDescription = "Specifies external identifier field.";
        /// <summary>
        /// "CacheId" here and "CachedId" at CachedIdProperty differ by one letter and are distinct
        /// strings, even though their descriptions are identical.
        /// </summary>
        public const string CacheIdProperty = "CacheId";
        public const string CacheIdDescription = "Cached id in the local storage.";
        public const string SourceKeyProperty = "SourceKey";
        public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
        /// <summary>
        /// Has no matching ...Property constant in this class.
        /// </summary>
        public const string ObjectNameDescription = "The name of the Salesforce Object to load or update data.";
        public const string InputName = "input";
        public const string InsertOperationName = "Insert operation";
        public const string ErrorOutputName = "Error Output";
        public const string RecordIdOutputName = "RecordId Output";
        public const string RedirectErrorsOnlyProperty = "RedirectErrorsOnly";
        public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
        public const string ParallelBatchProcessingProperty = "ParallelBatchProcessing";
        /// <summary>
        /// The default of true is stated only in this text; nothing in this class sets or checks
        /// it.
        /// </summary>
        public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
        /// <summary>
        /// Unlike the other property names, this one contains spaces.
        /// </summary>
        public const string AssignmentRuleIdProperty = "Assignment Rule Id";
        public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
        public const string QueryBatchSizeProperty = "BatchSize";
        /// <summary>
        /// The limits given here (at most 2000, default 500) are only text; this class does not
        /// enforce them.
        /// </summary>
        public const string QueryBatchSizeDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
        public const string SelectStatementProperty = "SelectStatement";
        public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
        public const string IncludeDeletedProperty = "IncludeDeleted";
        public const string BulkQueryProperty = "BulkQuery";
        public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
        public const string IncludeDeletedDescription = "Including the deleted records in the result.";
        public const string SourceOutputName = "Source Output";
        public const string OptimizeQueryProperty = "OptimizeQuery";
        /// <summary>
        /// Describes the True and False behaviour in words only; the default of False is not
        /// applied here.
        /// </summary>
        public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
        public const string IdProperty = "Id";
        public const string ErrorDescriptionProperty = "ErrorDescription";
        public const string ReferencedObjectProperty = "ReferencedObject";
        public const string ReferencedObjectNameDescription = "Name of Referenced Object";
        public const string ExternalIdLookupProperty = "ExternalId";
        public const string ExternalIdLookupDescription = "Specifies external identifier field.";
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
        /// The template already ends with a period after {0}, so an argument that ends in one gives
        /// two: FormatMessage(TestConnectionFailedMessage, "Timeout.") yields "Test connection
        /// failed: Timeout..".
        /// </summary>
        public const string TestConnectionFailedMessage = "Test connection failed: {0}.";
        public const string PersistedElementTypeMessage = "Persisted element is not of type {0}.";
        public const string RetrieveStoragesFailedMessage = "Retrieving storages for cached IDs failed: {0}.";
        public const string DeleteStorageFailedMessage = "Deleting storage for cached IDs failed: {0}.";
        /// <summary>
        /// The "No ... specified" messages through NoCompanyNameMessage have no placeholders and
        /// can be shown directly without FormatMessage.
        /// </summary>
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
        public const string NoStorageSelectedMessage = "No cached ID storages selected for preview.";
        public const string SingleStoragePreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";
        public const string UnexpectedInputMessage = "Has an input when no input should exist.";
        /// <summary>
        /// {0} receives the output count as text, for example "2" gives "The component has 2 output
        /// but should be one."
        /// </summary>
        public const string ComponentOutputCountMessage = "The component has {0} output but should be one.";
        public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
        /// <summary>
        /// Needs the two-argument overload: FormatMessage(UnsupportedConnectionTypeMessage,
        /// "OLEDB", "DevartQuickBooks") gives "Unsupported connection manager type 'OLEDB'. Only
        /// "DevartQuickBooks" connection managers are supported."
        /// </summary>
        public const string UnsupportedConnectionTypeMessage = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
        public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
        public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
        /// <summary>
        /// The escaped quotes put literal double quotes around the inserted message text.
        /// </summary>
        public const string ErrorMessageFormat = "An error occurred with the following error message: \"{0}\"";
        public const string ConnectionManagerNotAssignedMessage = "A connection manager has not been assigned to the {0}.";
        /// <summary>
        /// FormatMessage takes only strings, so the expected count has to be passed already
        /// converted, such as "1".
        /// </summary>
        public const string InputCountMessage = "The number of inputs is incorrect. There must be exactly {0} inputs.";
        public const string OutputCountExactMessage = "The number of outputs is incorrect. There must be exactly {0} outputs.";
        public const string OutputCountMessage = "The number of outputs is incorrect. There must be {0} outputs.";
        public const string InputColumnsZeroMessage = "The number of input columns for {0} cannot be zero.";
        public const string OutputColumnsZeroMessage = "The number of output columns for {0} cannot be zero.";
        public const string SchemaFailedMessage = "Failed to get the schema from data source. Detailed error messages are: {0}";
        public const string RelatedObjectsFailedMessage = "Failed to get the related objects from data source. Detailed error messages are: {0}";
        public const string MappedMetadataMissingMessage = "The {0} is mapped to an external metadata column that does not exist.";
        public const string ExternalMetadataZeroMessage = "The number of external metdata columns for {0} cannot be zero.";
        /// <summary>
        /// The embedded \r\n splits the message over two lines, and the second line starts with a
        /// space.
        /// </summary>
        public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
        public const string ConnectionNotOpenMessage = "Connection must be open.";
        public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
        /// <summary>
        /// Has both {0} and {1}; passing it to the one-argument overload makes string.Format throw
        /// FormatException, because {1} has no argument.
        /// </summary>
        public const string OutputColumnOutOfSyncMessage = "The output column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
        public const string InputColumnOutOfSyncMessage = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
        public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";
        public const string UnsupportedDataTypeMessage = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
        /// <summary>
        /// {0} takes the operation name and {1} the provider's message, which starts on its own
        /// line after the \r\n.
        /// </summary>
        public const string OperationExceptionMessage = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
        public const string LineageIdNotFoundMessage = "Cannot find the column with LineageID {0} in input buffer.";
        public const string ExternalMetadataMappingInvalidMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
        public const string SqlStatementMissingMessage = "The SQL statement is not specified.";
        public const string LookupObjectMissingMessage = "The lookup object is not specified.";
        public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";
        public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";
        public const string IncompatibleDataTypesMessage = "The input column named {0} and external key column named {1} have incompatible data types.";
        public const string LoaderInvalidResultsMessage = "Loader returned invalid number of results.";
        /// <summary>
        /// The escaped quotes wrap both the component name and the action name in the output.
        /// </summary>
        public const string ActionNotSupportedMessage = "The \"{0}\" component does not support the \"{1}\" action.";
        /// <summary>
        /// The "out of synchronization" and "missing" templates for source and database columns all
        /// take the column description in {0}; only the out-of-sync ones also need {1}.
        /// </summary>
        public const string SourceOutOfSyncMessage = "The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.";
        public const string SourceColumnMissingMessage = "The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.";
        public const string SourceColumnAddedMessage = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";
        public const string DatabaseOutOfSyncMessage = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";
        public const string DatabaseColumnMissingMessage = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available lookup columns if needed.";
        public const string DatabaseColumnAddedMessage = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";
        public const string ConnectionNotFoundMessage = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
        public const string RuntimeConnectionNotFoundMessage = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
        public const string SalesforceConnectionFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";

        /// <summary>
        /// The cast to object makes the call bind to string.Format(string, object), so the argument
        /// fills {0}. A null argument is formatted as an empty string, a null format throws
        /// ArgumentNullException, and a template that uses {1} throws FormatException.
        /// </summary>
        public static string FormatMessage(string format, string argument) => string.Format(format, (object)argument);

        /// <summary>
        /// Fills {0} and {1} in order; extra placeholders beyond {1} would make string.Format throw
        /// FormatException, while a template with only {0} simply ignores the second argument.
        /// </summary>
        public static string FormatMessage(string format, string firstArgument, string secondArgument) => string.Format(format, (object)firstArgument, (object)secondArgument);
    }
}

/*
 * Holds the fixed text shared by the SSIS components: property keys with the descriptions shown
 * beside them in the designer, names of inputs and outputs, and validation and error messages.
 * Several messages are composite format strings with {0} or {0} and {1} placeholders.
 * FormatMessage wraps string.Format so callers can fill those placeholders. Each format must be
 * paired with an overload that supplies at least as many arguments as its highest placeholder
 * index.
 */
using System;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Devart.Data;
using System.Data;

namespace Devart.SSIS
{
  /// <summary>
  /// Every member is a const, so its value is copied into the code that reads it at compile time.
  /// Changing a value here takes effect only where that code is rebuilt.
  /// </summary>
  internal static class Messages
  {
    /// <summary>
    /// Same text as ErrorDescriptionProperty. Renaming one without the other makes the column name
    /// and the property key diverge.
    /// </summary>
    public const string ErrorDescriptionColumn = "ErrorDescription";
    /// <summary>
    /// Takes one argument, the connection manager kind, through the one-argument FormatMessage.
    /// </summary>
    public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
    public const string TestConnectionSucceeded = "Test connection succeeded.";
    public const string DeleteCachedIdsConfirmation = "Are you sure you want to delete the selected Cached ID Storage(s)?";
    /// <summary>
    /// These keys name the connection-level settings, including secret ones such as passwords,
    /// tokens and client secrets, by their property names.
    /// </summary>
    public const string PasswordProperty = "Password";
    public const string SecurityTokenProperty = "SecurityToken";
    public const string ProxyPasswordProperty = "ProxyPassword";
    public const string ClientSecretProperty = "ClientSecret";
    public const string RefreshTokenProperty = "RefreshToken";
    public const string ConnectionStringProperty = "ConnectionString";
    public const string DesignObjectProperty = "DesignObject";
    /// <summary>
    /// From here the constants mostly come in pairs. A *Property constant is the custom property
    /// key, and the *Description beside it is the help text shown for that key.
    /// </summary>
    public const string BatchSizeProperty = "BatchSize";
    public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
    public const string BufferSizeProperty = "BufferSize";
    public const string BufferSizeDescription = "Specifies the max size of local buffer.";
    public const string UseBulkApiProperty = "UseBulkApi";
    public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
    public const string ActionProperty = "Action";
    public const string ActionDescription = "Specifies destination action type.";
    public const string ExternalIdProperty = "ExternalId";
    public const string ExternalIdDescription = "Specifies external identifier field.";
    public const string CacheIdProperty = "CacheId";
    public const string CacheIdDescription = "Cached id in the local storage.";
    public const string SourceKeyProperty = "SourceKey";
    public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
    public const string ObjectNameDescription = "The name of the Salesforce Object to load or update data.";
    /// <summary>
    /// Names given to the component's input and outputs; lookups by name must use exactly these
    /// strings.
    /// </summary>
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
    /// <summary>
    /// Same key text as BatchSizeProperty, so a source and a destination both expose a property
    /// called BatchSize, each with its own description.
    /// </summary>
    public const string SourceBatchSizeProperty = "BatchSize";
    /// <summary>
    /// The limit of 2000 and the default of 500 appear only in this text. Nothing in this class
    /// enforces or supplies them.
    /// </summary>
    public const string SourceBatchSizeDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
    public const string SelectStatementProperty = "SelectStatement";
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
    public const string IncludeDeletedProperty = "IncludeDeleted";
    public const string BulkQueryProperty = "BulkQuery";
    public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
    public const string IncludeDeletedDescription = "Including the deleted records in the result.";
    public const string SourceOutputName = "Source Output";
    public const string OptimizeQueryProperty = "OptimizeQuery";
    /// <summary>
    /// Help text only. The True/False behaviour and the default it describes are not set anywhere
    /// in this class.
    /// </summary>
    public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
    public const string IdProperty = "Id";
    public const string ErrorDescriptionProperty = "ErrorDescription";
    public const string ReferencedObjectProperty = "ReferencedObject";
    public const string ReferencedObjectDescription = "Name of Referenced Object";
    /// <summary>
    /// Holds the same value as ExternalIdProperty, and ExternalIdIdentifierDescription matches
    /// ExternalIdDescription, so either constant names the same property.
    /// </summary>
    public const string ExternalIdPropertyName = "ExternalId";
    public const string ExternalIdIdentifierDescription = "Specifies external identifier field.";
    /// <summary>
    /// Unlike CacheIdProperty ("CacheId"), this key is "CachedId". The two name different
    /// properties even though their descriptions match.
    /// </summary>
    public const string CachedIdProperty = "CachedId";
    public const string CachedIdDescription = "Cached id in the local storage.";
    public const string RelationshipUpdateModeProperty = "RelationshipUpdateMode";
    public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use cached IDs.";
    public const string ExternalIdTypeProperty = "ExternalIdType";
    public const string RelationNameProperty = "RelationName";
    public const string IsPolymorphicReferenceProperty = "IsPolymorphicReference";
    /// <summary>
    /// A marker value rather than a display name; it is meant to be compared against, not shown.
    /// </summary>
    public const string NotBrowsableValue = "NOTBROWSABLE";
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
    /// From here the constants are messages for validation, design-time checks and run-time errors.
    /// Those containing {0} or {1} must be formatted before display.
    /// </summary>
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedElementTypeFormat = "Persisted element is not of type {0}.";
    public const string RetrieveStoragesFailedFormat = "Retrieving storages for cached IDs failed: {0}.";
    public const string DeleteStorageFailedFormat = "Deleting storage for cached IDs failed: {0}.";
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
    public const string NoStorageSelectedPreviewMessage = "No cached ID storages selected for preview.";
    public const string MultiplePreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";
    public const string HasInputWhenNoneMessage = "Has an input when no input should exist.";
    /// <summary>
    /// {0} receives the actual number of outputs as a string, for example "3".
    /// </summary>
    public const string OutputCountMessage = "The component has {0} output but should be one.";
    public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
    /// <summary>
    /// Needs both arguments, so it must go through the two-argument FormatMessage. The escaped \"
    /// sequences produce literal double quotes around {1}.
    /// </summary>
    public const string UnsupportedConnectionManagerMessage = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
    public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
    public const string ErrorMessageFormat = "An error occurred with the following error message: \"{0}\"";
    public const string NoConnectionAssignedMessage = "A connection manager has not been assigned to the {0}.";
    /// <summary>
    /// InputCountMessage, OutputCountExactMessage and OutputCountApproxMessage each take the
    /// expected count in {0}, for example "2" gives "There must be exactly 2 inputs."
    /// </summary>
    public const string InputCountMessage = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string OutputCountExactMessage = "The number of outputs is incorrect. There must be exactly {0} outputs.";
    public const string OutputCountApproxMessage = "The number of outputs is incorrect. There must be {0} outputs.";
    public const string InputColumnsZeroMessage = "The number of input columns for {0} cannot be zero.";
    public const string OutputColumnsZeroMessage = "The number of output columns for {0} cannot be zero.";
    /// <summary>
    /// {0} carries the detailed error text returned by the failing call.
    /// </summary>
    public const string SchemaFailedMessage = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string RelatedObjectsFailedMessage = "Failed to get the related objects from data source. Detailed error messages are: {0}";
    public const string UnknownExternalColumnMessage = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataZeroMessage = "The number of external metdata columns for {0} cannot be zero.";
    /// <summary>
    /// The embedded \r\n splits the text into two lines when it is displayed.
    /// </summary>
    public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string ConnectionMustBeOpenMessage = "Connection must be open.";
    public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
    /// <summary>
    /// {0} is the column and {1} describes the latest external column. The \r\n breaks place the
    /// advice on its own line.
    /// </summary>
    public const string OutputColumnOutOfSyncMessage = "The output column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
    public const string InputColumnOutOfSyncMessage = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
    public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";
    public const string UnsupportedDataTypeMessage = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    /// <summary>
    /// {0} names the operation and {1} is the provider's message, which starts on a new line
    /// because of the \r\n.
    /// </summary>
    public const string ProviderExceptionMessage = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
    public const string LineageIdNotFoundMessage = "Cannot find the column with LineageID {0} in input buffer.";
    public const string ExternalMetadataMappingInvalidMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementMissingMessage = "The SQL statement is not specified.";
    public const string LookupObjectMissingMessage = "The lookup object is not specified.";
    public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";
    public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";
    /// <summary>
    /// Both placeholders are column names, input first and external key second.
    /// </summary>
    public const string IncompatibleDataTypesMessage = "The input column named {0} and external key column named {1} have incompatible data types.";
    public const string InvalidResultCountMessage = "Loader returned invalid number of results.";
    /// <summary>
    /// For example, the formats "X" and "Delete" give: The "X" component does not support the
    /// "Delete" action.
    /// </summary>
    public const string UnsupportedActionMessage = "The \"{0}\" component does not support the \"{1}\" action.";
    /// <summary>
    /// The out-of-sync messages here and for lookups take two arguments. The missing and added
    /// variants take only {0}, the column name.
    /// </summary>
    public const string SourceColumnOutOfSyncMessage = "The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.";
    public const string SourceColumnMissingMessage = "The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.";
    public const string SourceColumnAddedMessage = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";
    public const string LookupColumnOutOfSyncMessage = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";
    public const string LookupColumnMissingMessage = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available lookup columns if needed.";
    public const string LookupColumnAddedMessage = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";
    /// <summary>
    /// {0} is the connection name here, while RuntimeConnectionNotFoundMessage takes the runtime
    /// connection manager ID instead.
    /// </summary>
    public const string ConnectionNotFoundMessage = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundMessage = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string SalesforceConnectionFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";

    /// <summary>
    /// Uses the current culture, which does not change string arguments. A null arg0 is written as
    /// an empty string. A format containing {1} throws FormatException, because only index 0 is
    /// supplied. Literal braces in a format must be doubled.
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, arg0);
    }

    /// <summary>
    /// Extra arguments are ignored, so a format with only {0} drops arg1 without error. A format
    /// using {2} or higher throws FormatException. For example, formatting
    /// TestConnectionFailedFormat with "timeout" as arg0 yields "Test connection failed: timeout."
    /// </summary>
    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }
  }
}

/*
 * Holds the fixed text shared by the SSIS components: names of properties and persisted values
 * (the constants ending in Key), the descriptions and labels that go with them, names of inputs
 * and outputs, and messages for the user. Constants ending in Format have numbered placeholders,
 * which FormatMessage fills by passing the format and its arguments straight to string.Format.
 * Every member is const, so each value is copied into its uses at compile time and a change takes
 * effect only where the calling code is rebuilt.
 */
using System;

namespace Devart.SSIS
{
	/// <summary>
	/// Static, so the class has no instances, and internal, so only its own assembly can reach it.
	/// </summary>
	internal static class Messages
	{
		/// <summary>
		/// ErrorDescriptionLabel further down holds the same string, so anything keyed by the
		/// string value cannot tell this key and that label apart.
		/// </summary>
		public const string ErrorDescriptionKey = "ErrorDescription";
		/// <summary>
		/// It has one placeholder, {0}, for the kind of connection manager; shown without
		/// formatting, the braces would appear literally.
		/// </summary>
		public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
		public const string TestConnectionSucceeded = "Test connection succeeded.";
		public const string ConfirmDeleteStorages = "Are you sure you want to delete the selected Cached ID Storage(s)?";
		/// <summary>
		/// The keys from here through ConnectionStringKey name credential and connection values;
		/// they are only names and hold no secret themselves.
		/// </summary>
		public const string PasswordKey = "Password";
		public const string SecurityTokenKey = "SecurityToken";
		public const string ProxyPasswordKey = "ProxyPassword";
		public const string ClientSecretKey = "ClientSecret";
		public const string RefreshTokenKey = "RefreshToken";
		public const string ConnectionStringKey = "ConnectionString";
		public const string DesignObjectKey = "DesignObject";
		/// <summary>
		/// From here the constants mostly come in pairs: a name ending in Key, then the text ending
		/// in Description that goes with it.
		/// </summary>
		public const string BatchSizeKey = "BatchSize";
		public const string BatchSizeDescription = "Specifies the number of rows to be sent as a batch to the server.";
		public const string BufferSizeKey = "BufferSize";
		public const string BufferSizeDescription = "Specifies the max size of local buffer.";
		public const string UseBulkApiKey = "UseBulkApi";
		public const string UseBulkApiDescription = "Specifies whether to use Bulk API or SOAP API.";
		public const string ActionKey = "Action";
		public const string ActionDescription = "Specifies destination action type.";
		public const string ExternalIdKey = "ExternalId";
		public const string ExternalIdDescription = "Specifies external identifier field.";
		public const string CacheIdKey = "CacheId";
		public const string CacheIdDescription = "Cached id in the local storage.";
		public const string SourceKeyKey = "SourceKey";
		public const string SourceKeyDescription = "The unique column in the source table that should be associate to the Salesforce ID.";
		public const string ObjectNameDescription = "The name of the Salesforce Object to load or update data.";
		public const string InputName = "input";
		public const string InsertOperationLabel = "Insert operation";
		public const string ErrorOutputName = "Error Output";

		public const string RecordIdOutputName = "RecordId Output";
		public const string RedirectErrorsOnlyKey = "RedirectErrorsOnly";
		public const string RedirectErrorsOnlyDescription = "Redirect only error rows to error output.";
		public const string ParallelBatchProcessingKey = "ParallelBatchProcessing";
		public const string ParallelBatchProcessingDescription = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
		public const string AssignmentRuleIdLabel = "Assignment Rule Id";
		public const string AssignmentRuleIdDescription = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
		/// <summary>
		/// Equal to BatchSizeKey, so anything keyed by the string cannot tell the source and
		/// destination batch size apart; only their descriptions differ.
		/// </summary>
		public const string SourceBatchSizeKey = "BatchSize";
		public const string SourceBatchSizeDescription = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
		public const string SelectStatementKey = "SelectStatement";
		public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";
		public const string IncludeDeletedKey = "IncludeDeleted";
		public const string BulkQueryKey = "BulkQuery";
		public const string BulkQueryDescription = "Use Bulk API to query large data sets and reduce the number of API requests.";
		public const string IncludeDeletedDescription = "Including the deleted records in the result.";
		public const string SourceOutputName = "Source Output";

		public const string OptimizeQueryKey = "OptimizeQuery";
		public const string OptimizeQueryDescription = "Determines whether to use optimizations for retrieving large amount of data. If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. Default value is False.";
		public const string IdLabel = "Id";
		public const string ErrorDescriptionLabel = "ErrorDescription";
		public const string ReferencedObjectKey = "ReferencedObject";
		public const string ReferencedObjectLabel = "Name of Referenced Object";
		/// <summary>
		/// Equal to ExternalIdKey. CachedIdDescription below also repeats CacheIdDescription word
		/// for word, while CachedIdKey and CacheIdKey differ by one letter.
		/// </summary>
		public const string ExternalIdLookupKey = "ExternalId";

		public const string ExternalIdLookupDescription = "Specifies external identifier field.";
		public const string CachedIdKey = "CachedId";
		public const string CachedIdDescription = "Cached id in the local storage.";
		public const string RelationshipUpdateModeKey = "RelationshipUpdateMode";
		public const string RelationshipUpdateModeDescription = "Determines the way to insert related objects - use an external id field or use cached IDs.";
		public const string ExternalIdTypeKey = "ExternalIdType";
		public const string RelationNameKey = "RelationName";
		public const string IsPolymorphicReferenceKey = "IsPolymorphicReference";
		/// <summary>
		/// Upper case, unlike the other keys, so a case-sensitive comparison with it must match
		/// that case.
		/// </summary>
		public const string NotBrowsableKey = "NOTBROWSABLE";
		public const string LookupObjectLabel = "Lookup Object";
		public const string ReferenceObjectNameDescription = "The name of the reference CRM Object.";
		public const string KeyFieldsKey = "KeyFields";
		public const string KeyFieldsDescription = "Specify one or more key fields.";
		public const string LookupFieldsKey = "LookupFields";
		public const string LookupFieldsDescription = "Specify one or more lookup fields.";
		public const string ConstraintsKey = "Constraints";
		public const string ConstraintsDescription = "Specify one or more Constraints.";
		public const string NoMatchAsErrorKey = "NoMatchAsError";
		public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
		public const string LookupInputName = "Lookup Input";
		public const string LookupMatchOutputName = "Lookup Match Output";
		public const string LookupNoMatchOutputName = "Lookup No Match Output";
		public const string LookupErrorOutputName = "Lookup Error Output";
		/// <summary>
		/// These four take one argument each; for example,
		/// FormatMessage(TestConnectionFailedFormat, "timeout") returns "Test connection failed:
		/// timeout.".
		/// </summary>
		public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
		public const string PersistedElementTypeFormat = "Persisted element is not of type {0}.";
		public const string RetrieveStoragesFailedFormat = "Retrieving storages for cached IDs failed: {0}.";
		public const string DeleteStorageFailedFormat = "Deleting storage for cached IDs failed: {0}.";

		/// <summary>
		/// Plain messages with no placeholders that can be shown as they stand; passing one to
		/// FormatMessage returns it unchanged, because string.Format has nothing to replace.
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
		public const string NoCachedIdStoragesSelectedMessage = "No cached ID storages selected for preview.";
		public const string OnlyOneStoragePreviewMessage = "Only one cached ID storage can be previewed at a time. Select single cached ID storage.";

		public const string HasInputWhenNoneMessage = "Has an input when no input should exist.";
		/// <summary>
		/// It carries {0} despite its Message suffix, so it reads correctly only after formatting;
		/// with "2" it gives "The component has 2 output but should be one.".
		/// </summary>
		public const string ComponentOutputCountMessage = "The component has {0} output but should be one.";
		public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
		/// <summary>
		/// Takes two arguments, {0} for the rejected type and {1} for the supported one, so it
		/// needs the two-argument FormatMessage; the one-argument form would throw FormatException
		/// for the missing {1}.
		/// </summary>
		public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
		public const string OutputColumnsMismatchMessage = "The output columns do not match the external data source.";
		public const string OutputColumnCountMismatchMessage = "The number of output columns  does not match the data source.";
		public const string ErrorOccurredFormat = "An error occurred with the following error message: \"{0}\"";
		public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
		public const string InputCountIncorrectFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
		public const string OutputCountExactFormat = "The number of outputs is incorrect. There must be exactly {0} outputs.";
		public const string OutputCountFormat = "The number of outputs is incorrect. There must be {0} outputs.";
		public const string InputColumnsZeroFormat = "The number of input columns for {0} cannot be zero.";
		public const string OutputColumnsZeroFormat = "The number of output columns for {0} cannot be zero.";
		public const string SchemaFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
		public const string RelatedObjectsFailedFormat = "Failed to get the related objects from data source. Detailed error messages are: {0}";
		public const string ExternalColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
		public const string ExternalMetadataZeroFormat = "The number of external metdata columns for {0} cannot be zero.";
		/// <summary>
		/// The \r\n sequences split this and the later out-of-sync messages into several lines
		/// wherever the text is shown.
		/// </summary>
		public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
		public const string ConnectionMustBeOpenMessage = "Connection must be open.";
		public const string InputColumnsMismatchMessage = "The input columns do not match the external data source.";
		/// <summary>
		/// {0} names the output column and {1} describes the latest external column; after
		/// formatting the text runs over three lines and ends with the advice to use the advanced
		/// editor.
		/// </summary>
		public const string OutputColumnOutOfSyncFormat = "The output column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";

		public const string InputColumnOutOfSyncFormat = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
		public const string InputColumnMappingInvalidMessage = "The input column mapping is not valid.";
		public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
		/// <summary>
		/// {0} is the operation and {1} the provider's message, which starts on a line of its own
		/// after the \r\n.
		/// </summary>
		public const string ProviderExceptionFormat = "An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}";
		public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
		public const string ExternalMetadataIdZeroMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
		public const string SqlStatementMissingMessage = "The SQL statement is not specified.";
		public const string LookupObjectMissingMessage = "The lookup object is not specified.";
		public const string DestinationObjectMissingMessage = "A destination salesforce object has not been specified.";
		public const string CrmObjectNameMissingMessage = "The name of the crm object is not specified.";
		public const string IncompatibleDataTypesFormat = "The input column named {0} and external key column named {1} have incompatible data types.";
		public const string InvalidResultCountMessage = "Loader returned invalid number of results.";
		/// <summary>
		/// Both placeholders already sit inside literal double quotes, so the component name and
		/// action passed in need no quoting.
		/// </summary>
		public const string ActionNotSupportedFormat = "The \"{0}\" component does not support the \"{1}\" action.";
		/// <summary>
		/// The source and lookup out-of-sync formats take two arguments, and the Missing and Added
		/// formats after them take one.
		/// </summary>
		public const string SourceColumnOutOfSyncFormat = "The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.";

		public const string SourceColumnMissingFormat = "The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.";
		public const string SourceColumnAddedFormat = "A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.";
		public const string LookupColumnOutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available lookup columns.";
		public const string LookupColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available lookup columns if needed.";
		public const string LookupColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available lookup columns if needed.";
		public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
		public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
		public const string SalesforceConnectionFailedMessage = "Cannot acquire a Salesforce connection from the run-time connection manager.";
		/// <summary>
		/// string.Format turns a null arg0 into empty text, so
		/// FormatMessage(TestConnectionFailedFormat, null) gives "Test connection failed: .". A
		/// format that uses {1} throws FormatException here because only one argument is supplied.
		/// </summary>
		public static string FormatMessage(string format, string arg0)
		{
			return string.Format(format, arg0);
		}

		/// <summary>
		/// A format that uses only {0} ignores arg1, and a placeholder beyond {1} throws
		/// FormatException. For example, FormatMessage(ActionNotSupportedFormat, "X", "Update")
		/// gives: The "X" component does not support the "Update" action.
		/// </summary>
		public static string FormatMessage(string format, string arg0, string arg1)
		{
			return string.Format(format, arg0, arg1);
		}
	}
}

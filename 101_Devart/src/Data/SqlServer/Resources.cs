/*
 * Holds string constants for the SQL Server data provider, most of them short identifiers grouped
 * by prefixes such as SqlConnectionString_, SqlConnection_, DbConnection_, SqlLoader_ and
 * SqlBulkCopy_, plus a registry path constant in a second namespace. No member here looks anything
 * up or formats text. Each member is a const, so its value is copied into the code that uses it
 * when that code is compiled. A changed value therefore takes effect only after those callers are
 * rebuilt.
 */
namespace Devart.Data.SqlServer
{
  /// <summary>
  /// The class has no access modifier, so it is internal. Every member is an internal const, so
  /// these names can be reached only from inside this assembly.
  /// </summary>
  class SqlServerResources : Devart.Common.Res
  {
    #region Messages

    /// <summary>
    /// These two values have no prefix, and their spelling differs from the field names
    /// (CannotConvertParamValueMessage holds CanNotConvertParamValue), so a search by field name
    /// and a search by value find different text.
    /// </summary>
    internal const string CannotConvertParamValueMessage = "CanNotConvertParamValue";
    internal const string NoUnnamedParamMessage = "NoUnnamedParamSupplied";

    /// <summary>
    /// In this run each value is SqlConnectionString_ followed by the field name without Key, as in
    /// ApplicationNameKey holding SqlConnectionString_ApplicationName. The next line keeps DB in
    /// capitals, so the case of a value cannot be inferred from its field name.
    /// </summary>
    internal const string ApplicationNameKey = "SqlConnectionString_ApplicationName";
    internal const string AsynchronousProcessingKey = "SqlConnectionString_AsynchronousProcessing";
    internal const string AttachDbFilenameKey = "SqlConnectionString_AttachDBFilename";
    internal const string ConnectionResetKey = "SqlConnectionString_ConnectionReset";
    internal const string ConnectTimeoutKey = "SqlConnectionString_ConnectTimeout";
    internal const string ContextConnectionKey = "SqlConnectionString_ContextConnection";
    internal const string CurrentLanguageKey = "SqlConnectionString_CurrentLanguage";
    internal const string EncryptKey = "SqlConnectionString_Encrypt";
    internal const string EnlistKey = "SqlConnectionString_Enlist";
    internal const string FailoverPartnerKey = "SqlConnectionString_FailoverPartner";
    internal const string IntegratedSecurityKey = "SqlConnectionString_IntegratedSecurity";
    internal const string LoadBalanceTimeoutKey = "SqlConnectionString_LoadBalanceTimeout";
    internal const string ConnectionLifetimeKey = "SqlConnectionString_ConnectionLifetime";
    internal const string MultipleActiveResultSetsKey = "SqlConnectionString_MultipleActiveResultSets";
    internal const string NetworkLibraryKey = "SqlConnectionString_NetworkLibrary";
    internal const string PacketSizeKey = "SqlConnectionString_PacketSize";
    internal const string PersistSecurityInfoKey = "SqlConnectionString_PersistSecurityInfo";
    internal const string ReplicationKey = "SqlConnectionString_Replication";
    internal const string TrustServerCertificateKey = "SqlConnectionString_TrustServerCertificate";
    internal const string TypeSystemVersionKey = "SqlConnectionString_TypeSystemVersion";
    internal const string UserInstanceKey = "SqlConnectionString_UserInstance";
    internal const string WorkstationIdKey = "SqlConnectionString_WorkstationID";
    internal const string AccessTokenKey = "SqlConnectionString_AccessToken";

    /// <summary>
    /// ConnectionStringKey uses the plain Connection_ prefix while the next three use
    /// SqlConnection_, so the prefix of a value does not follow how the fields are grouped here.
    /// </summary>
    internal const string ConnectionStringKey = "Connection_ConnectionString";
    internal const string DataSourceKey = "SqlConnection_DataSource";
    internal const string InitialCatalogKey = "SqlConnection_InitialCatalog";
    internal const string NotificationAutoEnlistKey = "SqlConnection_NotificationAutoEnlist";
    
    /// <summary>
    /// This holds DbConnection_ConnectionTimeout, a different string from ConnectTimeoutKey above
    /// (SqlConnectionString_ConnectTimeout), so the two name separate entries despite their similar
    /// names.
    /// </summary>
    internal const string ConnectionTimeoutKey = "DbConnection_ConnectionTimeout";
    internal const string StateKey = "DbConnection_State";
    internal const string StateChangeKey = "DbConnection_StateChange";
    internal const string InfoMessageKey = "DbConnection_InfoMessage";
    /// <summary>
    /// StatisticsEnabledKey carries the SqlConnection_ prefix even though it sits among
    /// DbConnection_ values.
    /// </summary>
    internal const string StatisticsEnabledKey = "SqlConnection_StatisticsEnabled";

    internal const string FireEventInfoOnUserErrorsKey = "SqlConnection_FireEventInfoOnUserErrors";
    internal const string ErrorEventKey = "SqlConnection_Error";
    internal const string ConnectionLostKey = "SqlConnection_ConnectionLost";
    internal const string LocalFailoverKey = "SqlConnection_LocalFailover";

    internal const string InvalidParameterValueMessage = "InvalidParameterValue";

    internal const string LoaderBatchSizeKey = "SqlLoader_BatchSize";    
    /// <summary>
    /// The value ends in Internal, which the field name leaves out.
    /// </summary>
    internal const string LoaderUseTransactionKey = "SqlLoader_UseTransactionInternal";
    internal const string LoaderBufferSizeNotSupportedMessage = "SqlLoader_BufferSizeNotSupported";
    internal const string LoaderPropertyOpenedMessage = "SqlLoader_CanNotChangeLoaderProperyOpened";
    /// <summary>
    /// This value has the SqlLoader_ prefix, while InconsistentLoaderTransactionMessage further
    /// down holds the same tail without it, so they are two distinct strings.
    /// </summary>
    internal const string LoaderTransactionPropsMessage = "SqlLoader_InconsistentLoaderTransactionProps";
    internal const string TransactionAlreadyUsedMessage = "SqlTransaction_AlreadyUsed";
    internal const string EmptySelectExpressionMessage = "SqlSelectStatement_EmptyExpression";

    internal const string ParamHolderNotSupportedMessage = "ParamHolderNotSupported";

    internal const string BulkCopyClosedMessage = "SqlBulkCopy_Closed";
    internal const string BulkCopyBusyPropertyMessage = "SqlBulkCopy_CanNotChangePropWhileBusy";

    internal const string ArgOutOfRangeMessage = "ArgOutOfRange";

    internal const string NoStoredProcedureMessage = "NoStoredProcedureExists";

    internal const string DependencyAlreadyAssignedMessage = "DependencyAlreadyAssigned";
    internal const string InvalidPrefixSuffixMessage = "InvalidPrefixSuffix";
    internal const string StatementAlreadyPreparedMessage = "StmtAlreadyPrepared";
    internal const string StatementAlreadyUnpreparedMessage = "StmtAlreadyUnprepared";
    internal const string TransactionMustBeStartedMessage = "TransactionMustBeStarted";
    internal const string InconsistentLoaderTransactionMessage = "InconsistentLoaderTransactionProps";
    internal const string UnknownSelectListElementMessage = "UnknownElementInSelectList";

    internal const string TopElementRightParenthesisMessage = "SqlTopElement_RightParenthesis";
    internal const string OptionElementParenthesisMessage = "SqlOptionElement_ParenthesisExpected";
    internal const string ForElementBrowseXmlMessage = "SqlForElement_BrowseXmlExpected";

    internal const string GroupByMissingMessage = "SqlStatement_GroupByMissing";
    internal const string GroupByCubeAfterWithMessage = "SqlGroupBy_CubeAfterWith";
    internal const string ComputeByEmptyMessage = "SqlComputeByElement_Empty";

    internal const string UnexpectedKeywordMessage = "SqlStatement_UnexpectedKeyword";

    internal const string CollectionParsePositionMessage = "Collection_ParsePosition";
    internal const string MultipartNameTooManyPartsMessage = "InvalidMultipartNameToManyParts";

    internal const string DeriveParametersNotSupportedMessage = "DeriveParametersNotSupported";
    internal const string TooManyRestrictionsMessage = "TooManyRestrictions";

    internal const string InvalidPacketSizeMessage = "InvalidPacketSizeValue";

    internal const string InvalidDestinationTypeMessage = "InvalidDestinationType";

    internal const string CollectionNotSupportedMessage = "CollectionNotSupported";
    internal const string PrecisionOutOfRangeMessage = "PrecisionValueOutOfRange";

    /// <summary>
    /// From here to TimeZoneSpecifiedErrorMessage every value ends in Message except NullValueText,
    /// and none of them carries a prefix.
    /// </summary>
    internal const string CompareCollationMismatchMessage = "CompareDiffCollationMessage";
    /// <summary>
    /// This is the only value in braces, and the only field named Text rather than Key or Message.
    /// </summary>
    internal const string NullValueText = "{Null}";
    internal const string ConcatCollationMismatchMessage = "ConcatDiffCollationMessage";
    internal const string ClosedXmlReaderErrorMessage = "ClosedXmlReaderMessage";
    internal const string InvalidArraySizeErrorMessage = "InvalidArraySizeMessage";
    internal const string ArithmeticOverflowMessage = "ArithOverflowMessage";
    internal const string FormatErrorMessage = "FormatMessage";
    internal const string ConversionOverflowErrorMessage = "ConversionOverflowMessage";
    internal const string DivideByZeroErrorMessage = "DivideByZeroMessage";
    internal const string InvalidPrecisionScaleMessage = "InvalidPrecScaleMessage";
    internal const string InvalidDateTimeErrorMessage = "InvalidDateTimeMessage";
    internal const string DateTimeOverflowErrorMessage = "DateTimeOverflowMessage";
    internal const string TimeZoneSpecifiedErrorMessage = "TimeZoneSpecifiedMessage";

    /// <summary>
    /// All four values begin with InvalidOpStream and differ only in the stream condition named.
    /// </summary>
    internal const string StreamClosedMessage = "InvalidOpStreamClosed";
    internal const string StreamNotWritableMessage = "InvalidOpStreamNonWritable";
    internal const string StreamNotSeekableMessage = "InvalidOpStreamNonSeekable";
    internal const string StreamNotReadableMessage = "InvalidOpStreamNonReadable";

    internal const string InvalidMultipartNameMessage = "InvalidMultipartName";
    internal const string MultipartQuoteUsageMessage = "InvalidMultipartUsageOfQuotes";

    /// <summary>
    /// These three use the SqlCommand_ and SqlScript_ prefixes.
    /// </summary>
    internal const string StartRecordPositiveMessage = "SqlCommand_StartRecordPositive";
    internal const string GoCountPositiveMessage = "SqlScript_GoPositiveNumber";
    internal const string NotPageModeStatementMessage = "SqlCommand_NotPageModeStatement";


    #endregion
  }

}



namespace Devart.SSIS
{
  /// <summary>
  /// ProductInfo is public and lives in its own namespace, so unlike the class above it is visible
  /// outside this assembly.
  /// </summary>
  public class ProductInfo
  {
    /// <summary>
    /// The escaped backslash becomes a single backslash at run time, giving a two-segment path. As
    /// a public const it is compiled into any assembly that uses it, and those assemblies keep the
    /// old value until they are rebuilt.
    /// </summary>
    public const string ProductRegKey = "Devart\\SSIS Data Flow Components";
  }
}

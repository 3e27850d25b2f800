using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Devart.Data.DB2
{
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
  internal class DB2ErrorMessages
  {
    private static ResourceManager _resMgr;
    private static CultureInfo _Culture;

    internal DB2ErrorMessages()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
      if (DB2ErrorMessages._resMgr == null)
        DB2ErrorMessages._resMgr = new ResourceManager("Devart.Data.DB2.ad", typeof (DB2ErrorMessages).Assembly);
      return DB2ErrorMessages._resMgr;
    }

    internal static CultureInfo GetCulture()
    {
      return DB2ErrorMessages._Culture;
    }

    internal static void SetCulture(CultureInfo value)
    {
      DB2ErrorMessages._Culture = value;
    }

    internal static string GetArgOutOfRange()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("ArgOutOfRange", DB2ErrorMessages._Culture);
    }

    internal static string GetArithOverflowMessage()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("ArithOverflowMessage", DB2ErrorMessages._Culture);
    }

    internal static string GetCanNotConvertParamValue()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("CanNotConvertParamValue", DB2ErrorMessages._Culture);
    }

    internal static string GetConnectionConnectionString()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("Connection_ConnectionString", DB2ErrorMessages._Culture);
    }

    internal static string GetConnectionDataSource()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("Connection_DataSource", DB2ErrorMessages._Culture);
    }

    internal static string GetConversionOverflowMessage()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("ConversionOverflowMessage", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2BulkCopyCanNotChangePropWhileBusy()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2BulkCopy_CanNotChangePropWhileBusy", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2BulkCopyClosed()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2BulkCopy_Closed", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2CommandStartRecordPositive()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Command_StartRecordPositive", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionConnectionLost()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_ConnectionLost", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionDatabase()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_Database", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionError()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_Error", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionLocalFailover()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_LocalFailover", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionServer()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_Server", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionServerType()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Connection_ServerType", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringAuthentication()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Authentication", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCaptureMode()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_CaptureMode", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringClientAccountingString()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ClientAccountingString", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringClientApplicationName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ClientApplicationName", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringClientEncAlg()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ClientEncAlg", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringClientUserID()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ClientUserID", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringClientWorkstationName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ClientWorkstationName", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCLISchema()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_CLISchema", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCodePage()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_CodePage", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCollection()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Collection", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConcurrentAccessResolution()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConcurrentAccessResolution", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConnectionLifetime()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConnectionLifetime", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConnectNodeNumber()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConnectNodeNumber", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConnectTimeout()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConnectTimeout", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConnStrPwdEncrypt()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConnStrPwdEncrypt", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringConvertToLong()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ConvertToLong", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCurrentPackageSet()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_CurrentPackageSet", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringCurrentSchema()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_CurrentSchema", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringDB2Explain()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_DB2Explain", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringDBName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_DBName", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringDelimIdent()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_DelimIdent", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringDisableCursorHold()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_DisableCursorHold", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringEnsureDefaultDFRM()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_EnsureDefaultDFRM", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringExecutionMode()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ExecutionMode", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringFitHighPrecisionType()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_FitHighPrecisionType", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringGraphic()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Graphic", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringGuidMapping()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_GuidMapping", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringHostVarParameters()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_HostVarParameters", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringInstance()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Instance", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringInterrupt()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Interrupt", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringIsolationLevel()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_IsolationLevel", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringMapDate()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_MapDate", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringMapTime()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_MapTime", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringMapTimestamp()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_MapTimestamp", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringProgramId()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ProgramId", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringProgramName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ProgramName", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringPureQueryXML()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_PureQueryXML", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringRetrieveXmlInBinaryFormat()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_RetrieveXmlInBinaryFormat", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringRetryParameterBindingOnError()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_RetryParameterBindingOnError", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringRootPkgName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_RootPkgName", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSchemaList()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_SchemaList", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSecurity()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_Security", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringServerType()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_ServerType", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSessionTimeZone()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_SessionTimeZone", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSSLClientKeystash()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_SSLClientKeystash", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSSLClientKeystoredb()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_SSLClientKeystoredb", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringStatementConcentrator()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_StatementConcentrator", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringStaticLatch()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_StaticLatch", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringSysSchema()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_SysSchema", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringTableType()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_TableType", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringTargetPrincipal()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_TargetPrincipal", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringTraceFile()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_TraceFile", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringTrustedContextSystemPassword()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_TrustedContextSystemPassword", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringTrustedContextSystemUserID()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_TrustedContextSystemUserID", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringWalletID()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_WalletID", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ConnectionStringWalletPwd()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2ConnectionString_WalletPwd", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderBatchSize()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_BatchSize", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderBufferSizeNotSupported()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_BufferSizeNotSupported", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderCanNotChangeLoaderProperyOpened()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_CanNotChangeLoaderProperyOpened", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderOptions()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_Options", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderTimeout()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_Timeout", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2LoaderUseTransactionInternal()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Loader_UseTransactionInternal", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2ScriptScriptText()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Script_ScriptText", DB2ErrorMessages._Culture);
    }

    internal static string GetDB2TransactionAlreadyUsed()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DB2Transaction_AlreadyUsed", DB2ErrorMessages._Culture);
    }

    internal static string GetDivideByZeroMessage()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("DivideByZeroMessage", DB2ErrorMessages._Culture);
    }

    internal static string GetInvalidMultipartName()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("InvalidMultipartName", DB2ErrorMessages._Culture);
    }

    internal static string GetInvalidMultipartNameToManyParts()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("InvalidMultipartNameToManyParts", DB2ErrorMessages._Culture);
    }

    internal static string GetInvalidParameterValue()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("InvalidParameterValue", DB2ErrorMessages._Culture);
    }

    internal static string GetNoStoredProcedureExists()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("NoStoredProcedureExists", DB2ErrorMessages._Culture);
    }

    internal static string GetNoUnnamedParamSupplied()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("NoUnnamedParamSupplied", DB2ErrorMessages._Culture);
    }

    internal static string GetParamHolderNotSupported()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("ParamHolderNotSupported", DB2ErrorMessages._Culture);
    }

    internal static string GetStmtAlreadyPrepared()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("StmtAlreadyPrepared", DB2ErrorMessages._Culture);
    }

    internal static string GetStmtAlreadyUnprepared()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("StmtAlreadyUnprepared", DB2ErrorMessages._Culture);
    }

    internal static string GetTransactionMustBeStarted()
    {
      return DB2ErrorMessages.GetResourceManager().GetString("TransactionMustBeStarted", DB2ErrorMessages._Culture);
    }
  }
}

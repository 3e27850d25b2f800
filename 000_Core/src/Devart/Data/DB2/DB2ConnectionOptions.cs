using System;
using System.Collections;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2 connection string's keywords and the parsing of its enumerated options
  /// (DB2ConnectionStringBuilder): Synonyms gives each accepted spelling, in any case, its canonical
  /// keyword; an unknown keyword is not in it.
  /// </summary>
  internal static class DB2ConnectionOptions
  {
    public static readonly Hashtable Synonyms = new Hashtable(StringComparer.OrdinalIgnoreCase)
    {
        { "Database", "Database" },
        { "Server", "Server" },
        { "User ID", "User ID" },
        { "Password", "Password" },
        { "Max Pool Size", "Max Pool Size" },
        { "Min Pool Size", "Min Pool Size" },
        { "Connection Lifetime", "Connection Lifetime" },
        { "Pooling", "Pooling" },
        { "Enlist", "Enlist" },
        { "Connect Timeout", "Connect Timeout" },
        { "Persist Security Info", "Persist Security Info" },
        { "Transaction Scope Local", "Transaction Scope Local" },
        { "Validate Connection", "Validate Connection" },
        { "Default Command Timeout", "Default Command Timeout" },
        { "GuidMapping", "GuidMapping" },
        { "FitHighPrecisionType", "FitHighPrecisionType" },
        { "ConnStrPwdEncrypt", "ConnStrPwdEncrypt" },
        { "EnsureDefaultDFRM", "EnsureDefaultDFRM" },
        { "MapDate", "MapDate" },
        { "MapTime", "MapTime" },
        { "MapTimestamp", "MapTimestamp" },
        { "StaticLatch", "StaticLatch" },
        { "Graphic", "Graphic" },
        { "ConvertToLong", "ConvertToLong" },
        { "Interrupt", "Interrupt" },
        { "HostVarParameters", "HostVarParameters" },
        { "DelimIdent", "DelimIdent" },
        { "DisableCursorHold", "DisableCursorHold" },
        { "RetrieveXmlInBinaryFormat", "RetrieveXmlInBinaryFormat" },
        { "RetryParameterBindingOnError", "RetryParameterBindingOnError" },
        { "ConnectNodeNumber", "ConnectNodeNumber" },
        { "CodePage", "CodePage" },
        { "ServerType", "ServerType" },
        { "TrustedContextSystemUserID", "TrustedContextSystemUserID" },
        { "TrustedContextSystemPassword", "TrustedContextSystemPassword" },
        { "Security", "Security" },
        { "SSLClientKeystoredb", "SSLClientKeystoredb" },
        { "SSLClientKeystash", "SSLClientKeystash" },
        { "ConcurrentAccessResolution", "ConcurrentAccessResolution" },
        { "ExecutionMode", "ExecutionMode" },
        { "CaptureMode", "CaptureMode" },
        { "PureQueryXML", "PureQueryXML" },
        { "TraceFile", "TraceFile" },
        { "Collection", "Collection" },
        { "RootPkgName", "RootPkgName" },
        { "WalletID", "WalletID" },
        { "WalletPwd", "WalletPwd" },
        { "StatementConcentrator", "StatementConcentrator" },
        { "DB2Explain", "DB2Explain" },
        { "ClientAccountingString", "ClientAccountingString" },
        { "ClientApplicationName", "ClientApplicationName" },
        { "ClientUserID", "ClientUserID" },
        { "ClientWorkstationName", "ClientWorkstationName" },
        { "ProgramId", "ProgramId" },
        { "ProgramName", "ProgramName" },
        { "SessionTimeZone", "SessionTimeZone" },
        { "TargetPrincipal", "TargetPrincipal" },
        { "CurrentPackageSet", "CurrentPackageSet" },
        { "Current Schema", "Current Schema" },
        { "Authentication", "Authentication" },
        { "SysSchema", "SysSchema" },
        { "TableType", "TableType" },
        { "SchemaList", "SchemaList" },
        { "Isolation Level", "Isolation Level" },
        { "Instance", "Instance" },
        { "DBName", "DBName" },
        { "ClientEncAlg", "ClientEncAlg" },
        { "CLISchema", "CLISchema" },
        { "Initialization Command", "Initialization Command" },
        { "Run Once Command", "Run Once Command" },
        { "Connection Timeout", "Connect Timeout" },
        { "InitializationCommand", "Initialization Command" },
        { "RunOnceCommand", "Run Once Command" },
        { "Data Source", "Server" },
        { "Host", "Server" },
        { "UID", "User ID" },
        { "User", "User ID" },
        { "UserID", "User ID" },
        { "PWD", "Password" },
        { "Initial Catalog", "Database" },
        { "CurrentSchema", "Current Schema" },
        { "IsolationLevel", "Isolation Level" },
    };

    public static GuidMapping ParseGuidMapping(object value)
    {
      return ParseEnum<GuidMapping>(value, "GuidMapping");
    }

    public static DB2FitHighPrecisionType ParseFitHighPrecisionType(object value)
    {
      return ParseEnum<DB2FitHighPrecisionType>(value, "FitHighPrecisionType");
    }

    private static T ParseEnum<T>(object value, string keyword) where T : struct
    {
      if (value is T)
        return (T)value;
      T result;
      string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture).Trim();
      if (!Enum.TryParse(text, true, out result) || !Enum.IsDefined(typeof(T), result))
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", keyword));
      return result;
    }
  }
}

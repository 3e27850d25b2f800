using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Design;
using System.Data;
using Devart.Data.DB2;

using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Extends the connection string builder to provide convenient properties to access connection string properties.
  /// </summary>
  internal class DB2ConnectionStringBuilder : ConnectionStringBuilderBase
  {
    private int minPoolSize = 0;
    private int maxPoolSize = 100;
    private int connectionLifetime = 0;
    private bool pooling = true;
    private bool transactionScopeLocal = false;
    private bool validateConnection = false;
    private int defaultCommandTimeout = 30;
    private GuidMapping guidMapping = GuidMapping.BinaryToGuid;
    private string server = "";
    private string database = "";
    private string userId = "";
    private string password = "";
    private bool enlist = false;
    private int connectTimeout = 15;
    private bool persistSecurityInfo = false;
    private string currentSchema = "";
    private string authentication = "";
    private string captureMode = "";
    private string clientAccountingString = "";
    private string clientApplicationName = "";
    private string clientEncAlg = "";
    private string clientUserID = "";
    private string clientWorkstationName = "";
    private string cLISchema = "";
    private int codePage = 0;
    private string collection = "";
    private string concurrentAccessResolution = "";
    private int connectNodeNumber = 0;
    private bool connStrPwdEncrypt = true;
    private int convertToLong = 0;
    private string currentPackageSet = "";
    private string dB2Explain = "";
    private string dBName = "";
    private bool delimIdent = true;
    private bool disableCursorHold = false;
    private bool ensureDefaultDFRM = false;
    private string executionMode = "";
    private DB2FitHighPrecisionType fitHighPrecisionType = DB2FitHighPrecisionType.UnInitialized;
    private int graphic = 0;
    private bool hostVarParameters = false;
    private string instance = "";
    private int interrupt = 0;
    private string isolationLevel = "";
    private int mapDate = 0;
    private int mapTime = 0;
    private int mapTimestamp = 0;
    private string programId = "";
    private string programName = "";
    private string pureQueryXML = "";
    private bool retrieveXmlInBinaryFormat = false;
    private bool retryParameterBindingOnError = true;
    private string rootPkgName = "";
    private string schemaList = "";
    private string security = "";
    private string serverType = "";
    private string sessionTimeZone = "";
    private string sSLClientKeystash = "";
    private string sSLClientKeystoredb = "";
    private string statementConcentrator = "";
    private int staticLatch = 0;
    private string sysSchema = "";
    private string tableType = "";
    private string targetPrincipal = "";
    private string traceFile = "";
    private string trustedContextSystemPassword = "";
    private string trustedContextSystemUserID = "";
    private string walletID = "";
    private string walletPwd = "";

    #region Private members

    private enum Keywords
    {
      Pooling = 0,
      MaxPoolSize,
      MinPoolSize,
      TransactionScopeLocal,
      Enlist,
      ValidateConnection,
      DefaultCommandTimeout,
      GuidMapping,
      UserID,
      Password,
      ConnectionLifetime,
      Server,
      Database,
      PersistSecurityInfo,
      ConnStrPwdEncrypt,
      EnsureDefaultDFRM,
      ConnectTimeout,
      IsolationLevel,
      CurrentSchema,
      CLISchema,
      SysSchema,
      DBName,
      TableType,
      SchemaList,
      MapDate,
      MapTime,
      MapTimestamp,
      StaticLatch,
      Graphic,
      ConvertToLong,
      Authentication,
      Instance,
      Interrupt,
      ServerType,
      HostVarParameters,
      ClientEncAlg,
      DelimIdent,
      TrustedContextSystemUserID,
      TrustedContextSystemPassword,
      Security,
      SSLClientKeystoredb,
      SSLClientKeystash,
      ConcurrentAccessResolution,
      ExecutionMode,
      CaptureMode,
      PureQueryXML,
      TraceFile,
      Collection,
      RootPkgName,
      CodePage,
      WalletID,
      WalletPwd,
      StatementConcentrator,
      DisableCursorHold,
      RetrieveXmlInBinaryFormat,
      DB2Explain,
      ClientAccountingString,
      ClientApplicationName,
      ClientUserID,
      ClientWorkstationName,
      ProgramId,
      ProgramName,
      SessionTimeZone,
      FitHighPrecisionType,
      TargetPrincipal,
      RetryParameterBindingOnError,
      ConnectNodeNumber,
      CurrentPackageSet,
      InitializationCommand,
      RunOnceCommand
    }

    private static string[] validKeywords;
    private static Hashtable KeywordMap;

    static DB2ConnectionStringBuilder()
    {
      // The array is sized from the Keywords enum, so every enum member needs a name assigned
      // below. A slot left null would become a null Hashtable key in the loop that follows, and
      // that throws.
      validKeywords = new string[Enum.GetNames(typeof(Keywords)).Length];
      validKeywords[(int)Keywords.Database] = "Database";
      validKeywords[(int)Keywords.Server] = "Server";
      validKeywords[(int)Keywords.UserID] = "User ID";
      validKeywords[(int)Keywords.Password] = "Password";
      validKeywords[(int)Keywords.MaxPoolSize] = "Max Pool Size";
      validKeywords[(int)Keywords.MinPoolSize] = "Min Pool Size";
      validKeywords[(int)Keywords.ConnectionLifetime] = "Connection Lifetime";
      validKeywords[(int)Keywords.Pooling] = "Pooling";
      validKeywords[(int)Keywords.Enlist] = "Enlist";
      validKeywords[(int)Keywords.ConnectTimeout] = "Connect Timeout";
      validKeywords[(int)Keywords.PersistSecurityInfo] = "Persist Security Info";
      validKeywords[(int)Keywords.TransactionScopeLocal] = "Transaction Scope Local";
      validKeywords[(int)Keywords.ValidateConnection] = "Validate Connection";
      validKeywords[(int)Keywords.DefaultCommandTimeout] = "Default Command Timeout";
      validKeywords[(int)Keywords.GuidMapping] = "GuidMapping";
      validKeywords[(int)Keywords.FitHighPrecisionType] = "FitHighPrecisionType";
      validKeywords[(int)Keywords.ConnStrPwdEncrypt] = "ConnStrPwdEncrypt";
      validKeywords[(int)Keywords.EnsureDefaultDFRM] = "EnsureDefaultDFRM";
      validKeywords[(int)Keywords.MapDate] = "MapDate";
      validKeywords[(int)Keywords.MapTime] = "MapTime";
      validKeywords[(int)Keywords.MapTimestamp] = "MapTimestamp";
      validKeywords[(int)Keywords.StaticLatch] = "StaticLatch";
      validKeywords[(int)Keywords.Graphic] = "Graphic";
      validKeywords[(int)Keywords.ConvertToLong] = "ConvertToLong";
      validKeywords[(int)Keywords.Interrupt] = "Interrupt";
      validKeywords[(int)Keywords.HostVarParameters] = "HostVarParameters";
      validKeywords[(int)Keywords.DelimIdent] = "DelimIdent";
      validKeywords[(int)Keywords.DisableCursorHold] = "DisableCursorHold";
      validKeywords[(int)Keywords.RetrieveXmlInBinaryFormat] = "RetrieveXmlInBinaryFormat";
      validKeywords[(int)Keywords.RetryParameterBindingOnError] = "RetryParameterBindingOnError";
      validKeywords[(int)Keywords.ConnectNodeNumber] = "ConnectNodeNumber";
      validKeywords[(int)Keywords.CodePage] = "CodePage";
      validKeywords[(int)Keywords.ServerType] = "ServerType";
      validKeywords[(int)Keywords.TrustedContextSystemUserID] = "TrustedContextSystemUserID";
      validKeywords[(int)Keywords.TrustedContextSystemPassword] = "TrustedContextSystemPassword";
      validKeywords[(int)Keywords.Security] = "Security";
      validKeywords[(int)Keywords.SSLClientKeystoredb] = "SSLClientKeystoredb";
      validKeywords[(int)Keywords.SSLClientKeystash] = "SSLClientKeystash";
      validKeywords[(int)Keywords.ConcurrentAccessResolution] = "ConcurrentAccessResolution";
      validKeywords[(int)Keywords.SSLClientKeystash] = "SSLClientKeystash";
      validKeywords[(int)Keywords.ExecutionMode] = "ExecutionMode";
      validKeywords[(int)Keywords.CaptureMode] = "CaptureMode";
      validKeywords[(int)Keywords.PureQueryXML] = "PureQueryXML";
      validKeywords[(int)Keywords.TraceFile] = "TraceFile";
      validKeywords[(int)Keywords.Collection] = "Collection";
      validKeywords[(int)Keywords.RootPkgName] = "RootPkgName";
      validKeywords[(int)Keywords.WalletID] = "WalletID";
      validKeywords[(int)Keywords.WalletPwd] = "WalletPwd";
      validKeywords[(int)Keywords.StatementConcentrator] = "StatementConcentrator";
      validKeywords[(int)Keywords.DB2Explain] = "DB2Explain";
      validKeywords[(int)Keywords.ClientAccountingString] = "ClientAccountingString";
      validKeywords[(int)Keywords.ClientApplicationName] = "ClientApplicationName";
      validKeywords[(int)Keywords.ClientUserID] = "ClientUserID";
      validKeywords[(int)Keywords.ClientWorkstationName] = "ClientWorkstationName";
      validKeywords[(int)Keywords.ProgramId] = "ProgramId";
      validKeywords[(int)Keywords.ProgramName] = "ProgramName";
      validKeywords[(int)Keywords.SessionTimeZone] = "SessionTimeZone";
      validKeywords[(int)Keywords.TargetPrincipal] = "TargetPrincipal";
      validKeywords[(int)Keywords.CurrentPackageSet] = "CurrentPackageSet";
      validKeywords[(int)Keywords.CurrentSchema] = "Current Schema";
      validKeywords[(int)Keywords.Authentication] = "Authentication";
      validKeywords[(int)Keywords.SysSchema] = "SysSchema";
      validKeywords[(int)Keywords.TableType] = "TableType";
      validKeywords[(int)Keywords.SchemaList] = "SchemaList";
      validKeywords[(int)Keywords.IsolationLevel] = "Isolation Level";
      validKeywords[(int)Keywords.Instance] = "Instance";
      validKeywords[(int)Keywords.DBName] = "DBName";
      validKeywords[(int)Keywords.ClientEncAlg] = "ClientEncAlg";
      validKeywords[(int)Keywords.CLISchema] = "CLISchema";
      validKeywords[(int)Keywords.InitializationCommand] = "Initialization Command";
      validKeywords[(int)Keywords.RunOnceCommand] = "Run Once Command";

      // KeywordMap maps each canonical keyword string to its Keywords value. Synonyms are resolved
      // separately through DB2ConnectionOptions.Synonyms in GetIndex.
      KeywordMap = Db2Helper.CreateLookupTable();
      // The enum value equals the array index, so the reverse map is built by casting the index.
      // Example: index 0 is "Pooling", which maps to Keywords.Pooling.
      for (int i = 0; i < validKeywords.Length; i++)
      {
        Keywords realKeyword = (Keywords)i;
        KeywordMap[validKeywords[i]] = realKeyword;
      }
      // Hashtable.Add throws on a duplicate key. These extra spellings must therefore never repeat
      // a canonical name already stored above.
      KeywordMap.Add("Connection Timeout", Keywords.ConnectTimeout);
      KeywordMap.Add("InitializationCommand", Keywords.InitializationCommand);
      KeywordMap.Add("RunOnceCommand", Keywords.RunOnceCommand);
    }

    #endregion

    public DB2ConnectionStringBuilder()
      : this(null)
    {
    }

    public DB2ConnectionStringBuilder(string connectionString)
    {
      // The base-class command field starts empty rather than null, so GetInitializationCommand
      // has a defined value before any string is parsed.
      initializationCommand = "";
      // A null or empty string is not parsed, which leaves every field at its declared default.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    /// <summary>
    /// Retrieves the value corresponding to the specified key.
    /// </summary>
    public override bool TryGetValue(string keyword, out object value)
    {
      object index;
      // The keyword is resolved only through KeywordMap, so only canonical names and the three
      // extra spellings added in the static constructor are found here.
      if (CommonHelpers.TryGetValue(KeywordMap, keyword, out index))
      {
        value = GetAt((Keywords)index);
        return true;
      }
      else
      {
        value = null;
        return false;
      }
    }

    /// <summary>
    /// Indicates whether the specified key is to be serialized in this DB2ConnectionStringBuilder instance.
    /// </summary>
    /// <param name="keyword">The key to locate in the DB2ConnectionStringBuilder.</param>
    /// <returns><b>true</b> if the key should be serialized; otherwise, <b>false</b>.</returns>
    public override bool ShouldSerialize(string keyword)
    {
      CommonHelpers.CheckNotNull(keyword, "keyword");
      object index;
      if (CommonHelpers.TryGetValue(KeywordMap, keyword, out index))
        return base.ShouldSerialize(validKeywords[(int)index]);
      else
        return false;
    }

    /// <summary>
    /// Indicates whether the specified key exists in this DB2ConnectionStringBuilder instance.
    /// </summary>
    /// <param name="keyword">The key to locate in the DB2ConnectionStringBuilder.</param>
    /// <returns><b>true</b> if the DB2ConnectionStringBuilder instance contains an entry with the specified key; otherwise, <b>false</b>.</returns>
    /// <exception cref="ArgumentException">If the value is null.</exception>
    public override bool ContainsKey(string keyword)
    {
      CommonHelpers.CheckNotNull(keyword, "keyword");
      return KeywordMap.ContainsKey(keyword);
    }

    /// <summary>
    /// Removes the entry with the specified key and resets its value to the default.
    /// </summary>
    /// <returns><b>true</b> if the keyword existed in the collection and was removed; otherwise, <b>false</b>.</returns>
    /// <exception cref="ArgumentException">If the value is null.</exception>
    public override bool Remove(string keyword)
    {
      CommonHelpers.CheckNotNull(keyword, "keyword");
      object index;
      if (CommonHelpers.TryGetValue(KeywordMap, keyword, out index))
      {
        // The base entry is dropped first and the backing field is then reset. Without the reset,
        // the typed property would keep returning the removed value.
        base.Remove(validKeywords[(int)index]);
        Reset((Keywords)index);
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Provides a means to clear the contents of the DB2ConnectionStringBuilder instance.
    /// </summary>
    public override void Clear()
    {
      // The base dictionary is cleared first, then every backing field is reset, so typed
      // properties match the now-empty string.
      base.Clear();
      for (int i = 0; i < validKeywords.Length; i++)
        Reset((Keywords)i);
    }

    /// <summary>
    /// Gets an ICollection containing the keys in the DB2ConnectionStringBuilder.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        // The keys are the canonical names in Keywords enum order. A new copy is returned each
        // time, so callers cannot change validKeywords.
        return new ArrayList(validKeywords);
      }
    }

    /// <summary>
    /// Gets an ICollection containing the values in the DB2ConnectionStringBuilder.
    /// </summary>
    public override ICollection Values
    {
      get
      {
        // The values are read through the typed properties, so unset options show their defaults
        // rather than being left out.
        return new object[] { Pooling, MaxPoolSize, MinPoolSize, TransactionScopeLocal, Enlist, ValidateConnection,
				DefaultCommandTimeout, GuidMapping, UserID, Password, ConnectionLifetime, Server, Database,
				PersistSecurityInfo, ConnStrPwdEncrypt, EnsureDefaultDFRM, ConnectTimeout, IsolationLevel,
				CurrentSchema, CLISchema, SysSchema, DBName, TableType, SchemaList, MapDate, MapTime,
				MapTimestamp, StaticLatch, Graphic, ConvertToLong, Authentication, Instance, Interrupt,
				ServerType, HostVarParameters, ClientEncAlg, DelimIdent, TrustedContextSystemUserID,
				TrustedContextSystemPassword, Security, SSLClientKeystoredb, SSLClientKeystash, ConcurrentAccessResolution,
				ExecutionMode, CaptureMode, PureQueryXML, TraceFile, Collection, RootPkgName, CodePage,
				WalletID, WalletPwd, StatementConcentrator, DisableCursorHold, RetrieveXmlInBinaryFormat,
				DB2Explain, ClientAccountingString, ClientApplicationName, ClientUserID, ClientWorkstationName,
				ProgramId, ProgramName, SessionTimeZone, FitHighPrecisionType, TargetPrincipal, RetryParameterBindingOnError, ConnectNodeNumber, CurrentPackageSet,
          GetInitializationCommands(), GetRunOnceCommands()
        };
      }
    }

    #region Private methods

    private object GetAt(Keywords keywordIndex)
    {
      switch (keywordIndex)
      {
        case Keywords.Database:
          return Database;
        case Keywords.MaxPoolSize:
          return MaxPoolSize;
        case Keywords.MinPoolSize:
          return MinPoolSize;
        case Keywords.Pooling:
          return Pooling;
        case Keywords.TransactionScopeLocal:
          return TransactionScopeLocal;
        case Keywords.Enlist:
          return Enlist;
        case Keywords.ValidateConnection:
          return ValidateConnection;
        case Keywords.DefaultCommandTimeout:
          return DefaultCommandTimeout;
        case Keywords.GuidMapping:
          return GuidMapping;
        case Keywords.UserID:
          return UserID;
        case Keywords.Password:
          return Password;
        case Keywords.Server:
          return Server;
        case Keywords.ConnectionLifetime:
          return ConnectionLifetime;
        case Keywords.PersistSecurityInfo:
          return PersistSecurityInfo;
        case Keywords.ConnStrPwdEncrypt:
          return ConnStrPwdEncrypt;
        case Keywords.EnsureDefaultDFRM:
          return EnsureDefaultDFRM;
        case Keywords.ConnectTimeout:
          return ConnectTimeout;
        case Keywords.IsolationLevel:
          return IsolationLevel;
        case Keywords.CurrentSchema:
          return CurrentSchema;
        case Keywords.CLISchema:
          return CLISchema;
        case Keywords.SysSchema:
          return SysSchema;
        case Keywords.DBName:
          return DBName;
        case Keywords.TableType:
          return TableType;
        case Keywords.SchemaList:
          return SchemaList;
        case Keywords.MapDate:
          return MapDate;
        case Keywords.MapTime:
          return MapTime;
        case Keywords.MapTimestamp:
          return MapTimestamp;
        case Keywords.StaticLatch:
          return StaticLatch;
        case Keywords.Graphic:
          return Graphic;
        case Keywords.ConvertToLong:
          return ConvertToLong;
        case Keywords.Authentication:
          return Authentication;
        case Keywords.Instance:
          return Instance;
        case Keywords.Interrupt:
          return Interrupt;
        case Keywords.ServerType:
          return ServerType;
        case Keywords.HostVarParameters:
          return HostVarParameters;
        case Keywords.ClientEncAlg:
          return ClientEncAlg;
        case Keywords.DelimIdent:
          return DelimIdent;
        case Keywords.TrustedContextSystemUserID:
          return TrustedContextSystemUserID;
        case Keywords.TrustedContextSystemPassword:
          return TrustedContextSystemPassword;
        case Keywords.Security:
          return Security;
        case Keywords.SSLClientKeystoredb:
          return SSLClientKeystoredb;
        case Keywords.SSLClientKeystash:
          return SSLClientKeystash;
        case Keywords.ConcurrentAccessResolution:
          return ConcurrentAccessResolution;
        case Keywords.ExecutionMode:
          return ExecutionMode;
        case Keywords.CaptureMode:
          return CaptureMode;
        case Keywords.PureQueryXML:
          return PureQueryXML;
        case Keywords.TraceFile:
          return TraceFile;
        case Keywords.Collection:
          return Collection;
        case Keywords.RootPkgName:
          return RootPkgName;
        case Keywords.CodePage:
          return CodePage;
        case Keywords.WalletID:
          return WalletID;
        case Keywords.WalletPwd:
          return WalletPwd;
        case Keywords.StatementConcentrator:
          return StatementConcentrator;
        case Keywords.DisableCursorHold:
          return DisableCursorHold;
        case Keywords.RetrieveXmlInBinaryFormat:
          return RetrieveXmlInBinaryFormat;
        case Keywords.DB2Explain:
          return DB2Explain;
        case Keywords.ClientAccountingString:
          return ClientAccountingString;
        case Keywords.ClientApplicationName:
          return ClientApplicationName;
        case Keywords.ClientUserID:
          return ClientUserID;
        case Keywords.ClientWorkstationName:
          return ClientWorkstationName;
        case Keywords.ProgramId:
          return ProgramId;
        case Keywords.ProgramName:
          return ProgramName;
        case Keywords.SessionTimeZone:
          return SessionTimeZone;
        case Keywords.FitHighPrecisionType:
          return FitHighPrecisionType;
        case Keywords.TargetPrincipal:
          return TargetPrincipal;
        case Keywords.RetryParameterBindingOnError:
          return RetryParameterBindingOnError;
        case Keywords.ConnectNodeNumber:
          return ConnectNodeNumber;
        case Keywords.CurrentPackageSet:
          return CurrentPackageSet;
        case Keywords.InitializationCommand:
          return GetInitializationCommands();
        case Keywords.RunOnceCommand:
          return GetRunOnceCommands();
        default:
          // This is reached only if a Keywords member has no case above. The message uses the
          // canonical name at that index.
          throw new ArgumentException(ResourceMessages.GetString("KeywordNotSupported", validKeywords[(int)keywordIndex]));
      }
    }

    /// <summary>
    /// The null check runs before the base dictionary is written. Property setters call this before
    /// assigning their field, so a rejected value leaves both the dictionary and the field
    /// unchanged.
    /// </summary>
    private void SetValue(string keyword, object value)
    {
      CommonHelpers.CheckNotNull(value, keyword);
      base[keyword] = value;
    }

    /// <summary>
    /// The value is stored only if it equals one of supportedValues. Anything else, including a
    /// null value that matches no entry, throws ArgumentException.
    /// </summary>
    private void SetValue(string keyword, string value, string[] supportedValues)
    {
      foreach (string strValue in supportedValues)
        if (CommonHelpers.ObjectsEqual(value, strValue))
        {
          base[keyword] = value.ToString(null);
          return;
        }
      throw new ArgumentException(ResourceMessages.GetString("InvalidParameterValue", keyword));
    }

    /// <summary>
    /// The dictionary values are copied into a string array. A value that is not a string makes the
    /// typed ToArray call throw.
    /// </summary>
    private static string[] GetAllValues(IDictionary dictionary)
    {
      // al lista nesnesine donusturelim..
      ArrayList lst = new ArrayList(dictionary.Values);
      // listeyi tekrar ToArray() metodu ile string dizisine donusturelim
      return (string[])lst.ToArray(typeof(string));
    }

    /// <summary>
    /// The defaults here must match the field initializers at the top of the class. Remove and
    /// Clear depend on this to restore the state of a freshly built instance.
    /// </summary>
    private void Reset(Keywords index)
    {
      switch (index)
      {
        case Keywords.Database:
          database = "";
          break;
        case Keywords.MaxPoolSize:
          maxPoolSize = 100;
          break;
        case Keywords.MinPoolSize:
          minPoolSize = 0;
          break;
        case Keywords.Pooling:
          pooling = true;
          break;
        case Keywords.TransactionScopeLocal:
          transactionScopeLocal = false;
          break;
        case Keywords.Enlist:
          enlist = false;
          break;
        case Keywords.ValidateConnection:
          validateConnection = false;
          break;
        case Keywords.DefaultCommandTimeout:
          defaultCommandTimeout = 30;
          break;
        case Keywords.GuidMapping:
          guidMapping = GuidMapping.BinaryToGuid;
          break;
        case Keywords.UserID:
          userId = "";
          break;
        case Keywords.Password:
          password = "";
          break;
        case Keywords.Server:
          server = "";
          break;
        case Keywords.ConnectionLifetime:
          connectionLifetime = 0;
          break;
        case Keywords.PersistSecurityInfo:
          persistSecurityInfo = false;
          break;
        case Keywords.ConnStrPwdEncrypt:
          connStrPwdEncrypt = true;
          break;
        case Keywords.EnsureDefaultDFRM:
          ensureDefaultDFRM = false;
          break;
        case Keywords.ConnectTimeout:
          connectTimeout = 15;
          break;
        case Keywords.IsolationLevel:
          isolationLevel = "";
          break;
        case Keywords.CurrentSchema:
          currentSchema = "";
          break;
        case Keywords.CLISchema:
          cLISchema = "";
          break;
        case Keywords.SysSchema:
          sysSchema = "";
          break;
        case Keywords.DBName:
          dBName = "";
          break;
        case Keywords.TableType:
          tableType = "";
          break;
        case Keywords.SchemaList:
          schemaList = "";
          break;
        case Keywords.MapDate:
          mapDate = 0;
          break;
        case Keywords.MapTime:
          mapTime = 0;
          break;
        case Keywords.MapTimestamp:
          mapTimestamp = 0;
          break;
        case Keywords.StaticLatch:
          staticLatch = 0;
          break;
        case Keywords.Graphic:
          graphic = 0;
          break;
        case Keywords.ConvertToLong:
          convertToLong = 0;
          break;
        case Keywords.Authentication:
          authentication = "";
          break;
        case Keywords.Instance:
          instance = "";
          break;
        case Keywords.Interrupt:
          interrupt = 0;
          break;
        case Keywords.ServerType:
          serverType = "";
          break;
        case Keywords.HostVarParameters:
          hostVarParameters = false;
          break;
        case Keywords.ClientEncAlg:
          clientEncAlg = "";
          break;
        case Keywords.DelimIdent:
          delimIdent = true;
          break;
        case Keywords.TrustedContextSystemUserID:
          trustedContextSystemUserID = "";
          break;
        case Keywords.TrustedContextSystemPassword:
          trustedContextSystemPassword = "";
          break;
        case Keywords.Security:
          security = "";
          break;
        case Keywords.SSLClientKeystoredb:
          sSLClientKeystoredb = "";
          break;
        case Keywords.SSLClientKeystash:
          sSLClientKeystash = "";
          break;
        case Keywords.ConcurrentAccessResolution:
          concurrentAccessResolution = "";
          break;
        case Keywords.ExecutionMode:
          executionMode = "";
          break;
        case Keywords.CaptureMode:
          captureMode = "";
          break;
        case Keywords.PureQueryXML:
          pureQueryXML = "";
          break;
        case Keywords.TraceFile:
          traceFile = "";
          break;
        case Keywords.Collection:
          collection = "";
          break;
        case Keywords.RootPkgName:
          rootPkgName = "";
          break;
        case Keywords.CodePage:
          codePage = 0;
          break;
        case Keywords.WalletID:
          walletID = "";
          break;
        case Keywords.WalletPwd:
          walletPwd = "";
          break;
        case Keywords.StatementConcentrator:
          statementConcentrator = "";
          break;
        case Keywords.DisableCursorHold:
          disableCursorHold = false;
          break;
        case Keywords.RetrieveXmlInBinaryFormat:
          retrieveXmlInBinaryFormat = false;
          break;
        case Keywords.DB2Explain:
          dB2Explain = "";
          break;
        case Keywords.ClientAccountingString:
          clientAccountingString = "";
          break;
        case Keywords.ClientApplicationName:
          clientApplicationName = "";
          break;
        case Keywords.ClientUserID:
          clientUserID = "";
          break;
        case Keywords.ClientWorkstationName:
          clientWorkstationName = "";
          break;
        case Keywords.ProgramId:
          programId = "";
          break;
        case Keywords.ProgramName:
          programName = "";
          break;
        case Keywords.SessionTimeZone:
          sessionTimeZone = "";
          break;
        case Keywords.FitHighPrecisionType:
          fitHighPrecisionType = DB2FitHighPrecisionType.UnInitialized;
          break;
        case Keywords.TargetPrincipal:
          targetPrincipal = "";
          break;
        case Keywords.RetryParameterBindingOnError:
          retryParameterBindingOnError = true;
          break;
        case Keywords.ConnectNodeNumber:
          connectNodeNumber = 0;
          break;
        case Keywords.CurrentPackageSet:
          currentPackageSet = "";
          break;
        case Keywords.InitializationCommand:
          initializationCommand = "";
          break;
        case Keywords.RunOnceCommand:
          runOnceCommand = "";
          break;
        default:
          // This is reached only for a Keywords member with no case above.
          throw new ArgumentException(ResourceMessages.GetString("KeywordNotSupported", validKeywords[(int)index]));
      }
    }
    #endregion

    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    /// <exception cref="ArgumentException">If the keyword is not supported.</exception>
    public override object this[string keyword]
    {
      get
      {
        Keywords index = GetIndex(keyword);
        return GetAt(index);
      }
      set
      {
        // Assigning null through the indexer removes the option and restores its default, instead
        // of storing a null value.
        if (value != null)
          SetAt(GetIndex(keyword), value);
        else
          Remove(keyword);
      }
    }

    /// <summary>
    /// Each case converts the raw value and then goes through the typed property, so that
    /// property's range checks still apply. For example, "Max Pool Size" set to 0 throws.
    /// </summary>
    private void SetAt(Keywords keyword, object value)
    {
      switch (keyword)
      {
        case Keywords.Database:
          Database = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Server:
          Server = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.UserID:
          UserID = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Password:
          Password = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.MinPoolSize:
          MinPoolSize = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.MaxPoolSize:
          MaxPoolSize = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.ConnectionLifetime:
          ConnectionLifetime = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.Pooling:
          Pooling = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.Enlist:
          Enlist = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.ConnectTimeout:
          ConnectTimeout = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.PersistSecurityInfo:
          PersistSecurityInfo = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.TransactionScopeLocal:
          TransactionScopeLocal = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.ValidateConnection:
          ValidateConnection = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.DefaultCommandTimeout:
          DefaultCommandTimeout = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.GuidMapping:
          GuidMapping = DB2ConnectionOptions.ParseGuidMapping(value);
          break;
        case Keywords.FitHighPrecisionType:
          FitHighPrecisionType = DB2ConnectionOptions.ParseFitHighPrecisionType(value);
          break;
        case Keywords.ConnStrPwdEncrypt:
          ConnStrPwdEncrypt = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.EnsureDefaultDFRM:
          EnsureDefaultDFRM = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.MapDate:
          MapDate = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.MapTime:
          MapTime = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.MapTimestamp:
          MapTimestamp = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.StaticLatch:
          StaticLatch = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.Graphic:
          Graphic = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.ConvertToLong:
          ConvertToLong = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.Interrupt:
          Interrupt = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.HostVarParameters:
          HostVarParameters = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.DelimIdent:
          DelimIdent = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.DisableCursorHold:
          DisableCursorHold = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.RetrieveXmlInBinaryFormat:
          RetrieveXmlInBinaryFormat = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.RetryParameterBindingOnError:
          RetryParameterBindingOnError = ConnectionValueReader.ReadBoolean(value);
          break;
        case Keywords.ConnectNodeNumber:
          ConnectNodeNumber = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.CodePage:
          CodePage = ConnectionValueReader.ReadInt32(value);
          break;
        case Keywords.ServerType:
          ServerType = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.TrustedContextSystemUserID:
          TrustedContextSystemUserID = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.TrustedContextSystemPassword:
          TrustedContextSystemPassword = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Security:
          Security = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.SSLClientKeystoredb:
          SSLClientKeystoredb = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.SSLClientKeystash:
          SSLClientKeystash = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ConcurrentAccessResolution:
          ConcurrentAccessResolution = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ExecutionMode:
          ExecutionMode = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.CaptureMode:
          CaptureMode = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.PureQueryXML:
          PureQueryXML = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.TraceFile:
          TraceFile = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Collection:
          Collection = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.RootPkgName:
          RootPkgName = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.WalletID:
          WalletID = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.WalletPwd:
          WalletPwd = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.StatementConcentrator:
          StatementConcentrator = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.DB2Explain:
          DB2Explain = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ClientAccountingString:
          ClientAccountingString = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ClientApplicationName:
          ClientApplicationName = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ClientUserID:
          ClientUserID = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ClientWorkstationName:
          ClientWorkstationName = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ProgramId:
          ProgramId = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ProgramName:
          ProgramName = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.SessionTimeZone:
          SessionTimeZone = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.TargetPrincipal:
          TargetPrincipal = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.CurrentPackageSet:
          CurrentPackageSet = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.CurrentSchema:
          CurrentSchema = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Authentication:
          Authentication = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.SysSchema:
          SysSchema = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.TableType:
          TableType = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.SchemaList:
          SchemaList = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.IsolationLevel:
          IsolationLevel = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.Instance:
          Instance = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.DBName:
          DBName = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.ClientEncAlg:
          ClientEncAlg = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.CLISchema:
          CLISchema = ConnectionValueReader.ReadString(value);
          break;
        case Keywords.InitializationCommand:
          SetInitializationCommands(ConnectionValueReader.ReadString(value));
          break;
        case Keywords.RunOnceCommand:
          SetRunOnceCommands(ConnectionValueReader.ReadString(value));
          break;
        default:
          throw new ArgumentException(ResourceMessages.GetString("KeywordNotSupported", keyword.ToString()));
      }
    }

    private Keywords GetIndex(string keyword)
    {
      // Lookup is a two-step process: first any synonym is turned into a canonical name, then that
      // name is turned into a Keywords value. An unknown word throws ArgumentException.
      object objektIndex = DB2ConnectionOptions.Synonyms[keyword];
      if (objektIndex == null)
        throw new ArgumentException(ResourceMessages.GetString("KeywordNotSupported", keyword));
      object index = KeywordMap[objektIndex.ToString()];
      // Here the synonym table returned a name that KeywordMap does not hold, so the two tables
      // disagree.
      if (index == null)
        throw new System.NotImplementedException(keyword);
      return (Keywords)index;
    }

    /// <summary>
    /// Retrieves the values of the properties of the DB2ConnectionStringBuilder object.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      // Only "Integrated Security", "Password" and "User ID" get a replacement descriptor. Every
      // other property is skipped and left to the base implementation.
      foreach (PropertyDescriptor propDescriptor in TypeDescriptor.GetProperties(this, true))
      {
        bool integratedSecurityProp = false;
        bool isReadOnly = false;

        string displayName = propDescriptor.DisplayName;
        if ("Integrated Security" == displayName)
        {
          integratedSecurityProp = true;
          // "Integrated Security" keeps its original read-only state, while "Password" and "User
          // ID" are always made writable.
          isReadOnly = propDescriptor.IsReadOnly;
        }
        else if (string.Compare(displayName, "Password", true) == 0 ||
                 string.Compare(displayName, "User ID", true) == 0)
          isReadOnly = false;
        else
          continue;

        Attribute[] attrs = GetAttributeArrayFromCollection(propDescriptor.Attributes);

        ConnectionPropertyDescriptor delegateProp = new ConnectionPropertyDescriptor(
            propDescriptor.Name, propDescriptor.ComponentType, propDescriptor.PropertyType, isReadOnly, attrs);
        delegateProp.SetIntegratedSecurity(integratedSecurityProp);

        // These descriptors are entered before the base call, keyed by display name, so the base
        // sees the entries already present.
        propertyDescriptors[displayName] = delegateProp;
      }
      // This runs after the custom descriptors are added and receives the same table.
      base.GetProperties(propertyDescriptors);
    }

    private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
    {
      Attribute[] attributeArray = new Attribute[collection.Count];
      collection.CopyTo(attributeArray, 0);
      return attributeArray;
    }

    /// <summary>
    /// Indicates whether the DB2ConnectionStringBuilder is a fixed size.
    /// </summary>
    /// 
    [Browsable(false)]
    public override bool IsFixedSize
    {
      get
      {
        // The set of keywords is fixed by the Keywords enum. Unknown keywords are rejected rather
        // than added.
        return true;
      }
    }

    #region Pooling properties

    /// <summary>
    /// Gets or sets a value indicating whether connection pooling is used.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Pooling")]
    [LoaderDescription("DbConnectionString_Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pooling")]
    public bool Pooling
    {
      get
      {
        return pooling;
      }

      set
      {
        SetValue("Pooling", value);
        pooling = value;
      }
    }

    /// <summary>
    /// Gets or sets the maximum connection pool size.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Max Pool Size")]
    [LoaderDescription("DbConnectionString_MaxPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pooling")]
    public int MaxPoolSize
    {
      get
      {
        return maxPoolSize;
      }
      set
      {
        // The maximum pool size must be at least 1, so 0 or a negative value throws. The default
        // is 100.
        if (value < 1)
        {
          throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "Max Pool Size"));
        }
        SetValue("Max Pool Size", value);
        maxPoolSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the minimum connection pool size. 
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Min Pool Size")]
    [LoaderDescription("DbConnectionString_MinPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pooling")]
    public int MinPoolSize
    {
      get
      {
        return minPoolSize;
      }
      set
      {
        // The minimum pool size may be 0, which is its default. Negative values throw. This setter
        // does not compare it with MaxPoolSize.
        if (value < 0)
        {
          throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "Min Pool Size"));
        }
        SetValue("Min Pool Size", value);
        minPoolSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the lifetime of a connection.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Connection Lifetime")]
    [LoaderDescription("DB2ConnectionString_ConnectionLifetime")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pooling")]
    public int ConnectionLifetime
    {
      get
      {
        return connectionLifetime;
      }
      set
      {
        // A lifetime below 0 throws. The default is 0.
        if (value < 0)
        {
          throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "Connection Lifetime"));
        }
        SetValue("Connection Lifetime", value);
        connectionLifetime = value;
      }
    }
    #endregion

    #region "Initialization" properties

    /// <summary>
    /// Gets or sets the time to wait while trying to establish a connection before terminating the attempt and generating an error.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Connect Timeout")]
    [LoaderDescription("DB2ConnectionString_ConnectTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int ConnectTimeout
    {
      get
      {
        return connectTimeout;
      }
      set
      {
        // A connect timeout below 0 throws. The default is 15.
        if (value < 0)
        {
          throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "Connect Timeout"));
        }
        SetValue("Connect Timeout", value);
        connectTimeout = value;
      }
    }

    /// <summary>
    /// Gets or sets a bool value indicating whether the connection should be enlisted in the current transaction
    /// if there is any.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Enlist")]
    [LoaderDescription("DbConnectionString_Enlist")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool Enlist
    {
      get
      {
        return enlist;
      }
      set
      {
        SetValue("Enlist", value);
        enlist = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the connection will be enlisted in the current transaction.
    /// </summary>
    [DisplayName("Transaction Scope Local")]
    [LoaderDescription("DbConnectionString_TransactionScopeLocal")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool TransactionScopeLocal
    {
      get
      {
        return transactionScopeLocal;
      }
      set
      {
        SetValue("Transaction Scope Local", value);
        transactionScopeLocal = value;
      }
    }

    /// <summary>
    /// Gets or sets a bool value indicating whether the connection should be validated on return to, and retrieval from connection pool.
    /// </summary>
    [DisplayName("Validate Connection")]
    [LoaderDescription("DbConnectionString_ValidateConnection")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool ValidateConnection
    {
      get
      {
        return validateConnection;
      }
      set
      {
        SetValue("Validate Connection", value);
        validateConnection = value;
      }
    }

    /// <summary>
    /// Gets or sets a time in seconds to wait while executing the command before terminating the attempt and generating an error.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Default Command Timeout")]
    [LoaderDescription("DbConnectionString_DefaultCommandTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int DefaultCommandTimeout
    {
      get
      {
        return defaultCommandTimeout;
      }
      set
      {
        // No range check is made here, unlike ConnectTimeout, so any int is stored. The default is
        // 30.
        SetValue("Default Command Timeout", value);
        defaultCommandTimeout = value;
      }
    }

    /// <summary>
    /// Gets or sets a GuidMapping value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("GuidMapping")]
    [LoaderDescription("DB2ConnectionString_GuidMapping")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    private GuidMapping GuidMapping
    {
      get
      {
        return guidMapping;
      }
      set
      {
        // This property is private but is still reached through the indexer and SetAt, where
        // DB2ConnectionOptions.ParseGuidMapping converts the raw value.
        SetValue("GuidMapping", value);
        guidMapping = value;
      }
    }

    /// <summary>
    /// Gets or sets the Server value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Server")]
    [LoaderDescription("DB2Connection_Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [Editor("Devart.Data.DB2.Design.DB2ConnectionServerEditor, Devart.Data.DB2.Design, Version=2.0.17.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string Server
    {
      get
      {
        return server;
      }
      set
      {
        // A null string fails the check in SetValue before the field is assigned, so the field
        // never holds null through this setter.
        SetValue("Server", value);
        server = value;
      }
    }

    /// <summary>
    /// Gets or sets the Database value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Database")]
    [LoaderDescription("DB2Connection_Database")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [Editor("Devart.Data.DB2.Design.DB2ConnectionDatabaseEditor, Devart.Data.DB2.Design, Version=2.0.17.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string Database
    {
      get
      {
        return database;
      }
      set
      {
        SetValue("Database", value);
        database = value;
      }
    }

    /// <summary>
    /// Gets or sets the CurrentSchema value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Current Schema")]
    [LoaderDescription("DB2ConnectionString_CurrentSchema")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    [Editor("Devart.Data.DB2.Design.DB2ConnectionStringBuilderCurrentSchemaEditor, Devart.Data.DB2.Design, Version=2.0.17.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string CurrentSchema
    {
      get
      {
        return currentSchema;
      }
      set
      {
        // The base key uses the spaced form "Current Schema", matching validKeywords rather than
        // the enum name.
        SetValue("Current Schema", value);
        currentSchema = value;
      }
    }

    /// <summary>
    /// Gets or sets the ServerType value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ServerType")]
    [LoaderDescription("DB2ConnectionString_ServerType")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Source")]
    public string ServerType
    {
      get
      {
        return serverType;
      }
      set
      {
        SetValue("ServerType", value);
        serverType = value;
      }
    }

    /// <summary>
    /// Gets or sets the userId value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("User ID")]
    [LoaderDescription("DbConnection_User")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string UserID
    {
      get
      {
        return userId;
      }
      set
      {
        // The base key "User ID" includes a space and must match validKeywords. GetProperties also
        // looks for this display name.
        SetValue("User ID", value);
        userId = value;
      }
    }

    /// <summary>
    /// Gets or sets the password value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Password")]
    [LoaderDescription("DbConnection_Password")]
	  [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string Password
    {
      get
      {
        return password;
      }
      set
      {
        // This name must stay "Password", because GetProperties matches it by display name,
        // ignoring case, to build its descriptor.
        SetValue("Password", value);
        password = value;
      }
    }

    /// <summary>
    /// Gets or sets the Persist Security Info value.
    /// </summary>
    [DisplayName("Persist Security Info")]
    [LoaderDescription("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public bool PersistSecurityInfo
    {
      get
      {
        return persistSecurityInfo;
      }
      set
      {
        SetValue("Persist Security Info", value);
        persistSecurityInfo = value;
      }
    }

    /// <summary>
    /// Gets or sets the Authentication value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Authentication")]
    [LoaderDescription("DB2ConnectionString_Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string Authentication
    {
      get
      {
        return authentication;
      }
      set
      {
        SetValue("Authentication", value);
        authentication = value;
      }
    }

    /// <summary>
    /// Gets or sets the CaptureMode value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("CaptureMode")]
    [LoaderDescription("DB2ConnectionString_CaptureMode")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string CaptureMode
    {
      get
      {
        return captureMode;
      }
      set
      {
        SetValue("CaptureMode", value);
        captureMode = value;
      }
    }

    /// <summary>
    /// Gets or sets the ClientAccountingString value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ClientAccountingString")]
    [LoaderDescription("DB2ConnectionString_ClientAccountingString")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ClientAccountingString
    {
      get
      {
        return clientAccountingString;
      }
      set
      {
        SetValue("ClientAccountingString", value);
        clientAccountingString = value;
      }
    }

    /// <summary>
    /// Gets or sets the ClientApplicationName value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ClientApplicationName")]
    [LoaderDescription("DB2ConnectionString_ClientApplicationName")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ClientApplicationName
    {
      get
      {
        return clientApplicationName;
      }
      set
      {
        SetValue("ClientApplicationName", value);
        clientApplicationName = value;
      }
    }

    /// <summary>
    /// Gets or sets the ClientEncAlg value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ClientEncAlg")]
    [LoaderDescription("DB2ConnectionString_ClientEncAlg")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string ClientEncAlg
    {
      get
      {
        return clientEncAlg;
      }
      set
      {
        SetValue("ClientEncAlg", value);
        clientEncAlg = value;
      }
    }

    /// <summary>
    /// Gets or sets the ClientUserID value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ClientUserID")]
    [LoaderDescription("DB2ConnectionString_ClientUserID")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ClientUserID
    {
      get
      {
        return clientUserID;
      }
      set
      {
        SetValue("ClientUserID", value);
        clientUserID = value;
      }
    }

    /// <summary>
    /// Gets or sets the ClientWorkstationName value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ClientWorkstationName")]
    [LoaderDescription("DB2ConnectionString_ClientWorkstationName")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ClientWorkstationName
    {
      get
      {
        return clientWorkstationName;
      }
      set
      {
        SetValue("ClientWorkstationName", value);
        clientWorkstationName = value;
      }
    }

    /// <summary>
    /// Gets or sets the CLISchema value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("CLISchema")]
    [LoaderDescription("DB2ConnectionString_CLISchema")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public string CLISchema
    {
      get
      {
        return cLISchema;
      }
      set
      {
        SetValue("CLISchema", value);
        cLISchema = value;
      }
    }

    /// <summary>
    /// Gets or sets the CodePage value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("CodePage")]
    [LoaderDescription("DB2ConnectionString_CodePage")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int CodePage
    {
      get
      {
        return codePage;
      }
      set
      {
        SetValue("CodePage", value);
        codePage = value;
      }
    }

    /// <summary>
    /// Gets or sets the ConcurrentAccessResolution value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ConcurrentAccessResolution")]
    [LoaderDescription("DB2ConnectionString_ConcurrentAccessResolution")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string ConcurrentAccessResolution
    {
      get
      {
        return concurrentAccessResolution;
      }
      set
      {
        SetValue("ConcurrentAccessResolution", value);
        concurrentAccessResolution = value;
      }
    }

    /// <summary>
    /// Gets or sets the ConnectNodeNumber value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ConnectNodeNumber")]
    [LoaderDescription("DB2ConnectionString_ConnectNodeNumber")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public int ConnectNodeNumber
    {
      get
      {
        return connectNodeNumber;
      }
      set
      {
        SetValue("ConnectNodeNumber", value);
        connectNodeNumber = value;
      }
    }

    /// <summary>
    /// Gets or sets the ConnStrPwdEncrypt value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    [Browsable(false)]
    [DisplayName("ConnStrPwdEncrypt")]
    [LoaderDescription("DB2ConnectionString_ConnStrPwdEncrypt")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public bool ConnStrPwdEncrypt
    {
      get
      {
        return connStrPwdEncrypt;
      }
      set
      {
        SetValue("ConnStrPwdEncrypt", value);
        connStrPwdEncrypt = value;
      }
    }

    /// <summary>
    /// Gets or sets the ConvertToLong value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ConvertToLong")]
    [LoaderDescription("DB2ConnectionString_ConvertToLong")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int ConvertToLong
    {
      get
      {
        return convertToLong;
      }
      set
      {
        SetValue("ConvertToLong", value);
        convertToLong = value;
      }
    }

    /// <summary>
    /// Gets or sets the CurrentPackageSet value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("CurrentPackageSet")]
    [LoaderDescription("DB2ConnectionString_CurrentPackageSet")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string CurrentPackageSet
    {
      get
      {
        return currentPackageSet;
      }
      set
      {
        SetValue("CurrentPackageSet", value);
        currentPackageSet = value;
      }
    }

    /// <summary>
    /// Gets or sets the DB2Explain value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("DB2Explain")]
    [LoaderDescription("DB2ConnectionString_DB2Explain")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string DB2Explain
    {
      get
      {
        return dB2Explain;
      }
      set
      {
        SetValue("DB2Explain", value);
        dB2Explain = value;
      }
    }

    /// <summary>
    /// Gets or sets the DBName value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("DBName")]
    [LoaderDescription("DB2ConnectionString_DBName")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public string DBName
    {
      get
      {
        return dBName;
      }
      set
      {
        SetValue("DBName", value);
        dBName = value;
      }
    }

    /// <summary>
    /// Gets or sets the DelimIdent value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("DelimIdent")]
    [LoaderDescription("DB2ConnectionString_DelimIdent")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool DelimIdent
    {
      get
      {
        return delimIdent;
      }
      set
      {
        SetValue("DelimIdent", value);
        delimIdent = value;
      }
    }

    /// <summary>
    /// Gets or sets the DisableCursorHold value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("DisableCursorHold")]
    [LoaderDescription("DB2ConnectionString_DisableCursorHold")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool DisableCursorHold
    {
      get
      {
        return disableCursorHold;
      }
      set
      {
        SetValue("DisableCursorHold", value);
        disableCursorHold = value;
      }
    }

    /// <summary>
    /// Gets or sets the EnsureDefaultDFRM value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("EnsureDefaultDFRM")]
    [LoaderDescription("DB2ConnectionString_EnsureDefaultDFRM")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool EnsureDefaultDFRM
    {
      get
      {
        return ensureDefaultDFRM;
      }
      set
      {
        SetValue("EnsureDefaultDFRM", value);
        ensureDefaultDFRM = value;
      }
    }

    /// <summary>
    /// Gets or sets the ExecutionMode value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ExecutionMode")]
    [LoaderDescription("DB2ConnectionString_ExecutionMode")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string ExecutionMode
    {
      get
      {
        return executionMode;
      }
      set
      {
        SetValue("ExecutionMode", value);
        executionMode = value;
      }
    }

    /// <summary>
    /// Gets or sets the FitHighPrecisionType value.
    /// </summary>
    [DisplayName("FitHighPrecisionType")]
    [LoaderDescription("DB2ConnectionString_FitHighPrecisionType")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public DB2FitHighPrecisionType FitHighPrecisionType
    {
      get
      {
        return fitHighPrecisionType;
      }
      set
      {
        // An enum value is never null, so the null check in SetValue always passes here. Raw input
        // is first parsed by DB2ConnectionOptions.ParseFitHighPrecisionType in SetAt.
        SetValue("FitHighPrecisionType", value);
        fitHighPrecisionType = value;
      }
    }

    /// <summary>
    /// Gets or sets the Graphic value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Graphic")]
    [LoaderDescription("DB2ConnectionString_Graphic")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int Graphic
    {
      get
      {
        return graphic;
      }
      set
      {
        SetValue("Graphic", value);
        graphic = value;
      }
    }

    /// <summary>
    /// Gets or sets the HostVarParameters value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("HostVarParameters")]
    [LoaderDescription("DB2ConnectionString_HostVarParameters")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool HostVarParameters
    {
      get
      {
        return hostVarParameters;
      }
      set
      {
        SetValue("HostVarParameters", value);
        hostVarParameters = value;
      }
    }

    /// <summary>
    /// Gets or sets the Instance value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Instance")]
    [LoaderDescription("DB2ConnectionString_Instance")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string Instance
    {
      get
      {
        return instance;
      }
      set
      {
        SetValue("Instance", value);
        instance = value;
      }
    }

    /// <summary>
    /// Gets or sets the Interrupt value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Interrupt")]
    [LoaderDescription("DB2ConnectionString_Interrupt")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int Interrupt
    {
      get
      {
        return interrupt;
      }
      set
      {
        SetValue("Interrupt", value);
        interrupt = value;
      }
    }

    /// <summary>
    /// Gets or sets the IsolationLevel value. 
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Isolation Level")]
    [LoaderDescription("DB2ConnectionString_IsolationLevel")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string IsolationLevel
    {
      get
      {
        return isolationLevel;
      }
      set
      {
        // The base key uses the spaced form "Isolation Level", matching validKeywords rather than
        // the enum name.
        SetValue("Isolation Level", value);
        isolationLevel = value;
      }
    }

    /// <summary>
    /// Gets or sets the MapDate value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [Browsable(false)]
    [DisplayName("MapDate")]
    [LoaderDescription("DB2ConnectionString_MapDate")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public int MapDate
    {
      get
      {
        return mapDate;
      }
      set
      {
        SetValue("MapDate", value);
        mapDate = value;
      }
    }

    /// <summary>
    /// Gets or sets the MapTime value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [Browsable(false)]
    [DisplayName("MapTime")]
    [LoaderDescription("DB2ConnectionString_MapTime")]
    [Category("Schema Keywords")]
    [RefreshProperties(RefreshProperties.All)]
    public int MapTime
    {
      get
      {
        return mapTime;
      }
      set
      {
        SetValue("MapTime", value);
        mapTime = value;
      }
    }

    /// <summary>
    /// Gets or sets the MapTimestamp value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [Browsable(false)]
    [DisplayName("MapTimestamp")]
    [LoaderDescription("DB2ConnectionString_MapTimestamp")]
    [Category("Schema Keywords")]
    [RefreshProperties(RefreshProperties.All)]
    public int MapTimestamp
    {
      get
      {
        return mapTimestamp;
      }
      set
      {
        SetValue("MapTimestamp", value);
        mapTimestamp = value;
      }
    }

    /// <summary>
    /// Gets or sets the ProgramId value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ProgramId")]
    [LoaderDescription("DB2ConnectionString_ProgramId")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ProgramId
    {
      get
      {
        return programId;
      }
      set
      {
        SetValue("ProgramId", value);
        programId = value;
      }
    }

    /// <summary>
    /// Gets or sets the ProgramName value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("ProgramName")]
    [LoaderDescription("DB2ConnectionString_ProgramName")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string ProgramName
    {
      get
      {
        return programName;
      }
      set
      {
        SetValue("ProgramName", value);
        programName = value;
      }
    }

    /// <summary>
    /// Gets or sets the PureQueryXML value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("PureQueryXML")]
    [LoaderDescription("DB2ConnectionString_PureQueryXML")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string PureQueryXML
    {
      get
      {
        return pureQueryXML;
      }
      set
      {
        SetValue("PureQueryXML", value);
        pureQueryXML = value;
      }
    }

    /// <summary>
    /// Gets or sets the RetrieveXmlInBinaryFormat value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("RetrieveXmlInBinaryFormat")]
    [LoaderDescription("DB2ConnectionString_RetrieveXmlInBinaryFormat")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool RetrieveXmlInBinaryFormat
    {
      get
      {
        return retrieveXmlInBinaryFormat;
      }
      set
      {
        SetValue("RetrieveXmlInBinaryFormat", value);
        retrieveXmlInBinaryFormat = value;
      }
    }

    /// <summary>
    /// Gets or sets the RetryParameterBindingOnError value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("RetryParameterBindingOnError")]
    [LoaderDescription("DB2ConnectionString_RetryParameterBindingOnError")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public bool RetryParameterBindingOnError
    {
      get
      {
        return retryParameterBindingOnError;
      }
      set
      {
        SetValue("RetryParameterBindingOnError", value);
        retryParameterBindingOnError = value;
      }
    }

    /// <summary>
    /// Gets or sets the Collection value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Collection")]
    [LoaderDescription("DB2ConnectionString_Collection")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string Collection
    {
      get
      {
        return collection;
      }
      set
      {
        SetValue("Collection", value);
        collection = value;
      }
    }

    /// <summary>
    /// Gets or sets the RootPkgName value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("RootPkgName")]
    [LoaderDescription("DB2ConnectionString_RootPkgName")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string RootPkgName
    {
      get
      {
        return rootPkgName;
      }
      set
      {
        SetValue("RootPkgName", value);
        rootPkgName = value;
      }
    }

    /// <summary>
    /// Gets or sets the SchemaList value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("SchemaList")]
    [LoaderDescription("DB2ConnectionString_SchemaList")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public string SchemaList
    {
      get
      {
        return schemaList;
      }
      set
      {
        SetValue("SchemaList", value);
        schemaList = value;
      }
    }

    /// <summary>
    /// Gets or sets the Security value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("Security")]
    [LoaderDescription("DB2ConnectionString_Security")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string Security
    {
      get
      {
        return security;
      }
      set
      {
        SetValue("Security", value);
        security = value;
      }
    }

    /// <summary>
    /// Gets or sets the SessionTimeZone value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [Browsable(false)]
    [DisplayName("SessionTimeZone")]
    [LoaderDescription("DB2ConnectionString_SessionTimeZone")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string SessionTimeZone
    {
      get
      {
        return sessionTimeZone;
      }
      set
      {
        SetValue("SessionTimeZone", value);
        sessionTimeZone = value;
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientKeystash value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("SSLClientKeystash")]
    [LoaderDescription("DB2ConnectionString_SSLClientKeystash")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string SSLClientKeystash
    {
      get
      {
        return sSLClientKeystash;
      }
      set
      {
        SetValue("SSLClientKeystash", value);
        sSLClientKeystash = value;
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientKeystoredb value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("SSLClientKeystoredb")]
    [LoaderDescription("DB2ConnectionString_SSLClientKeystoredb")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string SSLClientKeystoredb
    {
      get
      {
        return sSLClientKeystoredb;
      }
      set
      {
        SetValue("SSLClientKeystoredb", value);
        sSLClientKeystoredb = value;
      }
    }

    /// <summary>
    /// Gets or sets the StatementConcentrator value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("StatementConcentrator")]
    [LoaderDescription("DB2ConnectionString_StatementConcentrator")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string StatementConcentrator
    {
      get
      {
        return statementConcentrator;
      }
      set
      {
        SetValue("StatementConcentrator", value);
        statementConcentrator = value;
      }
    }

    /// <summary>
    /// Gets or sets the StaticLatch value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("StaticLatch")]
    [LoaderDescription("DB2ConnectionString_StaticLatch")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public int StaticLatch
    {
      get
      {
        return staticLatch;
      }
      set
      {
        SetValue("StaticLatch", value);
        staticLatch = value;
      }
    }

    /// <summary>
    /// Gets or sets the SysSchema value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("SysSchema")]
    [LoaderDescription("DB2ConnectionString_SysSchema")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public string SysSchema
    {
      get
      {
        return sysSchema;
      }
      set
      {
        SetValue("SysSchema", value);
        sysSchema = value;
      }
    }

    /// <summary>
    /// Gets or sets the TableType value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [Browsable(false)]
    [DisplayName("TableType")]
    [LoaderDescription("DB2ConnectionString_TableType")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema Keywords")]
    public string TableType
    {
      get
      {
        return tableType;
      }
      set
      {
        SetValue("TableType", value);
        tableType = value;
      }
    }

    /// <summary>
    /// Gets or sets the TargetPrincipal value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("TargetPrincipal")]
    [LoaderDescription("DB2ConnectionString_TargetPrincipal")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("General")]
    public string TargetPrincipal
    {
      get
      {
        return targetPrincipal;
      }
      set
      {
        SetValue("TargetPrincipal", value);
        targetPrincipal = value;
      }
    }

    /// <summary>
    /// Gets or sets the TraceFile value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("TraceFile")]
    [LoaderDescription("DB2ConnectionString_TraceFile")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Pure Query")]
    public string TraceFile
    {
      get
      {
        return traceFile;
      }
      set
      {
        SetValue("TraceFile", value);
        traceFile = value;
      }
    }

    /// <summary>
    /// Gets or sets the TrustedContextSystemPassword value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("TrustedContextSystemPassword")]
    [LoaderDescription("DB2ConnectionString_TrustedContextSystemPassword")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string TrustedContextSystemPassword
    {
      get
      {
        return trustedContextSystemPassword;
      }
      set
      {
        SetValue("TrustedContextSystemPassword", value);
        trustedContextSystemPassword = value;
      }
    }

    /// <summary>
    /// Gets or sets the TrustedContextSystemUserID value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("TrustedContextSystemUserID")]
    [LoaderDescription("DB2ConnectionString_TrustedContextSystemUserID")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string TrustedContextSystemUserID
    {
      get
      {
        return trustedContextSystemUserID;
      }
      set
      {
        SetValue("TrustedContextSystemUserID", value);
        trustedContextSystemUserID = value;
      }
    }

    /// <summary>
    /// Gets or sets the WalletID value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("WalletID")]
    [LoaderDescription("DB2ConnectionString_WalletID")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string WalletID
    {
      get
      {
        return walletID;
      }
      set
      {
        SetValue("WalletID", value);
        walletID = value;
      }
    }

    /// <summary>
    /// Gets or sets the WalletPwd value.
    /// </summary>
    /// <exception cref="ArgumentException">If attempting to clear a required connection-string parameter.</exception>
    /// <exception cref="ArgumentException">If attempting to set the value of a connection string property with an incorrect type.</exception>
    [DisplayName("WalletPwd")]
    [LoaderDescription("DB2ConnectionString_WalletPwd")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    public string WalletPwd
    {
      get
      {
        return walletPwd;
      }
      set
      {
        SetValue("WalletPwd", value);
        walletPwd = value;
      }
    }
    #endregion

  }
}

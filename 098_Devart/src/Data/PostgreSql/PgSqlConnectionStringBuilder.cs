/*
 * Stores the settings of a PostgreSQL connection string as typed fields and keeps them in step
 * with the keyword store of the base builder. Each property setter records its value under a
 * canonical keyword through SetValue and then updates its backing field. The string indexer maps a
 * keyword or alias through a case-insensitive table to a Keywords member, converts the incoming
 * object and routes it to the matching property. A null value removes the keyword instead. GetAt,
 * Reset and the validKeywords array are all indexed by Keywords, so reads, resets, Keys and Values
 * line up by position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Defaults appear twice, in the instance constructor and in Reset. Clear and Remove rely on
  /// Reset to restore a field, so a default changed in one place but not the other makes a cleared
  /// builder differ from a new one.
  /// </summary>
  internal class PgSqlConnectionStringBuilder : Devart.Common.ConnectionStringBuilderBase
  {
    /// <summary>
    /// Pool settings. A new or reset builder has pooling on, a minimum of 0, a maximum of 100 and a
    /// lifetime of 0.
    /// </summary>
    private bool pooling;
    private int minPoolSize;
    private int maxPoolSize;
    private int connectionLifetime;

    /// <summary>
    /// Backing fields for the connection properties. Each getter returns its field unchanged, so
    /// GetAt reports whatever the last setter, Reset or the constructor stored.
    /// </summary>
    private string userId;
    private string password;
    private string host;
    private string database;
    private string charset;
    private int port;
    private int connectionTimeout;
    private int defaultCommandTimeout;
    private bool unicode;
    /// <summary>
    /// Starts as ProtocolVersion.Undefined, which ProtocolToString writes to the keyword store as
    /// an empty string.
    /// </summary>
    private ProtocolVersion protocol;
    private string schema;
    private bool persistSecurityInfo;
    private bool integratedSecurity;
    private bool unpreparedExecute;
    private bool ignoreUnnamedParameters;
    private bool defaultFetchAll;
    private string applicationName;
    private bool validateConnection;
    private int keepAlive;
    private TransactionErrorBehavior transactionErrorBehavior;
    private bool joinStatementNotices;
    private bool forceIPv4;

    /// <summary>
    /// SSH tunnel settings. The port defaults to 22, authentication defaults to Password, strict
    /// host key checking defaults to off, and every text value starts empty.
    /// </summary>
    private string sshHost;
    private int sshPort;
    private string sshUser;
    private string sshPassword;
    private string sshCipherList;
    private string sshPrivateKey;
    private string sshPassphrase;
    private SshAuthenticationType sshAuthenticationType;
    private string sshHostKey;
    private bool sshStrictHostKeyChecking;

    /// <summary>
    /// Defaults to SslMode.Disable. ConvertToSslMode accepts only the four names Allow, Disable,
    /// Prefer and Require, so any other text fails.
    /// </summary>
    private SslMode sslMode;
    private string sslCipherList;
    private string sslCACert;
    private string sslCert;
    private string sslKey;
    private string sslTlsProtocol;

    /// <summary>
    /// The four proxy properties read and write through this object rather than through their own
    /// fields. Its constructor arguments mirror the values Reset restores: empty host, port 3128,
    /// empty user and empty password.
    /// </summary>
    private ConnectionSettings proxyOptions = new ConnectionSettings(string.Empty, 3128, string.Empty, string.Empty);

    /// <summary>
    /// Enlist defaults to true. Transaction Scope Local and AllowDateTimeOffset default to false.
    /// </summary>
    private bool enlist;
    private bool transactionScopeLocal;
    private bool allowDateTimeOffset;

    /// <summary>
    /// Passes a null string, which the other constructor treats as no connection string at all, so
    /// the builder holds only defaults.
    /// </summary>
    public PgSqlConnectionStringBuilder() : this((string)null)
    {
    }

    /// <summary>
    /// Every default is assigned before the connection string is applied. Any value the string
    /// supplies is therefore written over these defaults and never the reverse.
    /// </summary>
    public PgSqlConnectionStringBuilder(string connectionString)
    {
      pooling = true;

      minPoolSize = 0;
      maxPoolSize = 100;
      connectionLifetime = 0;

      userId = "";
      password = "";
      host = "";
      database = "";
      // 5432 is the standard PostgreSQL port. The Port property's DefaultValue attribute repeats
      // it for designers.
      port = 5432;
      // The connection timeout starts at 15 and the default command timeout at 30. Reset restores
      // the same two numbers.
      connectionTimeout = 15;
      defaultCommandTimeout = 30;
      charset = "";
      unicode = false;
      protocol = ProtocolVersion.Undefined;
      schema = String.Empty;
      persistSecurityInfo = false;
      integratedSecurity = false;

      sshHost = "";
      // 22 is the standard SSH port. Reset restores it when the SSH Port keyword is removed.
      sshPort = 22;
      sshUser = "";
      sshPassword = "";
      sshCipherList = "";
      sshPrivateKey = "";
      sshPassphrase = "";
      sshAuthenticationType = SshAuthenticationType.Password;
      sshHostKey = "";
      sshStrictHostKeyChecking = false;

      sslMode = SslMode.Disable;
      sslCipherList = "";
      sslCACert = "";
      sslCert = "";
      sslKey = "";
      sslTlsProtocol = "";

      enlist = true;
      transactionScopeLocal = false;
      allowDateTimeOffset = false;

      keepAlive = 0;
      unpreparedExecute = false;
      ignoreUnnamedParameters = false;

      applicationName = "";
      defaultFetchAll = true;

      validateConnection = false;
      initializationCommand = "";
      transactionErrorBehavior = TransactionErrorBehavior.None;

      joinStatementNotices = true;
      forceIPv4 = false;

      // Both null and the empty string skip the assignment, so an empty string never reaches the
      // base ConnectionString setter.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    /// <summary>
    /// Holds the canonical keyword for each Keywords member, stored at that member's ordinal (51
    /// slots). Keys returns it, and Remove and ShouldSerialize use it to turn an alias into the
    /// name the base store uses.
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Maps every accepted spelling, canonical names and aliases alike, to its Keywords member.
    /// Lookups ignore case, so "UID", "uid" and "Uid" all reach UserId.
    /// </summary>
    private static readonly Hashtable keywords;

    /// <summary>
    /// The base store is emptied first, then every typed field goes back to its default. The loop
    /// runs over indices 0 to 50, each a Keywords member, so Reset's default branch is never
    /// reached. Reset writes fields directly rather than through the setters, so it does not put
    /// keywords back into the store that base.Clear just emptied.
    /// </summary>
    public override void Clear()
    {
      base.Clear();

      for (int i = 0; i < validKeywords.Length; ++i)
      {
        Reset((Keywords)i);
      }
    }
    /// <summary>
    /// Internal entry point so other code in the assembly can make the base builder reset its
    /// cached property descriptors.
    /// </summary>
    internal void ClearPropertyDescriptors()
    {
      ResetPropertyDescriptors();
    }

    /// <summary>
    /// Reports whether the keyword is recognised, not whether it has been set. ContainsKey("uid")
    /// is true even on a fresh builder. Any alias in the table counts, and a null keyword is first
    /// handed to CheckParameterNull.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      ConnectionStringUtils.CheckParameterNull(keyword, "keyword");
      return keywords.ContainsKey(keyword);
    }

    public override bool EquivalentTo(Devart.Common.ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      // Requires the exact runtime type, so a builder of any other type, including a derived one,
      // never compares equal.
      if (connectionStringBuilder.GetType() != typeof(PgSqlConnectionStringBuilder))
        return false;

      PgSqlConnectionStringBuilder sqlConnectionStringBuilder = (PgSqlConnectionStringBuilder)connectionStringBuilder;

      // A login-only comparison looks at just five values: Password by plain string equality
      // (ordinal and case-sensitive), Port as an integer, and User Id, Host and Database through
      // EqualValue with its third argument true. SSH, SSL, pooling and every other setting are
      // ignored on this path.
      if (loginOnly)
      {
        return this.Password == sqlConnectionStringBuilder.Password &&
               ConnectionStringUtils.EqualValue(this.UserId, sqlConnectionStringBuilder.UserId, true) &&
               ConnectionStringUtils.EqualValue(this.Host, sqlConnectionStringBuilder.Host, true) &&
               this.Port == sqlConnectionStringBuilder.Port &&
               ConnectionStringUtils.EqualValue(this.Database, sqlConnectionStringBuilder.Database, true);
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }
    /// <summary>
    /// Returns the typed current value for a keyword. Booleans and integers are boxed, and enums
    /// are boxed as enums rather than text. Every Keywords member has a case. The Schema and SSH
    /// cases read their fields directly, which gives the same result as the trivial getters. The
    /// proxy cases read from proxyOptions.
    /// </summary>
    private object GetAt(Keywords index)
    {
      switch (index)
      {
        case Keywords.UserId:
          return this.UserId;
        case Keywords.Password:
          return this.Password;
        case Keywords.Host:
          return this.Host;
        case Keywords.Database:
          return this.Database;
        case Keywords.Port:
          return this.Port;
        case Keywords.ConnectionTimeout:
          return this.ConnectionTimeout;
        case Keywords.DefaultCommandTimeout:
          return this.DefaultCommandTimeout;
        case Keywords.Charset:
          return this.Charset;
        case Keywords.Unicode:
          return this.Unicode;
        case Keywords.Protocol:
          return this.Protocol;
        case Keywords.Pooling:
          return this.Pooling;
        case Keywords.MinPoolSize:
          return this.MinPoolSize;
        case Keywords.MaxPoolSize:
          return this.MaxPoolSize;
        case Keywords.ConnectionLifetime:
          return this.ConnectionLifetime;
        case Keywords.Schema:
          return this.schema;
        case Keywords.PersistSecurityInfo:
          return this.PersistSecurityInfo;
        case Keywords.IntegratedSecurity:
          return this.IntegratedSecurity;
        case Keywords.SshHost:
          return this.sshHost;
        case Keywords.SshPort:
          return this.sshPort;
        case Keywords.SshUser:
          return this.sshUser;
        case Keywords.SshPassword:
          return this.sshPassword;
        case Keywords.SshCipherList:
          return this.sshCipherList;
        case Keywords.SshPrivateKey:
          return this.sshPrivateKey;
        case Keywords.SshPassphrase:
          return this.sshPassphrase;
        case Keywords.SshAuthenticationType:
          return this.sshAuthenticationType;
        case Keywords.SshHostKey:
          return this.sshHostKey;
        case Keywords.SshStrictHostKeyChecking:
          return this.sshStrictHostKeyChecking;
        case Keywords.SslMode:
          return this.SslMode;
        case Keywords.SslCipherList:
          return this.SslCipherList;
        case Keywords.SslCACert:
          return this.SslCACert;
        case Keywords.SslCert:
          return this.SslCert;
        case Keywords.SslKey:
          return this.SslKey;
        case Keywords.SslTlsProtocol:
          return this.SslTlsProtocol;
        case Keywords.ProxyHost:
          return this.ProxyHost;
        case Keywords.ProxyPort:
          return this.ProxyPort;
        case Keywords.ProxyUser:
          return this.ProxyUser;
        case Keywords.ProxyPassword:
          return this.ProxyPassword;
        case Keywords.Enlist:
          return this.Enlist;
        case Keywords.TransactionScopeLocal:
          return this.TransactionScopeLocal;
        case Keywords.AllowDateTimeOffset:
          return this.AllowDateTimeOffset;
        case Keywords.KeepAlive:
          return this.KeepAlive;
        case Keywords.UnpreparedExecute:
          return this.UnpreparedExecute;
        case Keywords.IgnoreUnnamedParameters:
          return this.IgnoreUnnamedParameters;
        case Keywords.DefaultFetchAll:
          return this.DefaultFetchAll;
        case Keywords.ApplicationName:
          return this.ApplicationName;
        case Keywords.ValidateConnection:
          return this.ValidateConnection;
        case Keywords.InitializationCommand:
          return this.InitializationCommand;
        case Keywords.RunOnceCommand:
          return this.RunOnceCommand;
        case Keywords.TransactionErrorBehavior:
          return this.TransactionErrorBehavior;
        case Keywords.JoinStatementNotices:
          return this.JoinStatementNotices;
        case Keywords.ForceIPv4:
          return this.ForceIPv4;
        // Reached only for a value outside the Keywords enum, since every member has its own case
        // above.
        default:
          throw new NotSupportedException(ErrorMessages.GetString("KeywordNotSupported", validKeywords[(int)index]));
      }
    }

    /// <summary>
    /// Copies the descriptor's attribute collection into a fresh array of exactly Count entries.
    /// The replacement descriptor built in GetProperties is created with the same attributes, such
    /// as category, display name and editor.
    /// </summary>
    private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
    {
      Attribute[] attributeArray = new Attribute[collection.Count];
      collection.CopyTo(attributeArray, 0);
      return attributeArray;
    }
    /// <summary>
    /// Resolves any spelling or alias to its Keywords member. An unrecognised keyword throws
    /// NotSupportedException with the KeywordNotSupported message. Both indexer accessors use this
    /// method, so reading an unknown keyword fails, and so does writing a non-null value to one.
    /// </summary>
    private Keywords GetIndex(string keyword)
    {
      ConnectionStringUtils.CheckParameterNull(keyword, "keyword");
      object index;
      if (ConnectionStringUtils.TryGetValue(keywords, keyword, out index))
      {
        return (Keywords)index;
      }
      throw new NotSupportedException(ErrorMessages.GetString("KeywordNotSupported", keyword));
    }

    /// <summary>
    /// Builds KeywordPropertyDescriptor entries for only three properties, keyed by display name:
    /// Integrated Security, Password and User Id. Every other property is skipped by the continue
    /// branch and left to base.GetProperties.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(this, true))
      {
        bool flag = false;
        bool flag2 = false;
        string displayName = descriptor.DisplayName;
        // Integrated Security is the only entry marked through SetIntegratedSecurity(true), and it
        // keeps the read-only state of the descriptor it replaces.
        if ("Integrated Security" == displayName)
        {
          flag = true;
          flag2 = descriptor.IsReadOnly;
        }
        else if (("Password" == displayName) || ("User Id" == displayName))
        {
          // The two credential properties are always made writable, whatever the reflected
          // descriptor says, and are not marked as integrated security.
          flag2 = false;
        }
        else
        {
          continue;
        }

        Attribute[] attrs = GetAttributeArrayFromCollection(descriptor.Attributes);

        KeywordPropertyDescriptor property = new KeywordPropertyDescriptor(descriptor.Name, descriptor.ComponentType, descriptor.PropertyType, flag2, attrs);
        property.SetIntegratedSecurity(flag);

        // The key is the display name ("User Id"), not the property name ("UserId"). That matches
        // the canonical keyword spelling in validKeywords.
        propertyDescriptors[displayName] = property;
      }
      // The base method runs after this one, with the table already holding the three entries
      // added above.
      base.GetProperties(propertyDescriptors);
    }
    /// <summary>
    /// Returns true for any recognised keyword, even one never set, because the result ignores what
    /// base.Remove reports. An unknown keyword returns false without throwing.
    /// </summary>
    public override bool Remove(string keyword)
    {
      ConnectionStringUtils.CheckParameterNull(keyword, "keyword");
      object index;
      if (ConnectionStringUtils.TryGetValue(keywords, keyword, out index))
      {
        // The base store is keyed by canonical name, so Remove("uid") deletes the "User Id" entry.
        // The field is then put back to its default, so the typed value and the store agree.
        base.Remove(validKeywords[(int)index]);
        Reset((Keywords)index);
        return true;
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// Restores a single field to the same default the constructor assigns. Clear calls this for
    /// every member, and Remove and a null indexer write call it for one. Fields are written
    /// directly, so no SetValue call is made.
    /// </summary>
    private void Reset(Keywords index)
    {
      switch (index)
      {
        // Pooling returns to true, not false, which matches the constructor's default.
        case Keywords.Pooling:
          this.pooling = true;
          break;
        case Keywords.MinPoolSize:
          this.minPoolSize = 0;
          break;
        case Keywords.MaxPoolSize:
          this.maxPoolSize = 100;
          break;
        case Keywords.ConnectionLifetime:
          this.connectionLifetime = 0;
          break;
        case Keywords.UserId:
          this.userId = "";
          break;
        case Keywords.Password:
          this.password = "";
          break;
        case Keywords.Host:
          this.host = "";
          break;
        case Keywords.Database:
          this.database = "";
          break;
        // Port returns to 5432, the same value as the constructor and the DefaultValue attribute
        // on Port.
        case Keywords.Port:
          this.port = 5432;
          break;
        case Keywords.ConnectionTimeout:
          this.connectionTimeout = 15;
          break;
        case Keywords.DefaultCommandTimeout:
          this.defaultCommandTimeout = 30;
          break;
        case Keywords.Charset:
          this.charset = "";
          break;
        case Keywords.Unicode:
          this.unicode = false;
          break;
        case Keywords.Protocol:
          this.protocol = ProtocolVersion.Undefined;
          break;
        case Keywords.PersistSecurityInfo:
          this.persistSecurityInfo = false;
          break;
        case Keywords.IntegratedSecurity:
          this.integratedSecurity = false;
          break;
        case Keywords.SshHost:
          this.sshHost = "";
          break;
        case Keywords.SshPort:
          this.sshPort = 22;
          break;
        case Keywords.SshUser:
          this.sshUser = "";
          break;
        case Keywords.SshPassword:
          this.sshPassword = "";
          break;
        case Keywords.SshCipherList:
          this.sshCipherList = "";
          break;
        case Keywords.SshPrivateKey:
          this.sshPrivateKey = "";
          break;
        case Keywords.SshPassphrase:
          this.sshPassphrase = "";
          break;
        case Keywords.SshAuthenticationType:
          this.sshAuthenticationType = SshAuthenticationType.Password;
          break;
        case Keywords.SshHostKey:
          this.sshHostKey = "";
          break;
        case Keywords.SshStrictHostKeyChecking:
          this.sshStrictHostKeyChecking = false;
          break;
        case Keywords.SslMode:
          this.sslMode = SslMode.Disable;
          break;
        case Keywords.SslCipherList:
          this.sslCipherList = "";
          break;
        case Keywords.SslCACert:
          this.sslCACert = "";
          break;
        case Keywords.SslCert:
          this.sslCert = "";
          break;
        case Keywords.SslKey:
          this.sslKey = "";
          break;
        case Keywords.SslTlsProtocol:
          this.sslTlsProtocol = "";
          break;
        // Proxy settings are reset through proxyOptions, using the same empty host, port 3128 and
        // empty credentials it was created with.
        case Keywords.ProxyHost:
          this.proxyOptions.SetHost("");
          break;
        case Keywords.ProxyPort:
          this.proxyOptions.SetPort(3128);
          break;
        case Keywords.ProxyUser:
          this.proxyOptions.SetUser("");
          break;
        case Keywords.ProxyPassword:
          this.proxyOptions.SetPassword("");
          break;
        case Keywords.Enlist:
          this.enlist = true;
          break;
        case Keywords.TransactionScopeLocal:
          this.transactionScopeLocal = false;
          break;
        case Keywords.AllowDateTimeOffset:
          this.allowDateTimeOffset = false;
          break;
        case Keywords.Schema:
          this.schema = "";
          break;
        case Keywords.KeepAlive:
          this.keepAlive = 0;
          break;
        case Keywords.UnpreparedExecute:
          this.unpreparedExecute = false;
          break;
        case Keywords.IgnoreUnnamedParameters:
          this.ignoreUnnamedParameters = false;
          break;
        // DefaultFetchAll resets to true, one of the few boolean settings whose default is on.
        case Keywords.DefaultFetchAll:
          this.defaultFetchAll = true;
          break;
        case Keywords.ApplicationName:
          this.applicationName = "";
          break;
        case Keywords.ValidateConnection:
          this.validateConnection = false;
          break;
        case Keywords.InitializationCommand:
          this.initializationCommand = "";
          break;
        case Keywords.RunOnceCommand:
          this.runOnceCommand = "";
          break;
        case Keywords.TransactionErrorBehavior:
          this.transactionErrorBehavior = TransactionErrorBehavior.None;
          break;
        // JoinStatementNotices resets to true, which matches its DefaultValue(true) attribute.
        case Keywords.JoinStatementNotices:
          this.joinStatementNotices = true;
          break;
        case Keywords.ForceIPv4:
          this.forceIPv4 = false;
          break;
        default:
          throw new NotSupportedException(ErrorMessages.GetString("KeywordNotSupported", validKeywords[(int)index]));
      }
    }
    /// <summary>
    /// An unknown keyword gives false instead of an exception. A recognised alias is turned into
    /// its canonical name before the base store is asked, so ShouldSerialize("pwd") asks about
    /// "Password".
    /// </summary>
    public override bool ShouldSerialize(string keyword)
    {
      ConnectionStringUtils.CheckParameterNull(keyword, "keyword");
      object index;
      return ConnectionStringUtils.TryGetValue(keywords, keyword, out index) && base.ShouldSerialize(validKeywords[(int)index]);
    }
    /// <summary>
    /// For a recognised keyword, this always succeeds and returns the current typed value, even if
    /// the keyword was never set. TryGetValue("Port", out v) on a new builder yields 5432.
    /// </summary>
    public override bool TryGetValue(string keyword, out object value)
    {
      object index;
      if (ConnectionStringUtils.TryGetValue(keywords, keyword, out index))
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
    /// Returns the canonical names in Keywords order, all 51 of them, whether or not each has been
    /// set.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        return validKeywords;
      }
    }

    /// <summary>
    /// Builds a new array on each read, in the same ordinal order as Keys, so Keys[i] and Values[i]
    /// describe the same setting. Index 3, for example, is "Port" paired with the current port.
    /// </summary>
    public override ICollection Values
    {
      get
      {
        object[] values = new object[validKeywords.Length];
        for (int i = 0; i < validKeywords.Length; ++i)
        {
          values[i] = GetAt((Keywords)i);
        }
        return values;
      }
    }

    /// <summary>
    /// An enum value passes straight through. Any other value is converted to text and lowercased
    /// with the invariant culture. "Ver30" becomes "ver30" and maps to Ver30. "3" also maps to
    /// Ver30. Empty text maps to Undefined. Anything else, such as "4", throws ArgumentException.
    /// </summary>
    internal static ProtocolVersion ConvertToProtocol(object value)
    {
      if (value is ProtocolVersion)
        return (ProtocolVersion)value;

      switch (ConnectionStringUtils.ToLowerInvariant(ValueConverter.ConvertToString(value)))
      {
        case "":
        case "undefined":
          return ProtocolVersion.Undefined;

        case "2":
        case "ver20":
          return ProtocolVersion.Ver20;

        case "3":
        case "ver30":
          return ProtocolVersion.Ver30;
      }
      throw new ArgumentException(ErrorMessages.GetString("InvalidProtocol"));
    }

    /// <summary>
    /// This is the inverse of ConvertToProtocol: Ver20 becomes "2", Ver30 becomes "3" and Undefined
    /// becomes "". Each result parses back to the same enum value. The Undefined test sits inside
    /// the default branch, so any other value throws ArgumentException.
    /// </summary>
    internal static string ProtocolToString(ProtocolVersion value)
    {
      switch (value)
      {
        case ProtocolVersion.Ver20:
          return "2";
        case ProtocolVersion.Ver30:
          return "3";
        default:
          if (value == ProtocolVersion.Undefined)
            return "";
          else
            throw new ArgumentException(ErrorMessages.GetString("InvalidProtocolValue"));
      }
    }
    /// <summary>
    /// Accepts the enum itself, or text in any case. "", "0" and "none" give None. "1",
    /// "rollbacktransaction" and "rollback transaction" give RollbackTransaction. Any other text
    /// throws ArgumentException, and the message quotes the original text.
    /// </summary>
    internal static TransactionErrorBehavior ConvertToTransactionErrorBehavior(object value)
    {
      if (value is TransactionErrorBehavior)
      {
        return (TransactionErrorBehavior)value;
      }
      else
      {
        switch (ConnectionStringUtils.ToLowerInvariant(ValueConverter.ConvertToString(value)))
        {
          case "":
          case "0":
          case "none":
            return TransactionErrorBehavior.None;
          case "1":
          case "rollbacktransaction":
          case "rollback transaction":
            return TransactionErrorBehavior.RollbackTransaction;
          default:
            throw new ArgumentException(String.Format("Can not determine transaction error behavior: {0}.", ValueConverter.ConvertToString(value)));
        }
      }
    }
    /// <summary>
    /// None is written as an empty string and RollbackTransaction as its name. Lowercased, the name
    /// is "rollbacktransaction", so each result parses back through
    /// ConvertToTransactionErrorBehavior to the same value.
    /// </summary>
    internal static string TransactionErrorBehaviorToString(TransactionErrorBehavior value)
    {
      switch (value)
      {
        case TransactionErrorBehavior.None:
          return "";
        case TransactionErrorBehavior.RollbackTransaction:
          return "RollbackTransaction";
        default:
          throw new ArgumentException("Transaction error behavior is invalid.");
      }
    }

    /// <summary>
    /// Accepts the enum, or one of four names in any case. This switch has no empty-string case, so
    /// "" throws here even though empty protocol or transaction-error text is accepted. The text is
    /// lowercased with the current culture rather than the invariant one.
    /// </summary>
    internal static SslMode ConvertToSslMode(object value)
    {
      if (value is SslMode)
        return (SslMode)value;

      switch (ValueConverter.ConvertToString(value).ToLower())
      {
        case "allow":
          return SslMode.Allow;
        case "disable":
          return SslMode.Disable;
        case "prefer":
          return SslMode.Prefer;
        case "require":
          return SslMode.Require;
      }
      throw new ArgumentException(ErrorMessages.GetString("InvalidSslMode"));
    }

    /// <summary>
    /// Produces the capitalised names that ConvertToSslMode lowercases and accepts again, so values
    /// round-trip through the keyword store.
    /// </summary>
    internal static string SslModeToString(SslMode value)
    {
      switch (value)
      {
        case SslMode.Allow:
          return "Allow";
        case SslMode.Disable:
          return "Disable";
        case SslMode.Prefer:
          return "Prefer";
        case SslMode.Require:
          return "Require";
        default:
          throw new ArgumentException(ErrorMessages.GetString("InvalidSslModeValue"));
      }
    }

    /// <summary>
    /// Accepts each multi-word type with or without its space. The SshAuthenticationType setter
    /// stores value.ToString(), the enum name such as "KeyboardInteractive", which lowercases to
    /// "keyboardinteractive" and parses back here. Empty or other text throws ArgumentException.
    /// </summary>
    internal static SshAuthenticationType ConvertToSshAuthenticationType(object value)
    {
      if (value is SshAuthenticationType)
        return (SshAuthenticationType)value;

      switch (ConnectionStringUtils.ToLowerInvariant(ValueConverter.ConvertToString(value)))
      {
        case "password":
          return SshAuthenticationType.Password;

        case "public key":
        case "publickey":
          return SshAuthenticationType.PublicKey;

        case "keyboard interactive":
        case "keyboardinteractive":
          return SshAuthenticationType.KeyboardInteractive;
      }
      throw new ArgumentException(ErrorMessages.GetString("InvalidSshAuthenticationType"));
    }

    #region Public

    /// <summary>
    /// Lets design-time serialisation describe a builder as a call to its string constructor, while
    /// all other conversions keep ExpandableObjectConverter's behaviour.
    /// </summary>
    internal sealed class PgSqlConnectionStringBuilderConverter : ExpandableObjectConverter
    {
      public PgSqlConnectionStringBuilderConverter()
      {
      }

      /// <summary>
      /// InstanceDescriptor is added to the destinations the base converter already supports.
      /// </summary>
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        if (typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) == destinationType)
          return true;

        return base.CanConvertTo(context, destinationType);
      }

      /// <summary>
      /// A null destination type throws ArgumentNullException before anything else. A value that is
      /// not a PgSqlConnectionStringBuilder falls through to the base converter even when an
      /// InstanceDescriptor is requested.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == null)
          throw new ArgumentNullException("destinationType");

        if (typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) == destinationType)
        {
          PgSqlConnectionStringBuilder settings = value as PgSqlConnectionStringBuilder;
          if (settings != null)
            return this.ConvertToInstanceDescriptor(settings);
        }
        return base.ConvertTo(context, culture, value, destinationType);
      }

      /// <summary>
      /// The descriptor names the single-string constructor and passes the builder's current
      /// ConnectionString as its only argument. Only what that string carries survives the round
      /// trip.
      /// </summary>
      private System.ComponentModel.Design.Serialization.InstanceDescriptor ConvertToInstanceDescriptor(PgSqlConnectionStringBuilder options)
      {
        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(
            typeof(PgSqlConnectionStringBuilder).GetConstructor(new Type[] { typeof(string) }), new object[] { options.ConnectionString });
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Pooling/*'/>
    [Category("Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Pooling")]
    [LocalizedDescription("DbConnectionString_Pooling")]
    public bool Pooling
    {
      get { return pooling; }
      set
      {
        // SetValue runs before the field is written, so if it throws, pooling keeps its old value.
        // Text sent through the indexer reaches this setter via ValueConverter.ConvertToBool.
        SetValue("Pooling", value);
        pooling = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/MinPoolSize/*'/>
    [Category("Pooling")]
    [DisplayName("Min Pool Size")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_MinPoolSize")]
    public int MinPoolSize
    {
      get { return minPoolSize; }
      set
      {
        // The keyword "Min Pool Size" matches the canonical entry in validKeywords. The setter
        // applies no range check and no comparison with MaxPoolSize.
        SetValue("Min Pool Size", value);
        minPoolSize = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/MaxPoolSize/*'/>
    [Category("Pooling")]
    [DisplayName("Max Pool Size")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_MaxPoolSize")]
    public int MaxPoolSize
    {
      get { return maxPoolSize; }
      set
      {
        // Writes under "Max Pool Size". The default of 100 comes from the constructor and Reset,
        // not from this setter.
        SetValue("Max Pool Size", value);
        maxPoolSize = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ConnectionLifetime/*'/>
    [Category("Pooling")]
    [DisplayName("Connection Lifetime")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_ConnectionLifetime")]
    public int ConnectionLifetime
    {
      get { return connectionLifetime; }
      set
      {
        // Defaults to 0. Integer text from the indexer is converted with
        // ValueConverter.ConvertToInt32 before it arrives here.
        SetValue("Connection Lifetime", value);
        connectionLifetime = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/UserId/*'/>
    [Category("Security")]
    [DisplayName("User Id")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_UserId")]
    public string UserId
    {
      get { return userId; }
      set
      {
        // Reached through the aliases "User Id", "UserId", "user", "uid" and "extuid". All of them
        // are stored under the single canonical keyword "User Id".
        SetValue("User Id", value);
        userId = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Password/*'/>
    [Category("Security")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_Password")]
    public string Password
    {
      get { return password; }
      set
      {
        // Reached through "Password", "pwd" and "extpwd". The value is compared with ordinal
        // equality in a login-only EquivalentTo.
        SetValue("Password", value);
        password = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Host/*'/>
    [Category("Source")]
    [DisplayName("Host")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionHostEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("DbConnectionString_Host")]
    public string Host
    {
      get { return host; }
      set
      {
        // Reached through "Host", "data source" and "server", which all store under "Host".
        SetValue("Host", value);
        host = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Database/*'/>
    [Category("Source")]
    [DisplayName("Database")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderDatabaseEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("DbConnectionString_Database")]
    public string Database
    {
      get { return database; }
      set
      {
        // Database is one of the five values a login-only EquivalentTo compares.
        SetValue("Database", value);
        database = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Port/*'/>
    [Category("Source")]
    [DisplayName("Port")]
    [DefaultValue(5432)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_Port")]
    public int Port
    {
      get { return port; }
      set
      {
        // The port is stored as an integer. The setter does no range check, so 0 or a negative
        // value is kept as given.
        SetValue("Port", value);
        port = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ConnectionTimeout/*'/>
    [Category("Initialization")]
    [DisplayName("Connection Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_ConnectionTimeout")]
    public int ConnectionTimeout
    {
      get { return connectionTimeout; }
      set
      {
        // Also reached through the alias "connect timeout". The default is 15.
        SetValue("Connection Timeout", value);
        connectionTimeout = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/DefaultCommandTimeout/*'/>
    [Category("Initialization")]
    [DisplayName("Default Command Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_DefaultCommandTimeout")]
    public int DefaultCommandTimeout
    {
      get { return defaultCommandTimeout; }
      set
      {
        // The default is 30, set in the constructor and again in Reset.
        SetValue("Default Command Timeout", value);
        defaultCommandTimeout = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Charset/*'/>
    [Category("Initialization")]
    [DisplayName("Character Set")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderCharSetEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("DbConnectionString_CharSet")]
    public string Charset
    {
      get { return charset; }
      set
      {
        // The canonical keyword is "Character Set". The shorter "charset" is accepted as an alias
        // by the indexer.
        SetValue("Character Set", value);
        charset = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Protocol/*'/>
    [Category("Initialization")]
    [DisplayName("Protocol")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_Protocol")]
    public ProtocolVersion Protocol
    {
      get { return protocol; }
      set
      {
        // The enum is written as "2", "3" or "" through ProtocolToString, so a value outside the
        // enum throws before either the store or the field changes.
        SetValue("Protocol", ProtocolToString(value));
        protocol = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Unicode/*'/>
    [Category("Initialization")]
    [DisplayName("Unicode")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_Unicode")]
    public bool Unicode
    {
      get { return unicode; }
      set
      {
        // Defaults to false. Text from the indexer goes through ConvertToBool.
        SetValue("Unicode", value);
        unicode = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Schema/*'/>
    [Category("Source")]
    [DisplayName("Initial Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderInitialSchemaEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("DbConnectionString_InitialSchema")]
    public string Schema
    {
      get { return schema; }
      set
      {
        // Stored under "Initial Schema". The indexer also accepts "schema" and, ignoring case,
        // "initial schema".
        SetValue("Initial Schema", value);
        schema = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/PersistSecurityInfo/*'/>
    [Category("Security")]
    [DisplayName("Persist Security Info")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_PersistSecurityInfo")]
    public bool PersistSecurityInfo
    {
      get { return persistSecurityInfo; }
      set
      {
        // Defaults to false in both the constructor and Reset.
        SetValue("Persist Security Info", value);
        persistSecurityInfo = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/IntegratedSecurity/*'/>
    [Category("Security")]
    [DisplayName("Integrated Security")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_IntegratedSecurity")]
    public bool IntegratedSecurity
    {
      get { return integratedSecurity; }
      set
      {
        // Accepted as "Integrated Security" or "IntegratedSecurity". GetProperties gives this
        // property its own KeywordPropertyDescriptor.
        SetValue("Integrated Security", value);
        integratedSecurity = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshHost/*'/>
    [Category("SSH")]
    [DisplayName("SSH Host")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_Host")]
    public string SshHost
    {
      get { return sshHost; }
      set
      {
        // Each SSH setter writes the spelled-out keyword, such as "SSH Host", that validKeywords
        // holds for it.
        SetValue("SSH Host", value);
        sshHost = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshPort/*'/>
    [Category("SSH")]
    [DisplayName("SSH Port")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_Port")]
    public int SshPort
    {
      get { return sshPort; }
      set
      {
        // The default of 22 is restored by Reset. Integer text from the indexer passes through
        // ConvertToInt32.
        SetValue("SSH Port", value);
        sshPort = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshUser/*'/>
    [Category("SSH")]
    [DisplayName("SSH User")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_User")]
    public string SshUser
    {
      get { return sshUser; }
      set
      {
        SetValue("SSH User", value);
        sshUser = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshPassword/*'/>
    [Category("SSH")]
    [DisplayName("SSH Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_Password")]
    public string SshPassword
    {
      get { return sshPassword; }
      set
      {
        SetValue("SSH Password", value);
        sshPassword = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshCipherList/*'/>
    [Category("SSH")]
    [DisplayName("SSH Cipher List")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_CipherList")]
    public string SshCipherList
    {
      get { return sshCipherList; }
      set
      {
        SetValue("SSH Cipher List", value);
        sshCipherList = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshPrivateKey/*'/>
    [Category("SSH")]
    [DisplayName("SSH Private Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSshPrivateKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("SshOptions_PrivateKey")]
    public string SshPrivateKey
    {
      get { return sshPrivateKey; }
      set
      {
        // The key text is stored as given. Its default is the empty string.
        SetValue("SSH Private Key", value);
        sshPrivateKey = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshPassphrase/*'/>
    [Category("SSH")]
    [DisplayName("SSH Passphrase")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("")]
    public string SshPassphrase
    {
      get { return sshPassphrase; }
      set
      {
        // A PasswordPropertyText(true) attribute marks this for masking in property grids, as with
        // Password and SSH Password.
        SetValue("SSH Passphrase", value);
        sshPassphrase = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshAuthenticationType/*'/>
    [Category("SSH")]
    [DisplayName("SSH Authentication Type")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_AuthenticationType")]
    public SshAuthenticationType SshAuthenticationType
    {
      get { return sshAuthenticationType; }
      set
      {
        // Writes the enum name rather than the enum, and ConvertToSshAuthenticationType reads that
        // name back when the string is parsed again.
        SetValue("SSH Authentication Type", value.ToString());
        sshAuthenticationType = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshHostKey/*'/>
    [Category("SSH")]
    [DisplayName("SSH Host Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSshHostKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("SshOptions_HostKey")]
    public string SshHostKey
    {
      get { return sshHostKey; }
      set
      {
        // Calls ToString on the string value before storing it, so the keyword receives the same
        // text the field holds.
        SetValue("SSH Host Key", value.ToString());
        sshHostKey = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SshStrictHostKeyChecking/*'/>
    [Category("SSH")]
    [DisplayName("SSH Strict Host Key Checking")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SshOptions_Strict_Host_Key_Checking")]
    public bool SshStrictHostKeyChecking
    {
      get { return sshStrictHostKeyChecking; }
      set
      {
        // Writes the boolean as text. The indexer accepts the keyword with or without spaces in
        // "StrictHostKeyChecking".
        SetValue("SSH Strict Host Key Checking", value.ToString());
        sshStrictHostKeyChecking = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslMode/*'/>
    [Category("SSL")]
    [DisplayName("SSLMode")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SslOptions_SSLMode")]
    public SslMode SslMode
    {
      get { return sslMode; }
      set
      {
        // The mode is turned into its capitalised name through SslModeToString. An undefined enum
        // value throws before anything is stored.
        SetValue("SSLMode", SslModeToString(value));
        sslMode = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslCipherList/*'/>
    [Category("SSL")]
    [DisplayName("SSL Cipher List")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SslOptions_CipherList")]
    public string SslCipherList
    {
      get { return sslCipherList; }
      set
      {
        // Each SSL setter uses the same spelled-out keyword as validKeywords, for example "SSL
        // Cipher List".
        SetValue("SSL Cipher List", value);
        sslCipherList = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslCACert/*'/>
    [Category("SSL")]
    [DisplayName("SSL CA Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslCACertEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("SslOptions_CACert")]
    public string SslCACert
    {
      get { return sslCACert; }
      set
      {
        SetValue("SSL CA Cert", value);
        sslCACert = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslCert/*'/>
    [Category("SSL")]
    [DisplayName("SSL Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslCertEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("SslOptions_Cert")]
    public string SslCert
    {
      get { return sslCert; }
      set
      {
        SetValue("SSL Cert", value);
        sslCert = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslKey/*'/>
    [Category("SSL")]
    [DisplayName("SSL Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [LocalizedDescription("SslOptions_Key")]
    public string SslKey
    {
      get { return sslKey; }
      set
      {
        SetValue("SSL Key", value);
        sslKey = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/SslTlsProtocol/*'/>
    [Category("SSL")]
    [DisplayName("SSL TLS Protocol")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SslOptions_TlsProtocol")]
    public string SslTlsProtocol
    {
      get { return sslTlsProtocol; }
      set
      {
        // Accepted through the indexer as "SSL TLS Protocol" or "SSL TLSProtocol".
        SetValue("SSL TLS Protocol", value);
        sslTlsProtocol = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ProxyHost/*'/>
    [Category("Proxy Options")]
    [DisplayName("Proxy Host")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("ProxyOptions_Host")]
    public string ProxyHost
    {
      get { return proxyOptions.GetHost(); }
      set
      {
        // The proxy properties keep their values in proxyOptions. The keyword is recorded first,
        // then the settings object is updated.
        SetValue("Proxy Host", value);
        proxyOptions.SetHost(value);
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ProxyPort/*'/>
    [Category("Proxy Options")]
    [DisplayName("Proxy Port")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("ProxyOptions_Port")]
    public int ProxyPort
    {
      get { return proxyOptions.GetPort(); }
      set
      {
        // The default of 3128 comes from proxyOptions' initial value and from Reset.
        SetValue("Proxy Port", value);
        proxyOptions.SetPort(value);
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ProxyUser/*'/>
    [Category("Proxy Options")]
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("ProxyOptions_User")]
    public string ProxyUser
    {
      get { return proxyOptions.GetUser(); }
      set
      {
        SetValue("Proxy User", value);
        proxyOptions.SetUser(value);
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ProxyPassword/*'/>
    [Category("Proxy Options")]
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("ProxyOptions_Password")]
    public string ProxyPassword
    {
      get { return proxyOptions.GetPassword(); }
      set
      {
        SetValue("Proxy Password", value);
        proxyOptions.SetPassword(value);
      }
    }


    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/Enlist/*'/>
    [Category("Behaviour")]
    [DisplayName("Enlist")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_Enlist")]
    public bool Enlist
    {
      get { return enlist; }
      set
      {
        // Defaults to true, unlike most boolean settings here.
        SetValue("Enlist", value);
        enlist = value;
      }
    }

    /// <summary>
    /// Defaults to false. The indexer accepts only the spaced spelling "Transaction Scope Local",
    /// because no unspaced alias is registered.
    /// </summary>
    [Category("Behaviour")]
    [DisplayName("Transaction Scope Local")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_TransactionScopeLocal")]
    public bool TransactionScopeLocal
    {
      get { return transactionScopeLocal; }
      set
      {
        SetValue("Transaction Scope Local", value);
        transactionScopeLocal = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/AllowDateTimeOffset/*'/>
    [Category("Behaviour")]
    [DisplayName("AllowDateTimeOffset")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_AllowDateTimeOffset")]
    public bool AllowDateTimeOffset
    {
      get { return allowDateTimeOffset; }
      set
      {
        // Accepted as "AllowDateTimeOffset" or "Allow DateTimeOffset". The canonical keyword has
        // no space.
        SetValue("AllowDateTimeOffset", value);
        allowDateTimeOffset = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/KeepAlive/*'/>
    [Category("Initialization")]
    [DisplayName("Keep Alive")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_KeepAlive")]
    public int KeepAlive
    {
      get { return keepAlive; }
      set
      {
        // Defaults to 0, which matches the DefaultValue(0) attribute.
        SetValue("Keep Alive", value);
        keepAlive = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/UnpreparedExecute/*'/>
    [Category("Behaviour")]
    [DisplayName("Unprepared Execute")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_UnpreparedExecute")]
    public bool UnpreparedExecute
    {
      get { return unpreparedExecute; }
      set
      {
        // Accepted with or without the space between the words.
        SetValue("Unprepared Execute", value);
        unpreparedExecute = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/IgnoreUnnamedParameters/*'/>
    [Category("Behaviour")]
    [DisplayName("Ignore Unnamed Parameters")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_IgnoreUnnamedParameters")]
    public bool IgnoreUnnamedParameters
    {
      get { return ignoreUnnamedParameters; }
      set
      {
        SetValue("Ignore Unnamed Parameters", value);
        ignoreUnnamedParameters = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/DefaultFetchAll/*'/>
    [Category("Initialization")]
    [DisplayName("Default FetchAll")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_DefaultFetchAll")]
    public bool DefaultFetchAll
    {
      get { return defaultFetchAll; }
      set
      {
        // Three spellings reach this setter: "DefaultFetchAll", "Default FetchAll" and "Default
        // Fetch All". Only "Default FetchAll" is written.
        SetValue("Default FetchAll", value);
        defaultFetchAll = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ApplicationName/*'/>
    [Category("Initialization")]
    [DisplayName("ApplicationName")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_ApplicationName")]
    public string ApplicationName
    {
      get { return applicationName; }
      set
      {
        // The canonical keyword is the unspaced "ApplicationName". "Application Name" is also
        // accepted.
        SetValue("ApplicationName", value);
        applicationName = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ValidateConnection/*'/>
    [Category("Behaviour")]
    [DisplayName("Validate Connection")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_ValidateConnection")]
    public bool ValidateConnection
    {
      get { return validateConnection; }
      set
      {
        SetValue("Validate Connection", value);
        validateConnection = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/TransactionErrorBehavior/*'/>
    [Category("Behaviour")]
    [DisplayName("Transaction Error Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_TransactionErrorBehavior")]
    public TransactionErrorBehavior TransactionErrorBehavior
    {
      get { return transactionErrorBehavior; }
      set
      {
        // The enum is stored as "" or "RollbackTransaction" through
        // TransactionErrorBehaviorToString. A value outside the enum throws first, so the field
        // keeps its old value.
        SetValue("Transaction Error Behavior", TransactionErrorBehaviorToString(value));
        transactionErrorBehavior = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/JoinStatementNotices/*'/>
    [Category("Behaviour")]
    [DisplayName("Join Statement Notices")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_JoinStatementNotices")]
    [DefaultValue(true)]
    public bool JoinStatementNotices
    {
      get { return joinStatementNotices; }
      set
      {
        // Defaults to true, which matches the DefaultValue(true) attribute on this property.
        SetValue("Join Statement Notices", value);
        joinStatementNotices = value;
      }
    }

    ///<include file='..\..\docs\PgSqlConnectionStringBuilder.xml' path='docs/members[@name="PgSqlConnectionStringBuilder"]/ForceIPv4/*'/>
    [Category("Behaviour")]
    [DisplayName("Force IPv4")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("PgSqlConnectionString_ForceIPv4")]
    [DefaultValue(false)]
    public bool ForceIPv4
    {
      // Accepted through the indexer as "Force IPv4" or "ForceIPv4". It defaults to false,
      // matching DefaultValue(false).
      get { return forceIPv4; }
      set
      {
        SetValue("force IPv4", value);
        forceIPv4 = value;
      }
    }

    /// <summary>
    /// The set of keywords is fixed at the 51 Keywords members, so no keyword outside the table can
    /// be added. Browsable(false) keeps this out of property grids.
    /// </summary>
    [Browsable(false)]
    public override bool IsFixedSize
    {
      get { return true; }
    }
    #endregion

    #region Keywords
    /// <summary>
    /// Each member's ordinal is an index into validKeywords and a loop counter in Clear and Values.
    /// A new member must get a slot in the 51-entry array, its spellings in the keywords table, and
    /// a case in GetAt, Reset and the indexer setter. Otherwise GetIndex or Reset will hit a
    /// throwing default branch. The switches match by value, so their case order can differ from
    /// this declaration order.
    /// </summary>
    private enum Keywords
    {
      UserId,
      Password,
      Host,
      Port,
      Database,
      Unicode,
      Charset,
      Protocol,
      ConnectionTimeout,
      DefaultCommandTimeout,
      Pooling,
      MinPoolSize,
      MaxPoolSize,
      ConnectionLifetime,
      PersistSecurityInfo,
      IntegratedSecurity,
      Schema,

      SshHost,
      SshPort,
      SshUser,
      SshPassword,
      SshPrivateKey,
      SshPassphrase,
      SshAuthenticationType,
      SshCipherList,
      SshHostKey,
      SshStrictHostKeyChecking,

      SslMode,
      SslCipherList,
      SslCACert,
      SslCert,
      SslKey,
      SslTlsProtocol,

      ProxyHost,
      ProxyPort,
      ProxyUser,
      ProxyPassword,

      Enlist,
      TransactionScopeLocal,

      AllowDateTimeOffset,
      KeepAlive,
      UnpreparedExecute,
      IgnoreUnnamedParameters,
      DefaultFetchAll,
      ApplicationName,
      ValidateConnection,
      InitializationCommand,
      RunOnceCommand,
      TransactionErrorBehavior,
      JoinStatementNotices,
      ForceIPv4,
    }
    #endregion

    #region Static

    /// <summary>
    /// Fills both lookup tables once per process, before the builder is first used.
    /// </summary>
    static PgSqlConnectionStringBuilder()
    {
      // The array length of 51 equals the number of Keywords members, and each slot below is
      // assigned exactly once.
      string[] tmpKeywords = new string[51];
      tmpKeywords[(int)Keywords.UserId] = "User Id";
      tmpKeywords[(int)Keywords.Password] = "Password";
      tmpKeywords[(int)Keywords.Host] = "Host";
      tmpKeywords[(int)Keywords.Port] = "Port";
      tmpKeywords[(int)Keywords.Database] = "Database";
      tmpKeywords[(int)Keywords.ConnectionTimeout] = "Connection Timeout";
      tmpKeywords[(int)Keywords.DefaultCommandTimeout] = "Default Command Timeout";
      tmpKeywords[(int)Keywords.Charset] = "Character Set";
      tmpKeywords[(int)Keywords.Unicode] = "Unicode";
      tmpKeywords[(int)Keywords.Protocol] = "Protocol";
      tmpKeywords[(int)Keywords.Pooling] = "Pooling";
      tmpKeywords[(int)Keywords.MinPoolSize] = "Min Pool Size";
      tmpKeywords[(int)Keywords.MaxPoolSize] = "Max Pool Size";
      tmpKeywords[(int)Keywords.ConnectionLifetime] = "Connection Lifetime";
      tmpKeywords[(int)Keywords.Schema] = "Initial Schema";
      tmpKeywords[(int)Keywords.PersistSecurityInfo] = "Persist Security Info";
      tmpKeywords[(int)Keywords.IntegratedSecurity] = "Integrated Security";

      tmpKeywords[(int)Keywords.SshHost] = "SSH Host";
      tmpKeywords[(int)Keywords.SshPort] = "SSH Port";
      tmpKeywords[(int)Keywords.SshUser] = "SSH User";
      tmpKeywords[(int)Keywords.SshPassword] = "SSH Password";
      tmpKeywords[(int)Keywords.SshCipherList] = "SSH Cipher List";
      tmpKeywords[(int)Keywords.SshPrivateKey] = "SSH Private Key";
      tmpKeywords[(int)Keywords.SshPassphrase] = "SSH Passphrase";
      tmpKeywords[(int)Keywords.SshAuthenticationType] = "SSH Authentication Type";
      tmpKeywords[(int)Keywords.SshHostKey] = "SSH Host Key";
      tmpKeywords[(int)Keywords.SshStrictHostKeyChecking] = "SSH Strict Host Key Checking";

      tmpKeywords[(int)Keywords.SslMode] = "SSLMode";
      tmpKeywords[(int)Keywords.SslCipherList] = "SSL Cipher List";
      tmpKeywords[(int)Keywords.SslCACert] = "SSL CA Cert";
      tmpKeywords[(int)Keywords.SslCert] = "SSL Cert";
      tmpKeywords[(int)Keywords.SslKey] = "SSL Key";
      tmpKeywords[(int)Keywords.SslTlsProtocol] = "SSL TLS Protocol";

      tmpKeywords[(int)Keywords.ProxyHost] = "Proxy Host";
      tmpKeywords[(int)Keywords.ProxyPort] = "Proxy Port";
      tmpKeywords[(int)Keywords.ProxyUser] = "Proxy User";
      tmpKeywords[(int)Keywords.ProxyPassword] = "Proxy Password";

      tmpKeywords[(int)Keywords.Enlist] = "Enlist";
      tmpKeywords[(int)Keywords.TransactionScopeLocal] = "Transaction Scope Local";
      tmpKeywords[(int)Keywords.AllowDateTimeOffset] = "AllowDateTimeOffset";
      tmpKeywords[(int)Keywords.KeepAlive] = "Keep Alive";
      tmpKeywords[(int)Keywords.UnpreparedExecute] = "Unprepared Execute";
      tmpKeywords[(int)Keywords.IgnoreUnnamedParameters] = "Ignore Unnamed Parameters";
      tmpKeywords[(int)Keywords.ApplicationName] = "ApplicationName";
      tmpKeywords[(int)Keywords.DefaultFetchAll] = "Default FetchAll";
      tmpKeywords[(int)Keywords.ValidateConnection] = "Validate Connection";
      tmpKeywords[(int)Keywords.InitializationCommand] = "Initialization Command";
      tmpKeywords[(int)Keywords.RunOnceCommand] = "Run Once Command";
      tmpKeywords[(int)Keywords.TransactionErrorBehavior] = "Transaction Error Behavior";
      tmpKeywords[(int)Keywords.JoinStatementNotices] = "Join Statement Notices";
      tmpKeywords[(int)Keywords.ForceIPv4] = "Force IPv4";

      // The array is published only after every slot is filled.
      validKeywords = tmpKeywords;

      // The Hashtable uses an ordinal case-insensitive comparer, so "HOST", "host" and "Host"
      // share one entry. Lower-case entries such as "initial schema" also match the canonical
      // "Initial Schema". Assignments use the indexer, so a repeated key would overwrite the
      // earlier entry rather than throw.
      keywords = new Hashtable(StringComparer.OrdinalIgnoreCase);
      keywords["User Id"] = Keywords.UserId;
      keywords["UserId"] = Keywords.UserId;
      keywords["Password"] = Keywords.Password;
      keywords["Host"] = Keywords.Host;
      keywords["Database"] = Keywords.Database;
      keywords["Port"] = Keywords.Port;
      keywords["Connection Timeout"] = Keywords.ConnectionTimeout;
      keywords["Default Command Timeout"] = Keywords.DefaultCommandTimeout;
      keywords["Character Set"] = Keywords.Charset;
      keywords["Unicode"] = Keywords.Unicode;
      keywords["Protocol"] = Keywords.Protocol;
      keywords["Pooling"] = Keywords.Pooling;
      keywords["Min Pool Size"] = Keywords.MinPoolSize;
      keywords["Max Pool Size"] = Keywords.MaxPoolSize;
      keywords["Connection Lifetime"] = Keywords.ConnectionLifetime;

      // Extra spellings for credentials: "user", "uid" and "extuid" all map to UserId, and "pwd"
      // and "extpwd" map to Password.
      keywords["user"] = Keywords.UserId;
      keywords["uid"] = Keywords.UserId;
      keywords["pwd"] = Keywords.Password;
      keywords["extuid"] = Keywords.UserId;
      keywords["extpwd"] = Keywords.Password;

      // "data source" and "server" map to Host, and "connect timeout" maps to ConnectionTimeout.
      // Each is stored under its canonical name.
      keywords["data source"] = Keywords.Host;
      keywords["server"] = Keywords.Host;
      keywords["connect timeout"] = Keywords.ConnectionTimeout;
      keywords["charset"] = Keywords.Charset;
      keywords["initial schema"] = Keywords.Schema;
      keywords["schema"] = Keywords.Schema;
      keywords["Persist Security Info"] = Keywords.PersistSecurityInfo;
      keywords["Integrated Security"] = Keywords.IntegratedSecurity;
      keywords["IntegratedSecurity"] = Keywords.IntegratedSecurity;

      keywords["SSH Host"] = Keywords.SshHost;
      keywords["SSH Port"] = Keywords.SshPort;
      keywords["SSH User"] = Keywords.SshUser;
      keywords["SSH Password"] = Keywords.SshPassword;
      keywords["SSH Cipher List"] = Keywords.SshCipherList;
      keywords["SSH Private Key"] = Keywords.SshPrivateKey;
      keywords["SSH Passphrase"] = Keywords.SshPassphrase;
      keywords["SSH Authentication Type"] = Keywords.SshAuthenticationType;
      keywords["SSH Host Key"] = Keywords.SshHostKey;
      keywords["SSH Strict Host Key Checking"] = Keywords.SshStrictHostKeyChecking;
      // The unspaced form "StrictHostKeyChecking" is also accepted after "SSH".
      keywords["SSH StrictHostKeyChecking"] = Keywords.SshStrictHostKeyChecking;

      keywords["SSLMode"] = Keywords.SslMode;
      keywords["SSL Mode"] = Keywords.SslMode;
      keywords["SSL Cipher List"] = Keywords.SslCipherList;
      keywords["SSL CA Cert"] = Keywords.SslCACert;
      keywords["SSL Cert"] = Keywords.SslCert;
      keywords["SSL Key"] = Keywords.SslKey;
      keywords["SSL TLS Protocol"] = Keywords.SslTlsProtocol;
      // "SSL TLSProtocol" is an extra spelling for SslTlsProtocol.
      keywords["SSL TLSProtocol"] = Keywords.SslTlsProtocol;

      keywords["Proxy Host"] = Keywords.ProxyHost;
      keywords["Proxy Port"] = Keywords.ProxyPort;
      keywords["Proxy User"] = Keywords.ProxyUser;
      keywords["Proxy Password"] = Keywords.ProxyPassword;

      keywords["Enlist"] = Keywords.Enlist;
      keywords["Transaction Scope Local"] = Keywords.TransactionScopeLocal;

      keywords["AllowDateTimeOffset"] = Keywords.AllowDateTimeOffset;
      keywords["Allow DateTimeOffset"] = Keywords.AllowDateTimeOffset;
      keywords["Keep Alive"] = Keywords.KeepAlive;
      keywords["KeepAlive"] = Keywords.KeepAlive;
      keywords["UnpreparedExecute"] = Keywords.UnpreparedExecute;
      keywords["Unprepared Execute"] = Keywords.UnpreparedExecute;
      keywords["IgnoreUnnamedParameters"] = Keywords.IgnoreUnnamedParameters;
      keywords["Ignore Unnamed Parameters"] = Keywords.IgnoreUnnamedParameters;
      keywords["DefaultFetchAll"] = Keywords.DefaultFetchAll;
      keywords["Default FetchAll"] = Keywords.DefaultFetchAll;
      // Three spellings are registered for DefaultFetchAll.
      keywords["Default Fetch All"] = Keywords.DefaultFetchAll;
      keywords["ApplicationName"] = Keywords.ApplicationName;
      keywords["Application Name"] = Keywords.ApplicationName;
      keywords["Validate Connection"] = Keywords.ValidateConnection;
      keywords["ValidateConnection"] = Keywords.ValidateConnection;
      keywords["Initialization Command"] = Keywords.InitializationCommand;
      keywords["InitializationCommand"] = Keywords.InitializationCommand;
      keywords["Run Once Command"] = Keywords.RunOnceCommand;
      keywords["RunOnceCommand"] = Keywords.RunOnceCommand;
      keywords["TransactionErrorBehavior"] = Keywords.TransactionErrorBehavior;
      keywords["Transaction Error Behavior"] = Keywords.TransactionErrorBehavior;
      keywords["JoinStatementNotices"] = Keywords.JoinStatementNotices;
      keywords["Join Statement Notices"] = Keywords.JoinStatementNotices;
      keywords["Force IPv4"] = Keywords.ForceIPv4;
      keywords["ForceIPv4"] = Keywords.ForceIPv4;
    }
    #endregion

    #region ConnectionStringBuilder overrides

    /// <summary>
    /// All access by keyword goes through the Keywords table, so aliases read and write the same
    /// setting as their canonical names.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        // An alias resolves to its member first, so this["uid"] returns the current UserId. An
        // unknown keyword throws NotSupportedException.
        Keywords index = GetIndex(keyword);
        return GetAt(index);
      }
      set
      {
        // Assigning null removes the keyword. For a recognised keyword, the base entry is dropped
        // and the field returns to its default. For an unknown keyword, Remove just returns false,
        // so a null write never throws, unlike a non-null write.
        if (value != null)
        {
          // GetIndex throws for an unknown keyword before any conversion is attempted.
          switch (GetIndex(keyword))
          {
            case Keywords.Pooling:
              // Each case converts the incoming object to the property's type and then uses the
              // property setter, so SetValue records the value under the canonical keyword.
              this.Pooling = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.MinPoolSize:
              this.MinPoolSize = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.MaxPoolSize:
              this.MaxPoolSize = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.ConnectionLifetime:
              this.ConnectionLifetime = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.UserId:
              this.UserId = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Password:
              this.Password = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Host:
              this.Host = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Database:
              this.Database = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Port:
              this.Port = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.ConnectionTimeout:
              this.ConnectionTimeout = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.DefaultCommandTimeout:
              this.DefaultCommandTimeout = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.Charset:
              this.Charset = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Unicode:
              this.Unicode = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.Protocol:
              // "3", "ver30" and the enum itself all land as Ver30. The Protocol setter then
              // stores "3" as the text.
              this.Protocol = ConvertToProtocol(value);
              break;
            case Keywords.Schema:
              this.Schema = ValueConverter.ConvertToString(value);
              break;
            case Keywords.PersistSecurityInfo:
              this.PersistSecurityInfo = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.IntegratedSecurity:
              this.IntegratedSecurity = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.SshHost:
              this.SshHost = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshPort:
              this.SshPort = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.SshUser:
              this.SshUser = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshPassword:
              this.SshPassword = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshCipherList:
              this.SshCipherList = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshPrivateKey:
              this.SshPrivateKey = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshPassphrase:
              this.SshPassphrase = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshAuthenticationType:
              // Accepts the enum or names such as "public key" and "publickey". Unknown text
              // throws ArgumentException before the setter runs.
              this.SshAuthenticationType = ConvertToSshAuthenticationType(value);
              break;
            case Keywords.SshHostKey:
              this.SshHostKey = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SshStrictHostKeyChecking:
              this.SshStrictHostKeyChecking = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.SslMode:
              // Text outside the four mode names, including an empty string, throws
              // ArgumentException here, and the current mode is left unchanged.
              this.SslMode = ConvertToSslMode(value);
              break;
            case Keywords.SslCipherList:
              this.SslCipherList = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SslCACert:
              this.SslCACert = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SslCert:
              this.SslCert = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SslKey:
              this.SslKey = ValueConverter.ConvertToString(value);
              break;
            case Keywords.SslTlsProtocol:
              this.SslTlsProtocol = ValueConverter.ConvertToString(value);
              break;
            case Keywords.ProxyHost:
              this.ProxyHost = ValueConverter.ConvertToString(value);
              break;
            case Keywords.ProxyPort:
              this.ProxyPort = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.ProxyUser:
              this.ProxyUser = ValueConverter.ConvertToString(value);
              break;
            case Keywords.ProxyPassword:
              this.ProxyPassword = ValueConverter.ConvertToString(value);
              break;
            case Keywords.Enlist:
              this.Enlist = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.TransactionScopeLocal:
              this.TransactionScopeLocal = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.AllowDateTimeOffset:
              this.AllowDateTimeOffset = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.KeepAlive:
              this.KeepAlive = ValueConverter.ConvertToInt32(value);
              break;
            case Keywords.UnpreparedExecute:
              this.UnpreparedExecute = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.IgnoreUnnamedParameters:
              this.IgnoreUnnamedParameters = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.DefaultFetchAll:
              this.DefaultFetchAll = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.ApplicationName:
              this.ApplicationName = ValueConverter.ConvertToString(value);
              break;
            case Keywords.ValidateConnection:
              this.ValidateConnection = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.InitializationCommand:
              this.InitializationCommand = ValueConverter.ConvertToString(value);
              break;
            case Keywords.RunOnceCommand:
              this.RunOnceCommand = ValueConverter.ConvertToString(value);
              break;
            case Keywords.TransactionErrorBehavior:
              // "1", "rollback transaction" and "RollbackTransaction" all give
              // RollbackTransaction. Unrecognised text throws before the setter is called.
              this.TransactionErrorBehavior = ConvertToTransactionErrorBehavior(value);
              break;
            case Keywords.JoinStatementNotices:
              this.JoinStatementNotices = ValueConverter.ConvertToBool(value);
              break;
            case Keywords.ForceIPv4:
              this.ForceIPv4 = ValueConverter.ConvertToBool(value);
              break;
            default:
              // Reached only if GetIndex returned a value outside the Keywords members. Each
              // member has its own case above.
              throw new NotSupportedException(ErrorMessages.GetString("KeywordNotSupported", keyword));
          }
        }
        else
        {
          Remove(keyword);
        }
      }
    }
    #endregion
  }

}

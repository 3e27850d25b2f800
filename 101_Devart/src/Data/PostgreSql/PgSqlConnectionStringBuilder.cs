/*
 * Maps PostgreSQL connection-string keywords, including many alternative spellings, onto typed
 * fields and designer-visible properties, and converts between those typed values and their string
 * forms. The static keywords table resolves any accepted spelling, ignoring case, to a Keywords
 * value. That value's integer is also the index of the canonical name in validKeywords, and every
 * lookup, removal and serialization check relies on this pairing. Reads go from keyword to
 * GetIndex to GetAt to a property getter. Writes go through the indexer, which converts the raw
 * value and calls a property setter; the setter first passes the value to the base SetValue under
 * its canonical name, then updates the backing field. Remove and Clear restore fields through
 * Reset, whose defaults mirror the constructor's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Holds one backing field per keyword. GetAt and Values read these fields back, while the
  /// setters also feed the base collection, so every write path has to keep both sides in step.
  /// </summary>
  internal class PgSqlConnectionStringBuilder : ConnectionStringBuilderBase
  {
    #region nested types

    /// <summary>
    /// Lets design-time code serialization turn a builder into an InstanceDescriptor, so the
    /// builder is recreated by calling the one-string constructor with its current
    /// ConnectionString. Every other conversion falls through to ExpandableObjectConverter.
    /// </summary>
    internal sealed class PgSqlConnectionStringBuilderConverter : ExpandableObjectConverter
    {
      public PgSqlConnectionStringBuilderConverter() { }

      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        // Reports InstanceDescriptor support for any value; ConvertTo still falls back to the base
        // when the value turns out not to be a PgSqlConnectionStringBuilder.
        if (typeof(InstanceDescriptor) == destinationType)
          return true;
        return base.CanConvertTo(context, destinationType);
      }

      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
        // A null target type is rejected before any type comparison is attempted.
        if (destinationType == null)
          throw new ArgumentNullException("destinationType");

        if (typeof(InstanceDescriptor) == destinationType)
        {
          // The 'as' cast yields null for values of other types, which then take the base
          // conversion path at the end of the method.
          PgSqlConnectionStringBuilder options = (value as PgSqlConnectionStringBuilder);
          if (options != null)
            return ConvertToInstanceDescriptor(options);
        }
        return base.ConvertTo(context, culture, value, destinationType);
      }

      private InstanceDescriptor ConvertToInstanceDescriptor(PgSqlConnectionStringBuilder options)
      {
        // The descriptor pairs the constructor taking one string with the current connection
        // string. The recreated builder therefore matches only in what ConnectionString carries.
        return new InstanceDescriptor(typeof(PgSqlConnectionStringBuilder).GetConstructor(new Type[] { typeof(string) }), new object[] { options.ConnectionString });
      }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Pooling starts true in both the constructor and Reset; the pool sizes and lifetime that
    /// follow start at 0, 100 and 0.
    /// </summary>
    private bool pooling;
    private int minPoolSize;
    private int maxPoolSize;
    private int connectionLifetime;

    /// <summary>
    /// Login strings start as empty strings rather than null, so a fresh builder compares and
    /// serializes empty values.
    /// </summary>
    private string userId;
    private string password;
    private string host;
    private string database;
    private string charset;
    
    /// <summary>
    /// Defaults to 5432, which matches the DefaultValue attribute on Port and the value Reset
    /// restores.
    /// </summary>
    private int port;

    /// <summary>
    /// The two timeouts default to 15 and 30; Reset restores the same numbers.
    /// </summary>
    private int connectionTimeout;
    private int defaultCommandTimeout;
    private bool unicode;
    /// <summary>
    /// Starts as ProtocolVersion.Undefined, whose string form written to the base collection is the
    /// empty string.
    /// </summary>
    private ProtocolVersion protocol;
    /// <summary>
    /// Initialized to string.Empty here and to "" in Reset, which are the same value.
    /// </summary>
    private string schema;
    
    /// <summary>
    /// Both security flags start false.
    /// </summary>
    private bool persistSecurityInfo;
    private bool integratedSecurity;

    /// <summary>
    /// SSH settings default to empty strings, port 22, Password authentication and no strict host
    /// key checking, as set in the constructor and Reset.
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
    /// Defaults to SslMode.Disable, written to the base collection as "Disable"; the SSL path and
    /// cipher strings that follow start empty.
    /// </summary>
    private SslMode sslMode;
    private string sslCipherList;
    private string sslCACert;
    private string sslCert;
    private string sslKey;
    private string sslTlsProtocol;

    /// <summary>
    /// Enlist starts true and transactionScopeLocal false.
    /// </summary>
    private bool enlist;
    private bool transactionScopeLocal;

    private bool allowDateTimeOffset;
    /// <summary>
    /// Keep-alive starts at 0, matching the DefaultValue(0) on KeepAlive.
    /// </summary>
    private int keepAlive;
    private bool unpreparedExecute;
    private bool ignoreUnnamedParameters;
    /// <summary>
    /// Starts true, unlike the neighbouring flags, in both the constructor and Reset.
    /// </summary>
    private bool defaultFetchAll;

    private string applicationName;

    private bool validateConnection;

    /// <summary>
    /// Starts as None, written to the base collection as the empty string by
    /// TransactionErrorBehaviorToString.
    /// </summary>
    private TransactionErrorBehavior transactionErrorBehavior;
    /// <summary>
    /// Starts true, matching DefaultValue(true) on JoinStatementNotices; forceIPv4 starts false.
    /// </summary>
    private bool joinStatementNotices;
    private bool forceIPv4;

    /// <summary>
    /// Canonical name of each keyword, indexed by the integer value of Keywords; Remove,
    /// ShouldSerialize, Keys and error messages all read it by that index.
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Lookup from every accepted spelling to its Keywords value; several spellings share one
    /// value.
    /// </summary>
    private static readonly Hashtable keywords;

    /// <summary>
    /// Proxy host, port, user and password live in this object rather than in separate fields. The
    /// properties read and write them through its getters and setters, and port 3128 here matches
    /// the value Reset restores.
    /// </summary>
    private ProtocolLog proxyOptions = new ProtocolLog(string.Empty, 3128, string.Empty, string.Empty);
    #endregion

    #region ctor

    static PgSqlConnectionStringBuilder()
    {
        // Index i holds the canonical name for (Keywords)i: "User Id" is 0, "Port" is 3 and "Force
        // IPv4" is 50. A name inserted here without a matching enum member at the same position
        // would shift every later name, so Remove and ShouldSerialize would act on the wrong base
        // entry.
        validKeywords = new string[51] { "User Id", "Password", "Host", "Port", "Database",
                                       "Unicode", "Character Set", "Protocol", "Connection Timeout",
                                       "Default Command Timeout", "Pooling", "Min Pool Size", "Max Pool Size", "Connection Lifetime",
                                       "Persist Security Info", "Integrated Security", "Initial Schema",
                                       "SSH Host", "SSH Port", "SSH User", "SSH Password",
                                       "SSH Private Key", "SSH Passphrase", "SSH Authentication Type", "SSH Cipher List",
                                       "SSH Host Key", "SSH Strict Host Key Checking",
                                       "SSLMode", "SSL Cipher List", "SSL CA Cert", "SSL Cert", "SSL Key", "SSL TLS Protocol",
                                       "Proxy Host", "Proxy Port", "Proxy User", "Proxy Password",
                                       "Enlist", "Transaction Scope Local", "AllowDateTimeOffset",
                                       "Keep Alive", "Unprepared Execute", "Ignore Unnamed Parameters", "Default FetchAll",
                                       "ApplicationName",
                                       "Validate Connection",
                                       "Initialization Command",
                                       "Run Once Command",
                                       "Transaction Error Behavior",
                                       "Join Statement Notices",
                                       "Force IPv4"};
    
      // OrdinalIgnoreCase lets every entry match in any case, so the "initial schema" entry also
      // serves "Initial Schema", and "SERVER" finds "server". The value 51 is only the starting
      // capacity; the table grows to hold all the aliases. For example, "uid", "user", "extuid"
      // and "UserId" all resolve to Keywords.UserId.
      keywords = new Hashtable(51, StringComparer.OrdinalIgnoreCase)
      {
        {"User Id", Keywords.UserId},
        {"UserId", Keywords.UserId},
        {"Password", Keywords.Password},
        {"Host", Keywords.Host},
        {"Database", Keywords.Database},
        {"Port", Keywords.Port},
        {"Character Set", Keywords.Charset},
        {"Unicode", Keywords.Unicode},
        {"Protocol", Keywords.Protocol},
        {"Connection Timeout", Keywords.ConnectionTimeout},
        {"Default Command Timeout", Keywords.DefaultCommandTimeout},
        {"Pooling", Keywords.Pooling},
        {"Min Pool Size", Keywords.MinPoolSize},
        {"Max Pool Size", Keywords.MaxPoolSize},
        {"Connection Lifetime", Keywords.ConnectionLifetime},
        
        {"user", Keywords.UserId},
        {"uid", Keywords.UserId},
        {"pwd", Keywords.Password},
        {"extuid", Keywords.UserId},
        {"extpwd", Keywords.Password},
        {"data source", Keywords.Host},
        {"server", Keywords.Host},
        {"connect timeout", Keywords.ConnectionTimeout},
        {"charset", Keywords.Charset},
        
        {"initial schema", Keywords.Schema},
        {"schema", Keywords.Schema},
        {"Persist Security Info", Keywords.PersistSecurityInfo},
        {"Integrated Security", Keywords.IntegratedSecurity},
        {"IntegratedSecurity", Keywords.IntegratedSecurity},
        
        {"SSH Host", Keywords.SshHost},
        {"SSH Port", Keywords.SshPort},
        {"SSH User", Keywords.SshUser},
        {"SSH Password", Keywords.SshPassword},
        {"SSH Cipher List", Keywords.SshCipherList},
        {"SSH Private Key", Keywords.SshPrivateKey},
        {"SSH Passphrase", Keywords.SshPassphrase},
        {"SSH Authentication Type", Keywords.SshAuthenticationType},
        {"SSH Host Key", Keywords.SshHostKey},
        {"SSH Strict Host Key Checking", Keywords.SshStrictHostKeyChecking},
        {"SSH StrictHostKeyChecking", Keywords.SshStrictHostKeyChecking},
        
        {"SSLMode", Keywords.SslMode},
        {"SSL Mode", Keywords.SslMode},
        {"SSL Cipher List", Keywords.SslCipherList},
        {"SSL CA Cert", Keywords.SslCACert},
        {"SSL Cert", Keywords.SslCert},
        {"SSL Key", Keywords.SslKey},
        {"SSL TLS Protocol", Keywords.SslTlsProtocol},
        {"SSL TLSProtocol", Keywords.SslTlsProtocol},
        
        {"Proxy Host", Keywords.ProxyHost},
        {"Proxy Port", Keywords.ProxyPort},
        {"Proxy User", Keywords.ProxyUser},
        {"Proxy Password", Keywords.ProxyPassword},
        

        {"Enlist", Keywords.Enlist},
        {"Transaction Scope Local", Keywords.TransactionScopeLocal},
        
        {"AllowDateTimeOffset", Keywords.AllowDateTimeOffset},
        {"Allow DateTimeOffset", Keywords.AllowDateTimeOffset},
        {"Keep Alive", Keywords.KeepAlive},
        {"KeepAlive", Keywords.KeepAlive},
        {"UnpreparedExecute", Keywords.UnpreparedExecute},
        {"Unprepared Execute", Keywords.UnpreparedExecute},
        {"IgnoreUnnamedParameters", Keywords.IgnoreUnnamedParameters},
        {"Ignore Unnamed Parameters", Keywords.IgnoreUnnamedParameters},
        {"DefaultFetchAll", Keywords.DefaultFetchAll},
        {"Default FetchAll", Keywords.DefaultFetchAll},
        {"Default Fetch All", Keywords.DefaultFetchAll},
        
        {"ApplicationName", Keywords.ApplicationName},
        {"Application Name", Keywords.ApplicationName},

        {"Validate Connection", Keywords.ValidateConnection},
        {"ValidateConnection", Keywords.ValidateConnection},
        
        {"Initialization Command", Keywords.InitializationCommand},
        {"InitializationCommand", Keywords.InitializationCommand},
        
        {"Run Once Command", Keywords.RunOnceCommand},
        {"RunOnceCommand", Keywords.RunOnceCommand},

        {"TransactionErrorBehavior", Keywords.TransactionErrorBehavior},
        {"Transaction Error Behavior", Keywords.TransactionErrorBehavior},

        {"JoinStatementNotices", Keywords.JoinStatementNotices},
        {"Join Statement Notices", Keywords.JoinStatementNotices},

        {"Force IPv4", Keywords.ForceIPv4},
        {"ForceIPv4", Keywords.ForceIPv4},
      };
    }
    
    /// <summary>
    /// Delegates with a null string, so the new instance carries only the defaults.
    /// </summary>
    public PgSqlConnectionStringBuilder() : this((string)null)
    {
    }

    public PgSqlConnectionStringBuilder(string connectionString)
    {
      // Defaults are assigned before the connection string is applied, so assigning
      // ConnectionString starts from these values. They match those in Reset, which Remove and
      // Clear rely on to restore the same state.
      this.pooling = true;
      this.minPoolSize = 0;
      this.maxPoolSize = 100;
      this.connectionLifetime = 0;
      this.userId = "";
      this.password = "";
      this.host = "";
      this.database = "";
      this.port = 5432;
      this.connectionTimeout = 15;
      this.defaultCommandTimeout = 30;
      this.charset = "";
      this.unicode = false;
      this.protocol = ProtocolVersion.Undefined;
      this.schema = string.Empty;
      this.persistSecurityInfo = false;
      this.integratedSecurity = false;
      this.sshHost = "";
      this.sshPort = 22;
      this.sshUser = "";
      this.sshPassword = "";
      this.sshCipherList = "";
      this.sshPrivateKey = "";
      this.sshPassphrase = "";
      this.sshAuthenticationType = SshAuthenticationType.Password;
      this.sshHostKey = "";
      this.sshStrictHostKeyChecking = false;
      this.sslMode = SslMode.Disable;
      this.sslCipherList = "";
      this.sslCACert = "";
      this.sslCert = "";
      this.sslKey = "";
      this.sslTlsProtocol = "";
      this.enlist = true;
      this.transactionScopeLocal = false;
      this.allowDateTimeOffset = false;
      this.keepAlive = 0;
      this.unpreparedExecute = false;
      this.ignoreUnnamedParameters = false;
      this.applicationName = "";
      this.defaultFetchAll = true;
      this.validateConnection = false;
      // Starts with no initialization command; Reset restores the same empty value.
      this.initializationCommand = "";
      this.transactionErrorBehavior = TransactionErrorBehavior.None;
      this.joinStatementNotices = true;
      this.forceIPv4 = false;

      // Both null and the empty string skip the assignment and leave every value at its default;
      // any other text goes through the ConnectionString setter.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Clears the contents of the <see cref="PgSqlConnectionStringBuilder"/> instance
    /// and resets all keywords to their default values.
    /// </summary>
    public override void Clear()
    {
      // Base entries are cleared first, then each keyword index from 0 to 50 is reset, so the
      // typed fields agree with the emptied collection.
      base.Clear();

      // Relies on validKeywords.Length equalling the number of Keywords members. An index without
      // a Reset case would throw from Reset's default branch and stop the loop part way.
      for (int i = 0; i < validKeywords.Length; ++i)
        Reset((Keywords)i);
    }

    internal void ClearPropertyDescriptors()
    {
      // Forwards to the base ResetPropertyDescriptors for callers elsewhere in the assembly.
      ResetPropertyDescriptors();
    }

    /// <summary>
    /// Indicates whether the specified key exists in this PgSqlConnectionStringBuilder instance.
    /// </summary>
    /// <returns>
    /// <b>true</b> if specified key exists; otherwise <b>false</b>.
    /// </returns>
    public override bool ContainsKey(string keyword)
    {
      // A null keyword is rejected through the helper before the table lookup.
      ConnectionStringHelper.CheckArgumentNull(keyword, "keyword");
      // Answers from the alias table, not from stored values. Any accepted spelling such as "pwd"
      // returns true even when no password was ever set, and an unrecognized name returns false.
      return keywords.ContainsKey(keyword);
    }

    /// <summary>
    /// Called from an implementation of Equals(object) in a derived class to determine whether the specified DbConnectionStringBuilder object is equivalent to this DbConnectionStringBuilder object.
    /// </summary>
    /// <returns>
    /// <para><b>true</b> if the objects are equivalent;</para>
    /// <para>otherwise <b>false</b>.</para>
    /// </returns>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      // Only an exact PgSqlConnectionStringBuilder matches; an instance of a derived type returns
      // false even with identical settings.
      if (connectionStringBuilder.GetType() != typeof(PgSqlConnectionStringBuilder))
        return false;
      PgSqlConnectionStringBuilder pgsqlConnectionStringBuilder = (PgSqlConnectionStringBuilder)connectionStringBuilder;
      // With loginOnly set, only five login values are compared. Password is compared exactly with
      // ==, user id, host and database go through CompareStrings with its flag set to true, and
      // port is compared numerically. Pooling, SSL, SSH and all other settings are ignored in this
      // mode.
      if (loginOnly)
      {
        return this.password == pgsqlConnectionStringBuilder.Password &&
          ConnectionStringHelper.CompareStrings(this.userId, pgsqlConnectionStringBuilder.UserId, true) &&
          ConnectionStringHelper.CompareStrings(this.host, pgsqlConnectionStringBuilder.Host, true) &&
          this.port == pgsqlConnectionStringBuilder.Port &&
          ConnectionStringHelper.CompareStrings(this.database, pgsqlConnectionStringBuilder.Database, true);
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// Returns the value associated with the specified keyword.
    /// </summary>
    /// <returns>
    /// The value associated with the specified keyword. 
    /// </returns>
    private object GetAt(Keywords index)
    {
      // Each case reads through a property or its backing field, so the result is the typed value
      // (int, bool or enum) rather than the string stored in the base collection. For example,
      // Keywords.Protocol yields ProtocolVersion.Ver30, not "3".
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

        // Schema, the SSH values and ApplicationName are read straight from their fields. Their
        // getters return the same fields, so the result does not differ from a property read.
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
        
        // Proxy values come from proxyOptions through the property getters, not from fields of
        // this class.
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
          return this.applicationName;

        case Keywords.ValidateConnection:
          return this.ValidateConnection;

        // Command keywords return whatever GetInitializationCommands and GetRunOnceCommands
        // produce.
        case Keywords.InitializationCommand:
          return this.GetInitializationCommands();
        case Keywords.RunOnceCommand:
          return this.GetRunOnceCommands();

        case Keywords.TransactionErrorBehavior:
          return this.TransactionErrorBehavior;

        case Keywords.JoinStatementNotices:
          return this.JoinStatementNotices;
        
        case Keywords.ForceIPv4:
          return this.ForceIPv4;

        default:
          // Reached only for an index without a case; the message names the keyword by looking it
          // up in validKeywords.
          throw new NotSupportedException(ExceptionMessages.GetString("KeywordNotSupported", validKeywords[(int)index]));
      }
    }

    private System.Attribute[] GetAttributeArrayFromCollection(System.ComponentModel.AttributeCollection collection)
    {
      // Copies the attribute collection into a plain array, the form the
      // PropertyDescriptorOverride constructor takes.
      Attribute[] attrs = new Attribute[collection.Count];
      collection.CopyTo(attrs, 0);
      return attrs;
    }

    /// <summary>
    /// Retrieves an PgSqlConnectionStringBuilder.Keywords value from keyword
    /// </summary>
    private PgSqlConnectionStringBuilder.Keywords GetIndex(string keyword)
    {
      // Null is rejected before the lookup.
      ConnectionStringHelper.CheckArgumentNull(keyword, "keyword");
      object value;
      // Resolves any alias, ignoring case; for example, "SERVER" yields Keywords.Host. An unknown
      // keyword throws NotSupportedException rather than returning a marker value, so both the
      // indexer getter and setter throw on unknown names.
      if (ConnectionStringHelper.TryGetValue(keywords, keyword, out value))
        return (PgSqlConnectionStringBuilder.Keywords)value;
      throw new NotSupportedException(ExceptionMessages.GetString("KeywordNotSupported", keyword));
    }

    /// <summary>
    /// Adds property descriptors for the security properties to the hashtable,
    /// keyed by their display names, and then the remaining properties.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      // Passing true skips any custom type descriptor, so the loop sees the class's own reflected
      // properties.
      foreach (PropertyDescriptor propertyDescriptor in System.ComponentModel.TypeDescriptor.GetProperties(this, true))
      {
        bool isConnectionStringProperty = false;
        bool isReadOnly = false;
        string propertyDescriptorName = propertyDescriptor.DisplayName;
        // Only three properties, matched by display name, get replacement descriptors. Integrated
        // Security keeps its read-only flag and is marked as a connection-string property.
        // Password and User Id are made writable and left unmarked. Every other property is
        // skipped by the continue.
        if ("Integrated Security" == propertyDescriptorName)
        {
          isConnectionStringProperty = true;
          isReadOnly = propertyDescriptor.IsReadOnly;
        }
        else
        if ("Password" == propertyDescriptorName ||
          "User Id" == propertyDescriptorName)
        {
          isReadOnly = false;
        }
        else
          continue;

        Attribute[] attributeArray = this.GetAttributeArrayFromCollection(propertyDescriptor.Attributes);
        // The replacement keeps the original name, component type, property type and attributes;
        // only the read-only state and the connection-string flag can differ.
        PropertyDescriptorOverride connectionStringProperty = new PropertyDescriptorOverride(propertyDescriptor.Name, propertyDescriptor.ComponentType, propertyDescriptor.PropertyType, isReadOnly, attributeArray);
        connectionStringProperty.SetIsConnectionStringProperty(isConnectionStringProperty);
        // Keyed by display name, e.g. "User Id", not by the property name "UserId".
        propertyDescriptors[propertyDescriptorName] = connectionStringProperty;
      }

      // The base runs after the loop and receives the table with these three entries already in
      // it.
      base.GetProperties(propertyDescriptors);
    }

    /// <summary>
    /// Removes the entry with the specified key from the PgSqlConnectionStringBuilder instance.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the key exists in the <see cref="IDictionary"></see>; 
    /// otherwise, <b>false</b>.
    /// </returns>
    public override bool Remove(string keyword)
    {
      // Null is rejected before the lookup.
      ConnectionStringHelper.CheckArgumentNull(keyword, "keyword");

      object index;
      // Any alias removes the canonical base entry. For example, Remove("server") resolves to
      // Keywords.Host, removes "Host" from the base collection and resets host to "". The method
      // returns true for every recognized keyword whether or not a value had been set, and false
      // only for unknown names.
      if (ConnectionStringHelper.TryGetValue(keywords, keyword, out index))
      {
        base.Remove(validKeywords[(int)index]);
        // Without this reset the field would keep the removed value, and GetAt and Values would
        // still report it.
        this.Reset((PgSqlConnectionStringBuilder.Keywords)index);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Resets the value associated with the specified keyword to its default value.
    /// </summary>
    private void Reset(PgSqlConnectionStringBuilder.Keywords index)
    {
      // Fields are written directly rather than through the properties. Reset therefore never
      // calls SetValue and never puts back a base entry that Remove or Clear just took out. The
      // defaults match the constructor: pooling, enlist, DefaultFetchAll and JoinStatementNotices
      // are true; ports are 5432, 22 and 3128; timeouts are 15 and 30; max pool size is 100; SSL
      // mode is Disable; the other enums are Undefined, Password and None. Everything else is
      // empty, false or zero.
      switch (index)
      {
        case Keywords.Pooling:
          this.pooling = true;
          return;
        case Keywords.MinPoolSize:
          this.minPoolSize = 0;
          return;
        case Keywords.MaxPoolSize:
          this.maxPoolSize = 100;
          return;
        case Keywords.ConnectionLifetime:
          this.connectionLifetime = 0;
          return;
        
        case Keywords.UserId:
          this.userId = "";
          return;
        case Keywords.Password:
          this.password = "";
          return;
        case Keywords.Host:
          this.host = "";
          return;
        case Keywords.Database:
          this.database = "";
          return;
        case Keywords.Port:
          this.port = 5432;
          return;
        case Keywords.ConnectionTimeout:
          this.connectionTimeout = 15;
          return;
        case Keywords.DefaultCommandTimeout:
          this.defaultCommandTimeout = 30;
          return;
        case Keywords.Charset:
          this.charset = "";
          return;
        case Keywords.Unicode:
          this.unicode = false;
          return;
        case Keywords.Protocol:
          this.protocol = ProtocolVersion.Undefined;
          return;

        case Keywords.PersistSecurityInfo:
          this.persistSecurityInfo = false;
          return;
        case Keywords.IntegratedSecurity:
          this.integratedSecurity = false;
          return;
        
        case Keywords.SshHost:
          this.sshHost = "";
          return;
        case Keywords.SshPort:
          this.sshPort = 22;
          return;
        case Keywords.SshUser:
          this.sshUser = "";
          return;
        case Keywords.SshPassword:
          this.sshPassword = "";
          return;
        case Keywords.SshCipherList:
          this.sshCipherList = "";
          return;
        case Keywords.SshPrivateKey:
          this.sshPrivateKey = "";
          return;
        case Keywords.SshPassphrase:
          this.sshPassphrase = "";
          return;
        case Keywords.SshAuthenticationType:
          this.sshAuthenticationType = SshAuthenticationType.Password;
          return;
        case Keywords.SshHostKey:
          this.sshHostKey = "";
          return;
        case Keywords.SshStrictHostKeyChecking:
          this.sshStrictHostKeyChecking = false;
          return;
        
        case Keywords.SslMode:
          this.sslMode = SslMode.Disable;
          return;
        case Keywords.SslCipherList:
          this.sslCipherList = "";
          return;
        case Keywords.SslCACert:
          this.sslCACert = "";
          return;
        case Keywords.SslCert:
          this.sslCert = "";
          return;
        case Keywords.SslKey:
          this.sslKey = "";
          return;
        case Keywords.SslTlsProtocol:
          this.sslTlsProtocol = "";
          return;

        // Proxy defaults go through the proxyOptions setters; port 3128 matches the value
        // proxyOptions is constructed with.
        case Keywords.ProxyHost:
          this.proxyOptions.SetHost("");
          return;
        case Keywords.ProxyPort:
          this.proxyOptions.SetPort(3128);
          return;
        case Keywords.ProxyUser:
          this.proxyOptions.SetUser("");
          return;
        case Keywords.ProxyPassword:
          this.proxyOptions.SetPassword("");
          return;

        
        case Keywords.Enlist:
          this.enlist = true;
          return;
        case Keywords.TransactionScopeLocal:
          this.transactionScopeLocal = false;
          return;
        
        case Keywords.AllowDateTimeOffset:
          this.allowDateTimeOffset = false;
          return;

        case Keywords.Schema:
          this.schema = "";
          return;

        case Keywords.KeepAlive:
          this.keepAlive = 0;
          return;
        case Keywords.UnpreparedExecute:
          this.unpreparedExecute = false;
          return;
        case Keywords.IgnoreUnnamedParameters:
          this.ignoreUnnamedParameters = false;
          return;
        case Keywords.DefaultFetchAll:
          this.defaultFetchAll = true;
          return;

        case Keywords.ApplicationName:
          this.applicationName = "";
          return;

        case Keywords.ValidateConnection:
          this.validateConnection = false;
          return;

        // These cases leave with break instead of return; since nothing follows the switch, both
        // exit the method the same way.
        case Keywords.InitializationCommand:
          this.initializationCommand = "";
          break;
        case Keywords.RunOnceCommand:
          this.runOnceCommand = "";
          break;

        case Keywords.TransactionErrorBehavior:
          this.transactionErrorBehavior = TransactionErrorBehavior.None;
          break;

        case Keywords.JoinStatementNotices:
          this.joinStatementNotices = true;
          break;
        
        case Keywords.ForceIPv4:
          this.forceIPv4 = false;
          break;

        // Any index without a case throws here, and that would also abort Clear part way through
        // its loop.
        default:
          throw new NotSupportedException(ExceptionMessages.GetString("KeywordNotSupported", validKeywords[(int)index]));
      }
    }

    /// <summary>
    /// Indicates whether the specified key exists in the PgSqlConnectionStringBuilder
    /// instance.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the PgSqlConnectionStringBuilder contains an element
    /// with the specified key; otherwise, <b>false</b>.
    /// </returns>
    public override bool ShouldSerialize(string keyword)
    {
      // Null is rejected before the lookup.
      ConnectionStringHelper.CheckArgumentNull(keyword, "keyword");

      object value;
      // Maps the alias to its canonical name before asking the base, because the setters store
      // base entries under canonical names; ShouldSerialize("uid") checks "User Id". Unknown names
      // return false.
      if (ConnectionStringHelper.TryGetValue(keywords, keyword, out value))
        return base.ShouldSerialize(validKeywords[(int)value]);

      return false;
    }

    /// <summary>
    /// Retrieves the value associated with the specified keyword.
    /// </summary>
    /// <returns>
    /// <b>true</b> if value was retrieved; otherwise, <b>false</b>.
    /// </returns>
    public override bool TryGetValue(string keyword, out object value)
    {
      // A recognized keyword always yields true with its typed value from GetAt, even when that
      // value is only the default. An unrecognized name gives null and false rather than an
      // exception.
      object index;
      if (ConnectionStringHelper.TryGetValue(keywords, keyword, out index))
      {
        value = this.GetAt((Keywords)index);
        return true;
      }

      value = null;
      return false;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets an <see cref="ICollection"/> that contains the keys in the
    /// PgSqlConnectionStringBuilder.
    /// </summary>
    public override ICollection Keys
    {
      // Lists only the 51 canonical names, not the aliases that the indexer and ContainsKey also
      // accept.
      get { return validKeywords; }
    }

    /// <summary>
    /// Gets an <see cref="ICollection"/> that contains the current
    /// values in the PgSqlConnectionStringBuilder.
    /// </summary>
    public override ICollection Values
    {
      get 
      {
        // Values line up with Keys by index, each read through GetAt; values[3] is the port as an
        // int and values[27] is the SslMode enum.
        object[] values = new object[validKeywords.Length];
        for (int i = 0; i < validKeywords.Length; ++i)
          values[i] = GetAt((Keywords)i);
        return values;
      }
    }

    internal static ProtocolVersion ConvertToProtocol(object value)
    {
      // An enum value passes through unchanged; anything else is converted to a string and
      // lowercased.
      if (value is ProtocolVersion)
        return (ProtocolVersion)value;
      // Invariant lowercasing makes the match independent of case: "Ver30", "VER30" and "3" all
      // give Ver30, while an empty string gives Undefined.
      string text = ConnectionStringHelper.ToLowerInvariant(ValueConverter.ConvertToString(value));
      switch (text)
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

      // Any other text, such as "4" or "v3", throws ArgumentException, so the indexer leaves
      // Protocol unchanged.
      throw new ArgumentException(ExceptionMessages.GetString("InvalidProtocol"));
    }

    /// <summary>
    /// Inverse of ConvertToProtocol for the strings the Protocol setter stores: Undefined becomes
    /// "", Ver20 becomes "2" and Ver30 becomes "3". ConvertToProtocol maps each of these back to
    /// the same member, and any other value throws.
    /// </summary>
    internal static string ProtocolToString(ProtocolVersion value)
    {
      switch (value)
      {
        case ProtocolVersion.Undefined:
          return "";
        case ProtocolVersion.Ver20:
          return "2";
        case ProtocolVersion.Ver30:
          return "3";
      }
      throw new ArgumentException(ExceptionMessages.GetString("InvalidProtocolValue"));
    }

      internal static TransactionErrorBehavior ConvertToTransactionErrorBehavior(object value)
      {
          // Accepts the enum directly; otherwise the text is lowercased, so "", "0" and "none"
          // give None, while "1", "rollbacktransaction" and "rollback transaction" give
          // RollbackTransaction.
          if (value is TransactionErrorBehavior)
              return (TransactionErrorBehavior)value;
          var text = ConnectionStringHelper.ToLowerInvariant(ValueConverter.ConvertToString(value));
          switch (text)
          {
              case "":
              case "0":
              case "none":
                  return TransactionErrorBehavior.None;
              case "1":
              case "rollbacktransaction":
              case "rollback transaction":
                  return TransactionErrorBehavior.RollbackTransaction;
          }

          // The message quotes the text as converted, before lowercasing, so it shows what the
          // caller supplied.
          throw new ArgumentException(string.Format("Can not determine transaction error behavior: {0}.", ValueConverter.ConvertToString(value)));
      }

      internal static string TransactionErrorBehaviorToString(TransactionErrorBehavior value)
      {
          // None becomes "" and RollbackTransaction becomes "RollbackTransaction".
          // ConvertToTransactionErrorBehavior lowercases that and maps it back, so the stored
          // strings round-trip.
          switch (value)
          {
              case TransactionErrorBehavior.None:
                  return "";
              case TransactionErrorBehavior.RollbackTransaction:
                  return "RollbackTransaction";
          }
          throw new ArgumentException("Transaction error behavior is invalid.");
      }

    internal static SslMode ConvertToSslMode(object value)
    {
      // Accepts the enum directly; otherwise the text is lowercased with ToLower and matched
      // against the four mode names.
      if (value is SslMode)
        return (SslMode)value;
      string text = ValueConverter.ConvertToString(value).ToLower();
      switch (text)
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

      // Unlike ConvertToProtocol, there is no empty-string case, so "" throws ArgumentException
      // along with any unknown name.
      throw new ArgumentException(ExceptionMessages.GetString("InvalidSslMode"));
    }

    internal static string SslModeToString(SslMode value)
    {
      // Returns capitalized names, e.g. Require becomes "Require", which ConvertToSslMode
      // lowercases back to the same member.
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
      }
      throw new ArgumentException(ExceptionMessages.GetString("InvalidSslModeValue"));
    }

    internal static SshAuthenticationType ConvertToSshAuthenticationType(object value)
    {
      // Accepts the enum directly. Text matches both spaced and joined spellings, so "Public Key"
      // and "PublicKey" both give PublicKey.
      if (value is SshAuthenticationType)
        return (SshAuthenticationType)value;
      // The SshAuthenticationType setter stores value.ToString(), the member name such as
      // "KeyboardInteractive", and that lowercases to a spelling matched below.
      string text = ConnectionStringHelper.ToLowerInvariant(ValueConverter.ConvertToString(value));
      switch (text)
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

      // Empty or unrecognized text throws ArgumentException.
      throw new ArgumentException(ExceptionMessages.GetString("InvalidSshAuthenticationType"));
    }

    /// <summary>
    /// Gets or sets the <see cref="Object"/> with the specified key keyword.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        // Reading resolves the alias and returns the typed value; an unknown keyword throws
        // NotSupportedException from GetIndex.
        Keywords index = GetIndex(keyword);
        return GetAt(index);
      }      
      set
      {
        // A null value means removal: the keyword is removed and its field reset, so
        // builder["Port"] = null leaves port at 5432.
        if (value != null)
        {
          // Each case converts the raw value to the property's type and assigns it through the
          // property, so both the base collection and the field change. For example,
          // builder["server"] = "db1" resolves to Keywords.Host and sets Host to "db1".
          switch (GetIndex(keyword))
          {
            case Keywords.Pooling:
              this.Pooling = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.MinPoolSize:
              this.MinPoolSize = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.MaxPoolSize:
              this.MaxPoolSize = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.ConnectionLifetime:
              this.ConnectionLifetime = ValueConverter.ConvertToInt32(value);
              return;
            
            case Keywords.UserId:
              this.UserId = ValueConverter.ConvertToString(value);
              return;
            case Keywords.Password:
              this.Password = ValueConverter.ConvertToString(value);
              return;
            case Keywords.Host:
              this.Host = ValueConverter.ConvertToString(value);
              return;
            case Keywords.Database:
              this.Database = ValueConverter.ConvertToString(value);
              return;
            case Keywords.Port:
              this.Port = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.ConnectionTimeout:
              this.ConnectionTimeout = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.DefaultCommandTimeout:
              this.DefaultCommandTimeout = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.Charset:
              this.Charset = ValueConverter.ConvertToString(value);
              return;
            case Keywords.Unicode:
              this.Unicode = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.Protocol:
              // Enum keywords use this class's converters, so text such as "ver20" or "2" is
              // accepted. Unrecognized text throws ArgumentException before anything is stored.
              this.Protocol = PgSqlConnectionStringBuilder.ConvertToProtocol(value);
              return;

            case Keywords.Schema:
              this.Schema = ValueConverter.ConvertToString(value);
              return;

            case Keywords.PersistSecurityInfo:
              this.PersistSecurityInfo = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.IntegratedSecurity:
              this.IntegratedSecurity = ValueConverter.ConvertToBoolean(value);
              return;
            
            case Keywords.SshHost:
              this.SshHost = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshPort:
              this.SshPort = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.SshUser:
              this.SshUser = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshPassword:
              this.SshPassword = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshCipherList:
              this.SshCipherList = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshPrivateKey:
              this.SshPrivateKey = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshPassphrase:
              this.SshPassphrase = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshAuthenticationType:
              this.SshAuthenticationType = PgSqlConnectionStringBuilder.ConvertToSshAuthenticationType(value);
              return;
            case Keywords.SshHostKey:
              this.SshHostKey = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SshStrictHostKeyChecking:
              this.SshStrictHostKeyChecking = ValueConverter.ConvertToBoolean(value);
              return;
            
            case Keywords.SslMode:
              // "require" and "Require" both reach SslMode.Require; an empty string throws here
              // rather than restoring the default.
              this.SslMode = PgSqlConnectionStringBuilder.ConvertToSslMode(value);
              return;
            case Keywords.SslCipherList:
              this.SslCipherList = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SslCACert:
              this.SslCACert = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SslCert:
              this.SslCert = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SslKey:
              this.SslKey = ValueConverter.ConvertToString(value);
              return;
            case Keywords.SslTlsProtocol:
              this.SslTlsProtocol = ValueConverter.ConvertToString(value);
              return;

            // Proxy writes go through properties that forward to proxyOptions.
            case Keywords.ProxyHost:
              this.ProxyHost = ValueConverter.ConvertToString(value);
              return;
            case Keywords.ProxyPort:
              this.ProxyPort = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.ProxyUser:
              this.ProxyUser = ValueConverter.ConvertToString(value);
              return;
            case Keywords.ProxyPassword:
              this.ProxyPassword = ValueConverter.ConvertToString(value);
              return;
            

            case Keywords.Enlist:
              this.Enlist = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.TransactionScopeLocal:
              this.TransactionScopeLocal = ValueConverter.ConvertToBoolean(value);
              return;
            
            case Keywords.AllowDateTimeOffset:
              this.AllowDateTimeOffset = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.KeepAlive:
              this.KeepAlive = ValueConverter.ConvertToInt32(value);
              return;
            case Keywords.UnpreparedExecute:
              this.UnpreparedExecute = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.IgnoreUnnamedParameters:
              this.IgnoreUnnamedParameters = ValueConverter.ConvertToBoolean(value);
              return;
            case Keywords.DefaultFetchAll:
              this.DefaultFetchAll = ValueConverter.ConvertToBoolean(value);
              return;

            case Keywords.ApplicationName:
              this.ApplicationName = ValueConverter.ConvertToString(value);
              return;

            case Keywords.ValidateConnection:
              this.ValidateConnection = ValueConverter.ConvertToBoolean(value);
              return;
              
            // Command keywords use the Set...Commands methods and leave with break rather than
            // return; with nothing after the switch, the effect is the same.
            case Keywords.InitializationCommand:
              this.SetInitializationCommands(ValueConverter.ConvertToString(value));
              break;
            case Keywords.RunOnceCommand:
              this.SetRunOnceCommands(ValueConverter.ConvertToString(value));
              break;

            case Keywords.TransactionErrorBehavior:
              this.TransactionErrorBehavior = PgSqlConnectionStringBuilder.ConvertToTransactionErrorBehavior(value);
              return;

            case Keywords.JoinStatementNotices:
              this.JoinStatementNotices = ValueConverter.ConvertToBoolean(value);
              return;
            
            case Keywords.ForceIPv4:
              this.ForceIPv4 = ValueConverter.ConvertToBoolean(value);
              return;

            // Reached only by a Keywords value without a case here, since GetIndex has already
            // thrown for unknown names.
            default:
              throw new NotSupportedException(ExceptionMessages.GetString("KeywordNotSupported", keyword));
          }
        }
        else
          this.Remove(keyword);
      }     
    }

    /// <summary>
    /// Gets a value that indicates whether the PgSqlConnectionStringBuilder has a fixed size.
    /// </summary>
    [Browsable(false)]
    public override bool IsFixedSize
    {
      // Always true: the keyword set is fixed by the static tables, and entries can be set, reset
      // or removed but never added under new names.
      get { return true; }
    }

    #endregion

    #region Keywords

    /// <summary>
    /// Member order is the index into validKeywords and the loop order of Clear and Values. Members
    /// are cast to and from int, so one must not be added, moved or removed without the same change
    /// in validKeywords.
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

      ForceIPv4
    }
    #endregion

    /// <summary>
    /// Gets or sets whether connection pooling is used.
    /// </summary>
    [CategoryAttribute("Pooling")]
    [ResourceKey("DbConnectionString_Pooling")]
    [DisplayName("Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Pooling
    {
      get { return this.pooling; }
      // Like every setter below, this passes the value to the base SetValue under the canonical
      // keyword first and only then updates the field. If SetValue throws, the field keeps its old
      // value.
      set
      {
        SetValue("Pooling", value);
        pooling = value;
      }
    }

    /// <summary>
    /// Gets or sets minimum connection pool size.
    /// </summary>
    [CategoryAttribute("Pooling")]
    [DisplayName("Min Pool Size")]
    [ResourceKey("DbConnectionString_MinPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    public int MinPoolSize
    {
      get { return this.minPoolSize; }
      set
      {
        // Min and max pool sizes are stored independently; each setter touches only its own key
        // and field.
        SetValue("Min Pool Size", value);
        minPoolSize = value;
      }
    }

    /// <summary>
    /// Gets or sets maximum connection pool size.
    /// </summary>
    [CategoryAttribute("Pooling")]
    [DisplayName("Max Pool Size")]
    [ResourceKey("DbConnectionString_MaxPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxPoolSize
    {
      get { return this.maxPoolSize; }
      set
      {
        SetValue("Max Pool Size", value);
        maxPoolSize = value;
      }
    }


    /// <summary>
    /// Gets or sets the connection lifetime.
    /// </summary>
    [CategoryAttribute("Pooling")]
    [DisplayName("Connection Lifetime")]
    [ResourceKey("DbConnectionString_ConnectionLifetime")]
    [RefreshProperties(RefreshProperties.All)]
    public int ConnectionLifetime
    {
        get { return this.connectionLifetime; }
        set
        {
            // Connection lifetime follows the same order: base value first, then the field that
            // GetAt reports.
            SetValue("Connection Lifetime", value);
            connectionLifetime = value;
        }
    }

    /// <summary>
    /// Gets or sets the name of your user or role.
    /// </summary>
    [CategoryAttribute("Security")]
    [DisplayName("User Id")]
    [ResourceKey("DbConnectionString_UserId")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserId
    {
      get { return userId; }
      set
      {
        // The key "User Id" matches validKeywords[0] and the display name that GetProperties looks
        // for when forcing the descriptor writable.
        SetValue("User Id", value);
        userId = value;
      }
    }

    /// <summary>
    /// Gets or sets the password of your user or role.
    /// </summary>
    [PasswordPropertyText(true)]
    [CategoryAttribute("Security")]
    [DisplayName("Password")]
    [ResourceKey("DbConnectionString_Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      get { return password; }
      set
      {
        // Password is one of the five values compared when EquivalentTo runs with loginOnly, and
        // the only one compared with plain ==.
        SetValue("Password", value);
        password = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of your host.
    /// </summary>
    [CategoryAttribute("Source")]
    [ResourceKey("DbConnectionString_Host")]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionHostEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DisplayName("Host")]
    [RefreshProperties(RefreshProperties.All)]
    public string Host
    {
      get { return host; }
      set
      {
        // Host is reached from several aliases, including "server" and "data source", and every
        // one of them is stored under "Host".
        SetValue("Host", value);
        host = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the database.
    /// </summary>
    [CategoryAttribute("Source")]
    [ResourceKey("DbConnectionString_Database")]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderDatabaseEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DisplayName("Database")]
    [RefreshProperties(RefreshProperties.All)]
    public string Database
    {
      get { return database; }
      set
      {
        // Database takes part in the loginOnly comparison through CompareStrings.
        SetValue("Database", value);
        database = value;
      }
    }

    /// <summary>
    /// Gets or sets server port.
    /// </summary>
    [CategoryAttribute("Source")]
    [ResourceKey("DbConnectionString_Port")]
    [DisplayName("Port")]
    [DefaultValue(5432)]
    [RefreshProperties(RefreshProperties.All)]
    public int Port
    {
      get { return port; }
      set
      {
        // Port takes part in the loginOnly comparison as a plain integer equality.
        SetValue("Port", value);
        port = value;
      }
    }

    /// <summary>
    /// Gets or sets the timeout in seconds to wait for a connection. The default value is 15 seconds.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Connection Timeout")]
    [ResourceKey("DbConnectionString_ConnectionTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    public int ConnectionTimeout
    {
      get { return connectionTimeout; }
      set
      {
        // Stored under "Connection Timeout"; the alias "connect timeout" reaches this setter
        // through the indexer.
        SetValue("Connection Timeout", value);
        connectionTimeout = value;
      }
    }

    /// <summary>
    /// Gets or sets the timeout in seconds to wait for command. The default value is 30 seconds.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Default Command Timeout")]
    [ResourceKey("DbConnectionString_DefaultCommandTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    public int DefaultCommandTimeout
    {
      get { return defaultCommandTimeout; }
      set
      {
        // Stored under "Default Command Timeout"; Reset restores 30.
        SetValue("Default Command Timeout", value);
        defaultCommandTimeout = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of database character set.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Character Set")]
    [ResourceKey("DbConnectionString_CharSet")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderCharSetEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string Charset
    {
      get { return charset; }
      set
      {
        // Stored under "Character Set"; the alias "charset" reaches this setter through the
        // indexer.
        SetValue("Character Set", value);
        charset = value;
      }
    }
    
    /// <summary>
    /// Gets or sets the protocol version.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Protocol")]
    [ResourceKey("DbConnectionString_Protocol")]
    [RefreshProperties(RefreshProperties.All)]
    public ProtocolVersion Protocol
    {
      get { return protocol; }
      set
      {
        // The base receives the string form from ProtocolToString ("", "2" or "3") while the field
        // keeps the enum. An undefined enum value throws before either one changes.
        SetValue("Protocol", PgSqlConnectionStringBuilder.ProtocolToString(value));
        this.protocol = value;
      }
    }
    
    /// <summary>
    /// Gets or sets whether to use unicode or not.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Unicode")]
    [ResourceKey("DbConnectionString_Unicode")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Unicode
    {
      get { return unicode; }
      set
      {
        // Stored under "Unicode"; Reset restores false.
        SetValue("Unicode", value);
        unicode = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the initial database schema.
    /// </summary>
    [CategoryAttribute("Source")]
    [DisplayName("Initial Schema")]
    [ResourceKey("DbConnectionString_InitialSchema")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderInitialSchemaEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string Schema
    {
      get { return schema; }
      set
      {
        // Stored under "Initial Schema" even when the value arrived through the "schema" alias.
        SetValue("Initial Schema", value);
        schema = value;
      }
    }

    /// <summary>
    /// Gets or sets whether security information is persisted.
    /// </summary>
    [CategoryAttribute("Security")]
    [DisplayName("Persist Security Info")]
    [ResourceKey("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    public bool PersistSecurityInfo
    {
      get { return persistSecurityInfo; }
      set
      {
        // Stored under "Persist Security Info"; Reset restores false.
        SetValue("Persist Security Info", value);
        persistSecurityInfo = value;
      }
    }

    /// <summary>
    /// Gets or sets whether to use integrated security or not.
    /// </summary>
    [CategoryAttribute("Security")]
    [DisplayName("Integrated Security")]
    [ResourceKey("PgSqlConnectionString_IntegratedSecurity")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IntegratedSecurity
    {
      get { return integratedSecurity; }
      set
      {
        // This is the only property that GetProperties marks as a connection-string property.
        SetValue("Integrated Security", value);
        integratedSecurity = value;
      }
    }

    /// <summary> 
    /// SSH Tunnel host name to connect to.
    /// </summary> 
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Host")]
    [ResourceKey("SshOptions_Host")]
    [RefreshProperties(RefreshProperties.All)]
    public string SshHost
    {
      get { return this.sshHost; }
      set
      {
        // SSH values are stored exactly as given; GetAt reads them straight from the fields.
        SetValue("SSH Host", value);
        this.sshHost = value;
      }
    }

    /// <summary> 
    /// SSH Authentication port on Tunnel host (the default is 22).
    /// </summary> 
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Port")]
    [ResourceKey("SshOptions_Port")]
    [RefreshProperties(RefreshProperties.All)]
    public int SshPort
    {
      get { return this.sshPort; }
      set
      {
        // Stored under "SSH Port"; Reset restores 22.
        SetValue("SSH Port", value);
        this.sshPort = value;
      }
    }

    /// <summary> 
    /// Authentication User name on Tunnel host.
    /// </summary> 
    [CategoryAttribute("SSH")]
    [DisplayName("SSH User")]
    [ResourceKey("SshOptions_User")]
    [RefreshProperties(RefreshProperties.All)]
    public string SshUser
    {
      get { return this.sshUser; }
      set
      {
        SetValue("SSH User", value);
        this.sshUser = value;
      }
    }

    /// <summary> 
    /// Specifies password for authentication on Tunnel host for ssh channel. 
    /// </summary>
    [PasswordPropertyText(true)]
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Password")]
    [ResourceKey("SshOptions_Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string SshPassword
    {
      get { return this.sshPassword; }
      set
      {
        // SSH password is stored under "SSH Password"; Reset restores an empty string.
        SetValue("SSH Password", value);
        this.sshPassword = value;
      }
    }

    /// <summary>
    /// Sets the preferred cipher list that the SSH should use for the encryption.
    /// </summary>
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Cipher List")]
    [ResourceKey("SshOptions_CipherList")]
    [RefreshProperties(RefreshProperties.All)]
    public string SshCipherList
    {
      get { return this.sshCipherList; }
      set
      {
        SetValue("SSH Cipher List", value);
        this.sshCipherList = value;
      }
    }

    /// <summary>
    /// Specifies path to private key file for authentication on Tunnel host for ssh channel. 
    /// </summary>
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Private Key")]
    [ResourceKey("SshOptions_PrivateKey")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSshPrivateKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string SshPrivateKey
    {
      get { return this.sshPrivateKey; }
      set
      {
        // Holds the text given for the private key setting; Reset restores an empty string.
        SetValue("SSH Private Key", value);
        this.sshPrivateKey = value;
      }
    }

    /// <summary>
    /// This string is used to protect the secret keys from being used if they are lost or stolen.
    /// </summary>
    [PasswordPropertyText(true)]
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Passphrase")]
    [ResourceKey("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SshPassphrase
    {
      get { return this.sshPassphrase; }
      set
      {
        SetValue("SSH Passphrase", value);
        this.sshPassphrase = value;
      }
    }

    /// <summary>
    /// Specifies supported authentication type on Tunnel host for ssh channel. 
    /// </summary>
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Authentication Type")]
    [ResourceKey("SshOptions_AuthenticationType")]
    [RefreshProperties(RefreshProperties.All)]
    public SshAuthenticationType SshAuthenticationType
    {
      get { return this.sshAuthenticationType; }
      set
      {
        // The base gets the member name via ToString(), e.g. "PublicKey", which
        // ConvertToSshAuthenticationType accepts when the text is read back.
        SetValue("SSH Authentication Type", value.ToString());
        this.sshAuthenticationType = value;
      }
    }

    /// <summary>
    /// This host key identifies the SSH server. 
    /// </summary>
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Host Key")]
    [ResourceKey("SshOptions_HostKey")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSshHostKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string SshHostKey
    {
        get { return this.sshHostKey; }
        set
        {
            SetValue("SSH Host Key", value.ToString());
            this.sshHostKey = value;
        }
    }

    /// <summary>
    /// Specifies whether Host Key check is enabled or not.
    /// </summary>
    [CategoryAttribute("SSH")]
    [DisplayName("SSH Strict Host Key Checking")]
    [ResourceKey("SshOptions_Strict_Host_Key_Checking")]
    [RefreshProperties(RefreshProperties.All)]
    public bool SshStrictHostKeyChecking
    {
        get { return this.sshStrictHostKeyChecking; }
        set
        {
            // The flag is passed as bool.ToString(), i.e. "True" or "False", rather than as a bool
            // as the other boolean setters do.
            SetValue("SSH Strict Host Key Checking", value.ToString());
            this.sshStrictHostKeyChecking = value;
        }
    }

    /// <summary>
    /// Specifies whether SSL connections are allowed.
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSLMode")]
    [ResourceKey("SslOptions_SSLMode")]
    [RefreshProperties(RefreshProperties.All)]
    public SslMode SslMode
    {
      get { return this.sslMode; }
      set
      {
        // The base receives "Allow", "Disable", "Prefer" or "Require" from SslModeToString while
        // the field keeps the enum; an undefined value throws first.
        SetValue("SSLMode", PgSqlConnectionStringBuilder.SslModeToString(value));
        this.sslMode = value;
      }
    }
    
    /// <summary>
    /// List of acceptable ciphers for SSL encryption.
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL Cipher List")]
    [ResourceKey("SslOptions_CipherList")]
    [RefreshProperties(RefreshProperties.All)]
    public string SslCipherList
    {
      get { return this.sslCipherList; }
      set
      {
        // SSL strings are stored as given; Reset restores an empty string for each.
        SetValue("SSL Cipher List", value);
        this.sslCipherList = value;
      }
    }

    /// <summary>
    /// Full path to the file that contains SSL certificates of trusted certification authorities (CA).
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL CA Cert")]
    [ResourceKey("SslOptions_CACert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslCACertEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string SslCACert
    {
      get { return this.sslCACert; }
      set
      {
        SetValue("SSL CA Cert", value);
        this.sslCACert = value;
      }
    }

    /// <summary>
    /// Full path to the certificate file stored on client.
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL Cert")]
    [ResourceKey("SslOptions_Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslCertEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string SslCert
    {
      get { return this.sslCert; }
      set
      {
        SetValue("SSL Cert", value);
        this.sslCert = value;
      }
    }

    /// <summary>
    /// Full path to the a secret key used for the certificate provided by the client.
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL Key")]
    [ResourceKey("SslOptions_Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.PostgreSql.Design.PgSqlConnectionStringBuilderSslKeyEditor, Devart.Data.PostgreSql.Design, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string SslKey
    {
      get { return this.sslKey; }
      set
      {
        SetValue("SSL Key", value);
        this.sslKey = value;
      }
    }

    /// <summary>
    /// Specifies TLS protocol to use for SSL connection to Server.
    /// </summary>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL TLS Protocol")]
    [ResourceKey("SslOptions_TlsProtocol")]
    [RefreshProperties(RefreshProperties.All)]
    public string SslTlsProtocol
    {
      get { return this.sslTlsProtocol; }
      set
      {
        // Stored under "SSL TLS Protocol"; the alias "SSL TLSProtocol" reaches the same setter.
        SetValue("SSL TLS Protocol", value);
        this.sslTlsProtocol = value;
      }
    }

    /// <summary> 
    /// Proxy host to use for connection to database server.
    /// </summary> 
    [CategoryAttribute("Proxy Options")]
    [DisplayName("Proxy Host")]
    [ResourceKey("ProxyOptions_Host")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyHost
    {
      // Reads come from proxyOptions, so GetAt and Values report whatever that object holds.
      get { return this.proxyOptions.GetHost(); }
      set
      {
        // The value goes to proxyOptions instead of a field here; Reset updates the same object.
        SetValue("Proxy Host", value);
        this.proxyOptions.SetHost(value);
      }
    }

    /// <summary> 
    /// Proxy host port to use for connection to database server (the default is 3128).
    /// </summary> 
    [CategoryAttribute("Proxy Options")]
    [DisplayName("Proxy Port")]
    [ResourceKey("ProxyOptions_Port")]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort
    {
      get { return this.proxyOptions.GetPort(); }
      set
      {
        // The proxy port has no bounds check in this setter; Reset returns it to 3128.
        SetValue("Proxy Port", value);
        this.proxyOptions.SetPort(value);
      }
    }

    /// <summary> 
    /// User name for proxy authentication.
    /// </summary> 
    [CategoryAttribute("Proxy Options")]
    [DisplayName("Proxy User")]
    [ResourceKey("ProxyOptions_User")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser
    {
      get { return this.proxyOptions.GetUser(); }
      set
      {
        SetValue("Proxy User", value);
        this.proxyOptions.SetUser(value);
      }
    }

    /// <summary> 
    /// Specifies password for proxy authentication. 
    /// </summary>
    [PasswordPropertyText(true)]
    [CategoryAttribute("Proxy Options")]
    [DisplayName("Proxy Password")]
    [ResourceKey("ProxyOptions_Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword
    {
      get { return this.proxyOptions.GetPassword(); }
      set
      {
        // Proxy password is written under "Proxy Password" and then into proxyOptions.
        SetValue("Proxy Password", value);
        this.proxyOptions.SetPassword(value);
      }
    }


    /// <summary>
    /// Determines whether the connection is to be enlisted in the current thread or not.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Enlist")]
    [ResourceKey("DbConnectionString_Enlist")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Enlist
    {
      get { return this.enlist; }
      set
      {
        // Enlist defaults to true; Reset restores true.
        SetValue("Enlist", value);
        this.enlist = value;
      }
    }

    /// <summary>
    /// Gets or sets a boolean value that indicates whether the connection was enlisted in a new transaction scope or a global one.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Transaction Scope Local")]
    [ResourceKey("DbConnectionString_TransactionScopeLocal")]
    [RefreshProperties(RefreshProperties.All)]
    public bool TransactionScopeLocal
    {
      get { return this.transactionScopeLocal; }
      set
      {
        // Stored under "Transaction Scope Local"; Reset restores false.
        SetValue("Transaction Scope Local", value);
        this.transactionScopeLocal = value;
      }
    }

    /// <summary>
    /// Determines whether timestamp with time zone values are returned as date-time offsets.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("AllowDateTimeOffset")]
    [ResourceKey("PgSqlConnectionString_AllowDateTimeOffset")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AllowDateTimeOffset
    {
      get { return this.allowDateTimeOffset; }
      set
      {
        // Stored under "AllowDateTimeOffset"; the spaced alias "Allow DateTimeOffset" resolves to
        // the same keyword.
        SetValue("AllowDateTimeOffset", value);
        this.allowDateTimeOffset = value;
      }
    }

    /// <summary>
    /// Gets or sets the keep alive interval in seconds.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DefaultValue(0)]
    [DisplayName("Keep Alive")]
    [ResourceKey("PgSqlConnectionString_KeepAlive")]
    [RefreshProperties(RefreshProperties.All)]
    public int KeepAlive
    {
      get { return this.keepAlive; }
      set
      {
        // DefaultValue(0) on this property matches the constructor and Reset default.
        SetValue("Keep Alive", value);
        this.keepAlive = value;
      }
    }

    /// <summary>
    /// Determines whether the commands should be executed unprepared or not.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Unprepared Execute")]
    [ResourceKey("PgSqlConnectionString_UnpreparedExecute")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UnpreparedExecute
    {
      get { return this.unpreparedExecute; }
      set
      {
        // Stored under "Unprepared Execute"; the joined spelling "UnpreparedExecute" is also
        // accepted.
        SetValue("Unprepared Execute", value);
        this.unpreparedExecute = value;
      }
    }

    /// <summary>
    /// Gets or sets whether to ignore unnamed parameters and do not include them in prepare command.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Ignore Unnamed Parameters")]
    [ResourceKey("PgSqlConnectionString_IgnoreUnnamedParameters")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IgnoreUnnamedParameters
    {
      get { return this.ignoreUnnamedParameters; }
      set
      {
        // Stored under "Ignore Unnamed Parameters"; Reset restores false.
        SetValue("Ignore Unnamed Parameters", value);
        this.ignoreUnnamedParameters = value;
      }
    }

    /// <summary>
    /// Gets or sets whether all rows are fetched by default.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("Default FetchAll")]
    [ResourceKey("PgSqlConnectionString_DefaultFetchAll")]
    [RefreshProperties(RefreshProperties.All)]
    public bool DefaultFetchAll
    {
      get { return this.defaultFetchAll; }
      set
      {
        // Stored under "Default FetchAll", though "DefaultFetchAll" and "Default Fetch All"
        // resolve to the same keyword.
        SetValue("Default FetchAll", value);
        this.defaultFetchAll = value;
      }
    }

    /// <summary>
    /// Gets or sets the application name.
    /// </summary>
    [CategoryAttribute("Initialization")]
    [DisplayName("ApplicationName")]
    [ResourceKey("PgSqlConnectionString_ApplicationName")]
    [RefreshProperties(RefreshProperties.All)]
    public string ApplicationName
    {
      get { return this.applicationName; }
      set
      {
        // Stored under "ApplicationName"; "Application Name" is accepted as an alias.
        SetValue("ApplicationName", value);
        this.applicationName = value;
      }
    }

    /// <summary>
    /// Gets or sets a boolean value that indicates whether the connection validates when returned from pool.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Validate Connection")]
    [ResourceKey("DbConnectionString_ValidateConnection")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ValidateConnection
    {
      get { return this.validateConnection; }
      set
      {
        // Stored under "Validate Connection"; Reset restores false.
        SetValue("Validate Connection", value);
        this.validateConnection = value;
      }
    }

    /// <summary>
    /// Gets or sets the behavior of a transaction after an error in one of its statements.
    /// </summary>
    [CategoryAttribute("Behaviour")]
    [DisplayName("Transaction Error Behavior")]
    [ResourceKey("PgSqlConnectionString_TransactionErrorBehavior")]
    [RefreshProperties(RefreshProperties.All)]
    public TransactionErrorBehavior TransactionErrorBehavior
    {
      get { return this.transactionErrorBehavior; }
      set
      {
        // TransactionErrorBehaviorToString maps None to "" and RollbackTransaction to
        // "RollbackTransaction"; an undefined value throws before the field changes.
        SetValue("Transaction Error Behavior", PgSqlConnectionStringBuilder.TransactionErrorBehaviorToString(value));
        this.transactionErrorBehavior = value;
      }
    }

    /// <summary>
    /// Gets or sets whether server notices of a statement are joined.
    /// </summary>
    [DefaultValue(true)]
    [CategoryAttribute("Behaviour")]
    [DisplayName("Join Statement Notices")]
    [ResourceKey("PgSqlConnectionString_JoinStatementNotices")]
    [RefreshProperties(RefreshProperties.All)]
    public bool JoinStatementNotices
    {
      get { return this.joinStatementNotices; }
      set
      {
        // DefaultValue(true) on this property matches the default set by the constructor and
        // Reset.
        SetValue("Join Statement Notices", value);
        this.joinStatementNotices = value;
      }
    }

    /// <summary>
    /// Gets or sets whether IPv4 is forced for the connection.
    /// </summary>
    [DefaultValue(false)]
    [CategoryAttribute("Behaviour")]
    [DisplayName("Force IPv4")]
    [ResourceKey("PgSqlConnectionString_ForceIPv4")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ForceIPv4
    {
      get { return this.forceIPv4; }
      set
      {
        // DefaultValue(false) on this property matches the default set by the constructor and
        // Reset.
        SetValue("force IPv4", value);
        this.forceIPv4 = value;
      }
    }

  }

}

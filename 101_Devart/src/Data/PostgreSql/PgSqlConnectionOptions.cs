/*
 * Turns a connection string into a typed set of PostgreSQL connection settings, covering pooling,
 * timeouts, credentials, SSH tunnelling, SSL, proxy and behaviour flags. A static keyword table
 * maps each accepted alias to one canonical option name and is passed to the base class with the
 * string. The parsing constructor then fetches every setting under its canonical name and rejects
 * invalid pool, timeout and port values. A copy constructor duplicates another instance field by
 * field. Equals compares the base state plus every field, GetHashCode relies on the base alone,
 * and the accessors return the stored values, except UserId, which may fill in the user name on
 * first call.
 */
using Devart.Common;
using System;
using System.Collections;
using System.Security;
using System.Security.Principal;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Instances come either from a connection string or from an existing instance, so a new setting
  /// needs a field, a read in the string constructor, a copy in the copy constructor and a term in
  /// Equals, or copies and comparisons will silently ignore it.
  /// </summary>
  internal sealed class PgSqlConnectionOptions : PgSqlConnectionStringBase
  {
    /// <summary>
    /// Pool settings. After the string constructor returns, minPoolSize is at least 0, maxPoolSize
    /// is at least 1 and maxPoolSize is never below minPoolSize.
    /// </summary>
    private bool pooling;
    private int minPoolSize;
    private int maxPoolSize;
    /// <summary>
    /// Never negative once the string constructor succeeds; 0 passes the check.
    /// </summary>
    private int connectionLifetime;
    /// <summary>
    /// Can change after construction: UserId() writes the current Windows account name here when
    /// integrated security is on and the value is null or empty.
    /// </summary>
    private string userId;
    private string password;
    private string host;
    private string database;
    private string characterSet;
    /// <summary>
    /// Only negative values are rejected, so 0 and values above 65535 pass construction unchanged.
    /// </summary>
    private int port;
    /// <summary>
    /// Both timeouts are rejected when negative; 0 passes the check.
    /// </summary>
    private int connectionTimeout;
    private int commandTimeout;
    private bool unicode;
    private TransactionErrorBehavior transactionErrorBehavior;
    private string schema;
    private bool persistSecurityInfo;
    private bool integratedSecurity;
    private int keepAlive;
    private bool enlist;
    private bool transactionScopeLocal;
    private bool allowDateTimeOffset;
    private bool unpreparedExecute;
    private bool ignoreUnnamedParameters;
    private bool defaultFetchAll;
    private string applicationName;
    private bool validateConnection;
    private bool joinStatementNotices;
    private bool forceIPv4;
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
    private SslMode sslMode;
    private string sslCipherList;
    private string sslCaCert;
    private string sslCert;
    private string sslKey;
    private string sslTlsProtocol;
    private string sslPassword;
    private int spareCount;
    private int spareLimit;
    private bool spareFlag;
    private string proxyHost;
    private int proxyPort;
    private string proxyUser;
    private string proxyPassword;
    /// <summary>
    /// Shared by every instance and filled once by the static constructor; each key is an accepted
    /// spelling and each value is the canonical name the constructor reads with.
    /// </summary>
    private static Hashtable keywords;

    static PgSqlConnectionOptions()
    {
      // All Add calls below go into the table this call returns, alongside any entries it already
      // holds.
      PgSqlConnectionOptions.keywords = ConnectionStringHelper.a(true);
      PgSqlConnectionOptions.keywords.Add((object) "pooling", (object) "pooling");
      PgSqlConnectionOptions.keywords.Add((object) "min pool size", (object) "min pool size");
      PgSqlConnectionOptions.keywords.Add((object) "max pool size", (object) "max pool size");
      PgSqlConnectionOptions.keywords.Add((object) "connection lifetime", (object) "connection lifetime");
      // Several spellings share one canonical value: "user id", "userid", "user", "uid" and
      // "extuid" all lead to "user id". Hashtable.Add throws when a key is already present, so
      // adding a spelling twice makes this static constructor fail and leaves the whole type
      // unusable.
      PgSqlConnectionOptions.keywords.Add((object) "user id", (object) "user id");
      PgSqlConnectionOptions.keywords.Add((object) "userid", (object) "user id");
      PgSqlConnectionOptions.keywords.Add((object) "user", (object) "user id");
      PgSqlConnectionOptions.keywords.Add((object) "uid", (object) "user id");
      PgSqlConnectionOptions.keywords.Add((object) "password", (object) "password");
      PgSqlConnectionOptions.keywords.Add((object) "pwd", (object) "password");
      PgSqlConnectionOptions.keywords.Add((object) "extuid", (object) "user id");
      PgSqlConnectionOptions.keywords.Add((object) "extpwd", (object) "password");
      PgSqlConnectionOptions.keywords.Add((object) "host", (object) "host");
      // "data source" and "server" are accepted as synonyms of "host".
      PgSqlConnectionOptions.keywords.Add((object) "data source", (object) "host");
      PgSqlConnectionOptions.keywords.Add((object) "server", (object) "host");
      PgSqlConnectionOptions.keywords.Add((object) "database", (object) "database");
      PgSqlConnectionOptions.keywords.Add((object) "port", (object) "port");
      PgSqlConnectionOptions.keywords.Add((object) "connection timeout", (object) "connection timeout");
      PgSqlConnectionOptions.keywords.Add((object) "connect timeout", (object) "connection timeout");
      PgSqlConnectionOptions.keywords.Add((object) "default command timeout", (object) "default command timeout");
      PgSqlConnectionOptions.keywords.Add((object) "unicode", (object) "unicode");
      PgSqlConnectionOptions.keywords.Add((object) "protocol", (object) "protocol");
      // Here the key and the canonical value differ: "charset" is stored under "character set",
      // which is the name the constructor reads.
      PgSqlConnectionOptions.keywords.Add((object) "charset", (object) "character set");
      PgSqlConnectionOptions.keywords.Add((object) "character set", (object) "character set");
      PgSqlConnectionOptions.keywords.Add((object) "schema", (object) "schema");
      PgSqlConnectionOptions.keywords.Add((object) "initial schema", (object) "schema");
      PgSqlConnectionOptions.keywords.Add((object) "persist security info", (object) "persist security info");
      PgSqlConnectionOptions.keywords.Add((object) "integrated security", (object) "integrated security");
      PgSqlConnectionOptions.keywords.Add((object) "integratedsecurity", (object) "integrated security");
      // Both the spaced and the joined spelling lead to the capitalised "Keep Alive", the exact
      // name used when the value is read.
      PgSqlConnectionOptions.keywords.Add((object) "Keep Alive", (object) "Keep Alive");
      PgSqlConnectionOptions.keywords.Add((object) "KeepAlive", (object) "Keep Alive");
      PgSqlConnectionOptions.keywords.Add((object) "transaction error behavior", (object) "transaction error behavior");
      PgSqlConnectionOptions.keywords.Add((object) "transactionerrorbehavior", (object) "transaction error behavior");
      PgSqlConnectionOptions.keywords.Add((object) "ssh host", (object) "ssh host");
      PgSqlConnectionOptions.keywords.Add((object) "ssh port", (object) "ssh port");
      PgSqlConnectionOptions.keywords.Add((object) "ssh user", (object) "ssh user");
      PgSqlConnectionOptions.keywords.Add((object) "ssh password", (object) "ssh password");
      PgSqlConnectionOptions.keywords.Add((object) "ssh cipher list", (object) "ssh cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssh ciphers", (object) "ssh cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssh cipher", (object) "ssh cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssh private key", (object) "ssh private key");
      PgSqlConnectionOptions.keywords.Add((object) "ssh passphrase", (object) "ssh passphrase");
      PgSqlConnectionOptions.keywords.Add((object) "ssh authentication type", (object) "ssh authentication type");
      PgSqlConnectionOptions.keywords.Add((object) "ssh host key", (object) "ssh host key");
      PgSqlConnectionOptions.keywords.Add((object) "ssh strict host key checking", (object) "ssh strict host key checking");
      PgSqlConnectionOptions.keywords.Add((object) "ssh stricthostkeychecking", (object) "ssh strict host key checking");
      // Both spellings lead to "sslmode", which ReadSslMode is given in the constructor.
      PgSqlConnectionOptions.keywords.Add((object) "sslmode", (object) "sslmode");
      PgSqlConnectionOptions.keywords.Add((object) "ssl mode", (object) "sslmode");
      PgSqlConnectionOptions.keywords.Add((object) "ssl cipher list", (object) "ssl cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssl ciphers", (object) "ssl cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssl cipher", (object) "ssl cipher list");
      PgSqlConnectionOptions.keywords.Add((object) "ssl ca cert", (object) "ssl ca cert");
      PgSqlConnectionOptions.keywords.Add((object) "ssl cert", (object) "ssl cert");
      PgSqlConnectionOptions.keywords.Add((object) "ssl key", (object) "ssl key");
      PgSqlConnectionOptions.keywords.Add((object) "ssl tls protocol", (object) "ssl tls protocol");
      PgSqlConnectionOptions.keywords.Add((object) "ssl tlsprotocol", (object) "ssl tls protocol");
      // These four keys are taken from ProtocolLog fields and stored as their own canonical names;
      // the constructor reads the proxy host, port, user and password through the same four
      // fields, so the table and the reads stay in step.
      PgSqlConnectionOptions.keywords.Add((object) ProtocolLog.g, (object) ProtocolLog.g);
      PgSqlConnectionOptions.keywords.Add((object) ProtocolLog.h, (object) ProtocolLog.h);
      PgSqlConnectionOptions.keywords.Add((object) ProtocolLog.i, (object) ProtocolLog.i);
      PgSqlConnectionOptions.keywords.Add((object) ProtocolLog.j, (object) ProtocolLog.j);
      PgSqlConnectionOptions.keywords.Add((object) "enlist", (object) "enlist");
      PgSqlConnectionOptions.keywords.Add((object) "Transaction Scope Local", (object) "Transaction Scope Local");
      PgSqlConnectionOptions.keywords.Add((object) "TransactionScopeLocal", (object) "Transaction Scope Local");
      PgSqlConnectionOptions.keywords.Add((object) "AllowDateTimeOffset", (object) "AllowDateTimeOffset");
      PgSqlConnectionOptions.keywords.Add((object) "Allow DateTimeOffset", (object) "AllowDateTimeOffset");
      PgSqlConnectionOptions.keywords.Add((object) "unpreparedexecute", (object) "unprepared execute");
      PgSqlConnectionOptions.keywords.Add((object) "unprepared execute", (object) "unprepared execute");
      PgSqlConnectionOptions.keywords.Add((object) "ignore unnamed parameters", (object) "ignore unnamed parameters");
      PgSqlConnectionOptions.keywords.Add((object) "ignoreUnnamedParameters", (object) "ignore unnamed parameters");
      // Three spellings, with and without spaces, all lead to "Default FetchAll".
      PgSqlConnectionOptions.keywords.Add((object) "DefaultFetchAll", (object) "Default FetchAll");
      PgSqlConnectionOptions.keywords.Add((object) "Default FetchAll", (object) "Default FetchAll");
      PgSqlConnectionOptions.keywords.Add((object) "Default Fetch All", (object) "Default FetchAll");
      PgSqlConnectionOptions.keywords.Add((object) "Join Statement Notices", (object) "Join Statement Notices");
      PgSqlConnectionOptions.keywords.Add((object) "JoinStatementNotices", (object) "Join Statement Notices");
      PgSqlConnectionOptions.keywords.Add((object) "Force IPv4", (object) "Force IPv4");
      PgSqlConnectionOptions.keywords.Add((object) "ForceIPv4", (object) "Force IPv4");
      PgSqlConnectionOptions.keywords.Add((object) "ApplicationName", (object) "ApplicationName");
      PgSqlConnectionOptions.keywords.Add((object) "Application Name", (object) "ApplicationName");
      PgSqlConnectionOptions.keywords.Add((object) "validateconnection", (object) "validate connection");
      PgSqlConnectionOptions.keywords.Add((object) "validate connection", (object) "validate connection");
      PgSqlConnectionOptions.keywords.Add((object) "initialization command", (object) "initialization command");
      PgSqlConnectionOptions.keywords.Add((object) "initializationcommand", (object) "initializationcommand");
      PgSqlConnectionOptions.keywords.Add((object) "runoncecommand", (object) "run once command");
      PgSqlConnectionOptions.keywords.Add((object) "run once command", (object) "run once command");
    }

    /// <summary>
    /// This initializer runs before any constructor body, and both constructors assign the field
    /// again, so the value here is always replaced.
    /// </summary>
    private ProtocolVersion protocol = ProtocolVersion.Undefined;

    /// <summary>
    /// All settings are fetched first and checked afterwards, so an invalid value is reported only
    /// after every option has been fetched. The first failing check decides which ArgumentException
    /// is thrown.
    /// </summary>
    public PgSqlConnectionOptions(string A_0)
      : base(A_0, PgSqlConnectionOptions.keywords, false)
    {
      // Each call pairs a canonical key with a literal of the field's type, for example true for
      // pooling, 100 for max pool size, 5432 for port, 15 for connection timeout and 30 for
      // default command timeout.
      this.pooling = this.a("pooling", true);
      this.minPoolSize = this.a("min pool size", 0);
      this.maxPoolSize = this.a("max pool size", 100);
      this.connectionLifetime = this.a("connection lifetime", 0);
      this.userId = this.b("user id", "");
      this.password = this.b("password", "");
      this.host = this.b("host", "");
      this.database = this.b("database", "");
      this.port = this.a("port", 5432);
      this.connectionTimeout = this.a("connection timeout", 15);
      this.commandTimeout = this.a("default command timeout", 30);
      this.characterSet = this.b("character set", "");
      this.unicode = this.a("unicode", false);
      // Enum-typed settings go through the Read helpers further down, which pass the default as
      // text and convert the text that comes back.
      this.protocol = this.ReadProtocol("protocol", ProtocolVersion.Undefined);
      this.schema = this.c("schema", "");
      this.persistSecurityInfo = this.a("persist security info", false);
      this.integratedSecurity = this.a("integrated security", false);
      this.keepAlive = this.a("Keep Alive", 0);
      this.unpreparedExecute = this.a("unprepared execute", false);
      this.ignoreUnnamedParameters = this.a("ignore unnamed parameters", false);
      this.defaultFetchAll = this.a("Default FetchAll", true);
      this.applicationName = this.b("ApplicationName", "");
      this.validateConnection = this.a("validate connection", false);
      // The key is passed as "Transaction Error Behavior", differently capitalised from the
      // lowercase entries in the keyword table.
      this.transactionErrorBehavior = this.ReadTransactionErrorBehavior("Transaction Error Behavior", Devart.Data.PostgreSql.TransactionErrorBehavior.None);
      this.joinStatementNotices = this.a("Join Statement Notices", true);
      this.forceIPv4 = this.a("Force IPv4", false);
      this.enlist = this.a("enlist", true);
      this.transactionScopeLocal = this.a("Transaction Scope Local", false);
      this.allowDateTimeOffset = this.a("AllowDateTimeOffset", false);
      this.sshHost = this.b("ssh host", "");
      this.sshPort = this.a("ssh port", 22);
      this.sshUser = this.b("ssh user", "");
      this.sshPassword = this.b("ssh password", "");
      this.sshCipherList = this.b("ssh cipher list", "");
      this.sshPrivateKey = this.b("ssh private key", "");
      this.sshPassphrase = this.b("ssh passphrase", "");
      // The literal paired with this key is SshAuthenticationType.Password; the SSH port is paired
      // with 22 above.
      this.sshAuthenticationType = this.ReadSshAuthenticationType("ssh authentication type", Devart.Data.PostgreSql.SshAuthenticationType.Password);
      this.sshHostKey = this.b("ssh host key", "");
      this.sshStrictHostKeyChecking = this.a("ssh strict host key checking", false);
      // The literal paired with the SSL mode is SslMode.Disable.
      this.sslMode = this.ReadSslMode("sslmode", Devart.Data.PostgreSql.SslMode.Disable);
      this.sslCipherList = this.b("ssl cipher list", "");
      this.sslCaCert = this.b("ssl ca cert", "");
      this.sslCert = this.b("ssl cert", "");
      this.sslKey = this.b("ssl key", "");
      this.sslTlsProtocol = this.b("ssl tls protocol", "");
      // The proxy settings use the same ProtocolLog fields as the keyword table, with string.Empty
      // for the text values and 3128 paired with the port.
      this.proxyHost = this.b(ProtocolLog.g, string.Empty);
      this.proxyPort = this.a(ProtocolLog.h, 3128);
      this.proxyUser = this.b(ProtocolLog.i, string.Empty);
      this.proxyPassword = this.b(ProtocolLog.j, string.Empty);
      // The checks run in this order: connection timeout, command timeout, lifetime, max pool
      // size, min pool size, the min/max relation, then port. The first one that fails decides the
      // message.
      if (this.connectionTimeout < 0)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "connection timeout"));
      if (this.commandTimeout < 0)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "default command timeout"));
      if (this.connectionLifetime < 0)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "connection lifetime"));
      // A max pool size of 0 is caught here, before the min/max comparison is reached.
      if (this.maxPoolSize < 1)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "max pool size"));
      if (this.minPoolSize < 0)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "min pool size"));
      // Each bound is checked alone first, then together. For example, max 5 with min 10 passes
      // both single checks (5 >= 1, 10 >= 0) but fails here with the InvalidMinMaxPoolSizeValues
      // message.
      if (this.maxPoolSize < this.minPoolSize)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidMinMaxPoolSizeValues"));
      if (this.port < 0)
        throw new ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("InvalidConnectionOptionValue", (object) "port"));
    }

    /// <summary>
    /// Copies every instance field declared in this class from A_0, after the base copy constructor
    /// has handled the inherited state. No validation runs, because the source already passed it or
    /// was itself copied.
    /// </summary>
    public PgSqlConnectionOptions(PgSqlConnectionOptions A_0)
      : base((PgSqlConnectionStringBase) A_0)
    {
      this.pooling = A_0.pooling;
      this.minPoolSize = A_0.minPoolSize;
      this.maxPoolSize = A_0.maxPoolSize;
      this.connectionLifetime = A_0.connectionLifetime;
      this.userId = A_0.userId;
      this.password = A_0.password;
      this.host = A_0.host;
      this.database = A_0.database;
      this.port = A_0.port;
      this.connectionTimeout = A_0.connectionTimeout;
      this.commandTimeout = A_0.commandTimeout;
      this.characterSet = A_0.characterSet;
      this.unicode = A_0.unicode;
      this.protocol = A_0.protocol;
      this.schema = A_0.schema;
      this.persistSecurityInfo = A_0.persistSecurityInfo;
      this.integratedSecurity = A_0.integratedSecurity;
      this.unpreparedExecute = A_0.unpreparedExecute;
      this.ignoreUnnamedParameters = A_0.ignoreUnnamedParameters;
      this.joinStatementNotices = A_0.joinStatementNotices;
      this.forceIPv4 = A_0.forceIPv4;
      this.keepAlive = A_0.keepAlive;
      this.defaultFetchAll = A_0.defaultFetchAll;
      this.applicationName = A_0.applicationName;
      this.validateConnection = A_0.validateConnection;
      this.transactionErrorBehavior = A_0.transactionErrorBehavior;
      this.enlist = A_0.enlist;
      this.transactionScopeLocal = A_0.transactionScopeLocal;
      this.allowDateTimeOffset = A_0.allowDateTimeOffset;
      this.sshHost = A_0.sshHost;
      this.sshPort = A_0.sshPort;
      this.sshUser = A_0.sshUser;
      this.sshPassword = A_0.sshPassword;
      this.sshCipherList = A_0.sshCipherList;
      this.sshPrivateKey = A_0.sshPrivateKey;
      this.sshPassphrase = A_0.sshPassphrase;
      this.sshAuthenticationType = A_0.sshAuthenticationType;
      this.sshHostKey = A_0.sshHostKey;
      this.sshStrictHostKeyChecking = A_0.sshStrictHostKeyChecking;
      this.sslMode = A_0.sslMode;
      this.sslCipherList = A_0.sslCipherList;
      this.sslCaCert = A_0.sslCaCert;
      this.sslCert = A_0.sslCert;
      this.sslKey = A_0.sslKey;
      this.sslTlsProtocol = A_0.sslTlsProtocol;
      this.sslPassword = A_0.sslPassword;
      this.spareCount = A_0.spareCount;
      this.spareLimit = A_0.spareLimit;
      this.spareFlag = A_0.spareFlag;
      this.proxyHost = A_0.proxyHost;
      this.proxyPort = A_0.proxyPort;
      this.proxyUser = A_0.proxyUser;
      this.proxyPassword = A_0.proxyPassword;
    }

    /// <summary>
    /// The default enum is turned into text with ProtocolToString and handed along with the key,
    /// and the returned text is turned back with ConvertToProtocol. So a missing option yields the
    /// default only if those two builder methods are inverses.
    /// </summary>
    private ProtocolVersion ReadProtocol(string A_0, ProtocolVersion A_1)
    {
      return PgSqlConnectionStringBuilder.ConvertToProtocol(this.b(A_0, PgSqlConnectionStringBuilder.ProtocolToString(A_1)));
    }

    /// <summary>
    /// Same round trip as ReadProtocol, using the builder's TransactionErrorBehavior string
    /// conversions in both directions.
    /// </summary>
    private TransactionErrorBehavior ReadTransactionErrorBehavior(string A_0, TransactionErrorBehavior A_1)
    {
      return PgSqlConnectionStringBuilder.ConvertToTransactionErrorBehavior(this.b(A_0, PgSqlConnectionStringBuilder.TransactionErrorBehaviorToString(A_1)));
    }

    /// <summary>
    /// Same round trip as ReadProtocol, using the builder's SslMode string conversions.
    /// </summary>
    private SslMode ReadSslMode(string A_0, SslMode A_1)
    {
      return PgSqlConnectionStringBuilder.ConvertToSslMode(this.b(A_0, PgSqlConnectionStringBuilder.SslModeToString(A_1)));
    }

    /// <summary>
    /// Unlike the other Read helpers, the default is turned into text with the enum's own ToString,
    /// and the returned text passes through ConnectionStringHelper.d before
    /// ConvertToSshAuthenticationType.
    /// </summary>
    private SshAuthenticationType ReadSshAuthenticationType(string A_0, SshAuthenticationType A_1)
    {
      return PgSqlConnectionStringBuilder.ConvertToSshAuthenticationType(ConnectionStringHelper.d(this.b(A_0, A_1.ToString())));
    }

    /// <summary>
    /// Two instances are equal only when the base state matches and every field below matches too.
    /// A null obj or an object of another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      PgSqlConnectionOptions other = obj as PgSqlConnectionOptions;
      if (other == null)
        return false;
      // The comparison rules differ by field. User id and database use culture-sensitive
      // case-sensitive comparison. Host, schema and character set ignore case. The SSL password
      // and all proxy text fields also ignore case. The SSH fields, the other SSL fields, password
      // and application name use exact == equality. The user id is compared through UserId(), so
      // this call can write the Windows account name into either instance.
      if (base.Equals(obj) && this.pooling == other.pooling && this.minPoolSize == other.minPoolSize && this.maxPoolSize == other.maxPoolSize && this.connectionLifetime == other.connectionLifetime && this.integratedSecurity == other.integratedSecurity && 0 == string.Compare(this.UserId(), other.UserId(), StringComparison.CurrentCulture) && this.password == other.password && 0 == string.Compare(this.host, other.host, StringComparison.CurrentCultureIgnoreCase) && 0 == string.Compare(this.database, other.database, StringComparison.CurrentCulture) && 0 == string.Compare(this.schema, other.schema, StringComparison.CurrentCultureIgnoreCase) && this.port == other.port && this.connectionTimeout == other.connectionTimeout && this.commandTimeout == other.commandTimeout && 0 == string.Compare(this.characterSet, other.characterSet, StringComparison.CurrentCultureIgnoreCase) && this.unicode == other.unicode && this.persistSecurityInfo == other.persistSecurityInfo && this.sshHost == other.sshHost && this.sshPort == other.sshPort && this.sshUser == other.sshUser && this.sshPassword == other.sshPassword && this.sshCipherList == other.sshCipherList && this.sshPrivateKey == other.sshPrivateKey && this.sshPassphrase == other.sshPassphrase && this.sshAuthenticationType == other.sshAuthenticationType && this.sshHostKey == other.sshHostKey && this.sshStrictHostKeyChecking == other.sshStrictHostKeyChecking && this.sslMode == other.sslMode && this.sslCipherList == other.sslCipherList && this.sslCaCert == other.sslCaCert && this.sslCert == other.sslCert && this.sslKey == other.sslKey && this.sslTlsProtocol == other.sslTlsProtocol && 0 == string.Compare(this.sslPassword, other.sslPassword, true) && this.spareCount == other.spareCount && this.spareLimit == other.spareLimit && this.spareFlag == other.spareFlag && 0 == string.Compare(this.proxyHost, other.proxyHost, true) && this.proxyPort == other.proxyPort && 0 == string.Compare(this.proxyUser, other.proxyUser, true) && 0 == string.Compare(this.proxyPassword, other.proxyPassword, true) && this.enlist == other.enlist && this.transactionScopeLocal == other.transactionScopeLocal && this.allowDateTimeOffset == other.allowDateTimeOffset && this.unpreparedExecute == other.unpreparedExecute && this.ignoreUnnamedParameters == other.ignoreUnnamedParameters && this.joinStatementNotices == other.joinStatementNotices && this.forceIPv4 == other.forceIPv4 && this.keepAlive == other.keepAlive && this.defaultFetchAll == other.defaultFetchAll && this.applicationName == other.applicationName && this.protocol == other.protocol && this.transactionErrorBehavior == other.transactionErrorBehavior)
        return this.validateConnection == other.validateConnection;
      return false;
    }

    /// <summary>
    /// With A_0 true and a6() false, the result comes from a new copy made with the copy
    /// constructor, so nothing done to produce it touches this instance. Every other case returns
    /// the base class ToString.
    /// </summary>
    public override string ToMaskedString(bool A_0)
    {
      if (A_0 && !this.a6())
        return new PgSqlConnectionOptions(this).c("Password");
      return base.ToString();
    }

    /// <summary>
    /// The hash uses only the base state, so the extra fields compared in Equals never affect it.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Values returned by these accessors hold the limits enforced in the string constructor: min
    /// &gt;= 0, max &gt;= 1 and max &gt;= min.
    /// </summary>
    public int MinPoolSize()
    {
      return this.minPoolSize;
    }

    public int MaxPoolSize()
    {
      return this.maxPoolSize;
    }

    public bool PoolingEnabled()
    {
      return this.pooling;
    }

    public int ConnectionLifetime()
    {
      return this.connectionLifetime;
    }

    /// <summary>
    /// Fills the user name lazily on the first call when integrated security is on and no user id
    /// was given, then caches it in the field, so later calls and Equals see the filled value.
    /// </summary>
    public string UserId()
    {
      if (this.integratedSecurity && string.IsNullOrEmpty(this.userId))
        this.userId = WindowsIdentity.GetCurrent().Name.Split('\\')[1];
      return this.userId;
    }

    public string Password()
    {
      return this.password;
    }

    public string Host()
    {
      return this.host;
    }

    public string Database()
    {
      return this.database;
    }

    /// <summary>
    /// Returns the stored port. It is never negative, but the upper end is not checked when the
    /// value is read.
    /// </summary>
    public int Port()
    {
      return this.port;
    }

    /// <summary>
    /// Never negative after the string constructor; the same holds for CommandTimeout.
    /// </summary>
    public int ConnectionTimeout()
    {
      return this.connectionTimeout;
    }

    public string CharacterSet()
    {
      return this.characterSet;
    }

    public ProtocolVersion Protocol()
    {
      return this.protocol;
    }

    public bool Unicode()
    {
      return this.unicode;
    }

    public string Schema()
    {
      return this.schema;
    }

    public int CommandTimeout()
    {
      return this.commandTimeout;
    }

    public string SshHost()
    {
      return this.sshHost;
    }

    public int SshPort()
    {
      return this.sshPort;
    }

    public string SshUser()
    {
      return this.sshUser;
    }

    public string SshPassword()
    {
      return this.sshPassword;
    }

    public string SshCipherList()
    {
      return this.sshCipherList;
    }

    public string SshPrivateKey()
    {
      return this.sshPrivateKey;
    }

    public string SshPassphrase()
    {
      return this.sshPassphrase;
    }

    /// <summary>
    /// Returns the value converted by ReadSshAuthenticationType when the instance was built from a
    /// string.
    /// </summary>
    public SshAuthenticationType SshAuthenticationType()
    {
      return this.sshAuthenticationType;
    }

    public string SshHostKey()
    {
      return this.sshHostKey;
    }

    public bool SshStrictHostKeyChecking()
    {
      return this.sshStrictHostKeyChecking;
    }

    public SslMode SslMode()
    {
      return this.sslMode;
    }

    public string SslCipherList()
    {
      return this.sslCipherList;
    }

    public string SslCaCert()
    {
      return this.sslCaCert;
    }

    public string SslCert()
    {
      return this.sslCert;
    }

    public string SslKey()
    {
      return this.sslKey;
    }

    public string SslTlsProtocol()
    {
      return this.sslTlsProtocol;
    }

    public string SslPassword()
    {
      return this.sslPassword;
    }

    public int SpareCount()
    {
      return this.spareCount;
    }

    public int SpareLimit()
    {
      return this.spareLimit;
    }

    public bool SpareFlag()
    {
      return this.spareFlag;
    }

    public string ProxyHost()
    {
      return this.proxyHost;
    }

    public int ProxyPort()
    {
      return this.proxyPort;
    }

    public string ProxyUser()
    {
      return this.proxyUser;
    }

    public string ProxyPassword()
    {
      return this.proxyPassword;
    }

    /// <summary>
    /// These overrides of base-class members answer from the enlist and transaction-scope fields
    /// read in the constructor.
    /// </summary>
    public override bool Enlist()
    {
      return this.enlist;
    }

    public override bool TransactionScopeLocal()
    {
      return this.transactionScopeLocal;
    }

    public bool AllowDateTimeOffset()
    {
      return this.allowDateTimeOffset;
    }

    public int KeepAlive()
    {
      return this.keepAlive;
    }

    public bool UnpreparedExecute()
    {
      return this.unpreparedExecute;
    }

    public bool IgnoreUnnamedParameters()
    {
      return this.ignoreUnnamedParameters;
    }

    public bool JoinStatementNotices()
    {
      return this.joinStatementNotices;
    }

    public bool ForceIPv4()
    {
      return this.forceIPv4;
    }

    public bool DefaultFetchAll()
    {
      return this.defaultFetchAll;
    }

    public string ApplicationName()
    {
      return this.applicationName;
    }

    public bool IntegratedSecurity()
    {
      return this.integratedSecurity;
    }

    /// <summary>
    /// Overrides the base member and returns the value read under "validate connection".
    /// </summary>
    public override bool ValidateConnection()
    {
      return this.validateConnection;
    }

    /// <summary>
    /// Returns the value converted by ReadTransactionErrorBehavior in the string constructor, or
    /// the value copied from the source instance.
    /// </summary>
    public TransactionErrorBehavior TransactionErrorBehavior()
    {
      return this.transactionErrorBehavior;
    }
  }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// A MySQL account ('name'@'host') in the security manager: its password, authentication, SSL requirements,
  /// resource limits and global privileges, scripted as CREATE USER / ALTER USER with GRANT and REVOKE.
  /// Reading accounts from a server needs the MySQL provider (095), which is not in the build.
  /// </summary>
  public class MySqlUser : DbPrincipal
  {
    private readonly IDataConnectionSupport connection;

    public MySqlUser(string name, string host, IDataConnectionSupport connection)
    {
      Name = name; Host = host; this.connection = connection;
      ObjectType = "User"; IsNotCreated = true;
    }

    /// <summary>The account on the connection's server (the security manager's current user).</summary>
    public MySqlUser(IIocContainer container, string name, string host, IDataConnectionSupport connection, IServerInformation serverInformation)
      : this(name, host, connection)
    {
      IsNotCreated = false;
    }

    public string Host { get; set; }
    public string Password { get; set; }
    public string AuthenticationPlugin { get; set; }
    public string AuthenticationPluginString { get; set; }
    public string SslCipher { get; set; }
    public string X509Issuer { get; set; }
    public string X509Subject { get; set; }
    public Authentications Authentication { get; set; }
    public long MaxQueries { get; set; }
    public long MaxUpdates { get; set; }
    public long MaxConnections { get; set; }
    public long MaxUserConnections { get; set; }
    public ExpireMode ExpireMode { get; set; }
    /// <summary>The days a password lives in the Interval mode.</summary>
    public int ExpireInterval { get; set; }
    public DateTime ExpireDate { get; set; }
    public bool AccountLock { get; set; }

    /// <summary>The account as MySQL names it: 'name'@'host'.</summary>
    public string Account
    {
      get { return Quote(Name) + "@" + Quote(string.IsNullOrEmpty(Host) ? "%" : Host); }
    }

    /// <summary>A string literal as the server reads it: quotes doubled, backslashes escaped.</summary>
    public static string Quote(string value)
    {
      return "'" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
    }

    private string Identification()
    {
      if (!string.IsNullOrEmpty(AuthenticationPlugin))
        return " IDENTIFIED WITH " + AuthenticationPlugin + (AuthenticationPluginString != null
          ? " AS " + Quote(AuthenticationPluginString) : Password != null ? " BY " + Quote(Password) : string.Empty);
      return Password != null ? " IDENTIFIED BY " + Quote(Password) : string.Empty;
    }

    /// <summary>Whether the account may grant its privileges (it holds the Grant Option).</summary>
    public bool WithGrantOptions
    {
      get { return SystemPrivileges.IndexOf("Grant Option") >= 0; }
    }

    private string Require()
    {
      if (Authentication == Authentications.Ssl) return " REQUIRE SSL";
      if (Authentication == Authentications.X509) return " REQUIRE X509";
      if (Authentication == Authentications.NotRequired) return " REQUIRE NONE";
      var parts = new List<string>();
      if (!string.IsNullOrEmpty(SslCipher)) parts.Add("CIPHER " + Quote(SslCipher));
      if (!string.IsNullOrEmpty(X509Issuer)) parts.Add("ISSUER " + Quote(X509Issuer));
      if (!string.IsNullOrEmpty(X509Subject)) parts.Add("SUBJECT " + Quote(X509Subject));
      return " REQUIRE " + (parts.Count == 0 ? "NONE" : string.Join(" AND ", parts));
    }

    private string Limits()
    {
      return " WITH MAX_QUERIES_PER_HOUR " + MaxQueries + " MAX_UPDATES_PER_HOUR " + MaxUpdates
        + " MAX_CONNECTIONS_PER_HOUR " + MaxConnections + " MAX_USER_CONNECTIONS " + MaxUserConnections;
    }

    private string PasswordExpire()
    {
      if (ExpireMode == ExpireMode.Never) return " PASSWORD EXPIRE NEVER";
      if (ExpireMode == ExpireMode.Interval) return " PASSWORD EXPIRE INTERVAL " + ExpireInterval + " DAY";
      return ExpireMode == ExpireMode.Default ? " PASSWORD EXPIRE DEFAULT" : " PASSWORD EXPIRE";
    }

    private string Lock()
    {
      return AccountLock ? " ACCOUNT LOCK" : " ACCOUNT UNLOCK";
    }

    private static IEnumerable<string> Names(PrivilegeCollection privileges)
    {
      return privileges.Where(p => !string.Equals(p.Name, "Grant Option", StringComparison.OrdinalIgnoreCase))
        .Select(p => p.Name.ToUpperInvariant());
    }

    private string Grant(IEnumerable<string> privileges, bool withGrantOption)
    {
      string list = string.Join(", ", privileges);
      if (list.Length == 0 && !withGrantOption) return null;
      return "GRANT " + (list.Length == 0 ? "USAGE" : list) + " ON *.* TO " + Account + (withGrantOption ? " WITH GRANT OPTION" : string.Empty) + ";";
    }

    public override string GetDdlText(IOptionGroup options)
    {
      var script = new StringBuilder("CREATE USER " + Account + Identification() + Require() + Limits()
        + (ExpireMode != ExpireMode.Default ? PasswordExpire() : string.Empty) + (AccountLock ? Lock() : string.Empty) + ";");
      string grant = Grant(Names(SystemPrivileges), SystemPrivileges.IndexOf("Grant Option") >= 0);
      if (grant != null) script.Append("\n").Append(grant);
      return script.ToString();
    }

    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      var old = (MySqlUser)originalObject;
      var script = new List<string>();
      if (old.Name != Name || old.Host != Host)
        script.Add("RENAME USER " + old.Account + " TO " + Account + ";");
      string alter = (Password != null || AuthenticationPlugin != old.AuthenticationPlugin || AuthenticationPluginString != old.AuthenticationPluginString ? Identification() : string.Empty)
        + (Authentication != old.Authentication || SslCipher != old.SslCipher || X509Issuer != old.X509Issuer || X509Subject != old.X509Subject ? Require() : string.Empty)
        + (MaxQueries != old.MaxQueries || MaxUpdates != old.MaxUpdates || MaxConnections != old.MaxConnections || MaxUserConnections != old.MaxUserConnections ? Limits() : string.Empty)
        + (ExpireMode != old.ExpireMode || ExpireMode == ExpireMode.Interval && ExpireInterval != old.ExpireInterval ? PasswordExpire() : string.Empty)
        + (AccountLock != old.AccountLock ? Lock() : string.Empty);
      if (alter.Length > 0)
        script.Add("ALTER USER " + Account + alter + ";");
      var now = Names(SystemPrivileges).ToList();
      var before = Names(old.SystemPrivileges).ToList();
      bool grantOption = SystemPrivileges.IndexOf("Grant Option") >= 0, hadGrantOption = old.SystemPrivileges.IndexOf("Grant Option") >= 0;
      var revoked = before.Except(now).ToList();
      if (hadGrantOption && !grantOption) revoked.Add("GRANT OPTION");
      if (revoked.Count > 0)
        script.Add("REVOKE " + string.Join(", ", revoked) + " ON *.* FROM " + Account + ";");
      var added = now.Except(before).ToList();
      if (added.Count > 0 || (grantOption && !hadGrantOption))
        script.Add(Grant(added, grantOption && !hadGrantOption));
      return string.Join("\n", script);
    }

    public override string GetDropText(IOptionGroup options)
    {
      return "DROP USER " + Account + ";";
    }

    public override string GetRenameText(string newName)
    {
      return "RENAME USER " + Account + " TO " + Quote(newName) + "@" + Quote(string.IsNullOrEmpty(Host) ? "%" : Host) + ";";
    }

    public override IDbObject CloneTo(IDbObject destinationObject)
    {
      var copy = (MySqlUser)destinationObject ?? new MySqlUser(Name, Host, connection);
      copy.Name = Name; copy.Host = Host; copy.Password = Password; copy.IsNotCreated = IsNotCreated;
      copy.AuthenticationPlugin = AuthenticationPlugin; copy.AuthenticationPluginString = AuthenticationPluginString;
      copy.Authentication = Authentication; copy.SslCipher = SslCipher; copy.X509Issuer = X509Issuer; copy.X509Subject = X509Subject;
      copy.MaxQueries = MaxQueries; copy.MaxUpdates = MaxUpdates; copy.MaxConnections = MaxConnections; copy.MaxUserConnections = MaxUserConnections;
      copy.ExpireMode = ExpireMode; copy.ExpireInterval = ExpireInterval; copy.ExpireDate = ExpireDate; copy.AccountLock = AccountLock;
      copy.SystemPrivileges = SystemPrivileges.Copy();
      return copy;
    }

    public override string Name { get; set; }
    public override string FullName { get { return Account; } set { } }
    public override string Owner { get; set; }
    public override string SchemaName { get; set; }
    public override Type ObjectClass { get; set; }
    public override string ObjectType { get; set; }
    public override IDbObject OwnerObject { get; set; }
    public override long ObjectId { get; set; }
    public override IDbObjectModel Model { get { return null; } }
    public override string UID { get { return Account; } }
    public override DbObjectState ObjectState { get; set; }
    public override ITextAddress Location { get { return null; } }
    public override IDataConnectionSupport ConnectionSupport { get { return connection; } }
    public override IServerInformation ServerInformation { get { return connection == null ? null : connection.ServerInformation; } }
    public override SchemaType SchemaType { get { return default(SchemaType); } }
    public override bool IsNotCreated { get; set; }
    public override bool IsSystem { get { return false; } }
    public override IDbObject SortEntity { get { return this; } }
    public override void CheckObjectValid()
    {
      if (string.IsNullOrEmpty(Name)) throw new InvalidOperationException("A user needs a name.");
    }
    public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache) { throw new NotSupportedException(); }
    public override bool Describe(bool force, IOptionGroup options = null) { return true; }
    public override void DescribeAs(IDbObject dbObject) { CloneTo(dbObject); }
    public override string GetAlternativePath(SchemaType schemaType) { return Account; }
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) { return GetAlterText(originalObject, options); }
    public override string GetDdlText(IOptionGroup options, IServerInformation serverInformation) { return GetDdlText(options); }
    public override string GetDropText(IOptionGroup options, IServerInformation serverInformation) { return GetDropText(options); }
    public override string GetPath() { return Account; }
    public override string GetPath(SchemaType schemaType) { return Account; }
    public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation) { throw new NotSupportedException(); }
    public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup) { return new string[0]; }
    public override bool IsGroupDescribed(string groupName) { return true; }
    public override void PartialCopyTo(IDbObject dbObject, params string[] data) { CloneTo(dbObject); }
    public override void CopyTo(IDbObject dbObject, bool copyState) { CloneTo(dbObject); }
    public override bool PartialDescribe(bool force, params string[] data) { return true; }
    public override void Rename(string newName) { Name = newName; }
    public override void SetGroupDescribed(string groupName, bool value) { }
  }
}

using System;
using System.Data;
using System.Data.Common;
using Devart.SSIS.Common;

namespace Devart.SSIS.Redshift
{
  /// <summary>
  /// The helper base of the version that 101's RedshiftComponent was written against: the built
  /// ComponentHelperBase (the one the source and connection manager ask) under the names
  /// RedshiftComponent overrides. It stands in the Redshift namespace because 083's helper of
  /// another version holds the name Devart.SSIS.Common.ComponentHelper (there GetComponentName
  /// is the DTS tag; here it is the product and GetComponentPrefix is the tag).
  /// </summary>
  internal abstract class ComponentHelper : ComponentHelperBase
  {
    public const string UnknownTypeMessage = UnsupportedTypeMessage;

    public static string FormatString(string message, params object[] args) { return FormatMessage(message, args); }

    public abstract string GetComponentName();
    public abstract string GetDisplayName();
    public abstract string GetConnectionTypeName();
    public abstract string GetConnectionManagerTitle();
    public abstract int GetDefaultTimeoutSeconds();
    public abstract DbCommand CreateConfiguredCommand(DbConnection connection);
    public abstract DataTable GetSourceSchemaTable(string sqlOrTableName, IDbConnection connection, bool isTableName);
    public abstract string QuoteIdentifierIfNeeded(string identifier);
    public abstract string GetComponentPrefix();
    public abstract string GetComponentGroupName();
    public abstract bool GetIsDeprecated();
    public abstract string GetProviderName();

    /// <summary>Network failures are retried (ComponentHelperBase's rule); the provider adds its own states.</summary>
    public virtual bool IsRetryable(Exception exc) { return base.IsRetryableException(exc); }

    public override string GetProductName() { return GetComponentName(); }
    public override string GetConnectionName() { return GetDisplayName(); }
    public override string GetCreationName() { return GetConnectionTypeName(); }
    public override string GetConnectionCaption() { return GetConnectionManagerTitle(); }
    public override int GetCommandTimeout() { return GetDefaultTimeoutSeconds(); }
    public override DbCommand CreateCommand(DbConnection connection) { return CreateConfiguredCommand(connection); }
    public override DataTable GetQuerySchema(string command, IDbConnection connection, bool isTable) { return GetSourceSchemaTable(command, connection, isTable); }
    public override string QuoteIdentifier(string nonQuotedName) { return QuoteIdentifierIfNeeded(nonQuotedName); }
    public override bool IsRetryableException(Exception e) { return IsRetryable(e); }
    public override string GetDtsTag() { return GetComponentPrefix(); }
    public override string GetComponentCategory() { return GetComponentGroupName(); }
    public override string GetDatabaseName() { return GetProviderName(); }
  }
}

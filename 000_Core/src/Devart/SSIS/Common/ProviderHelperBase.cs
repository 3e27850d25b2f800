using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// The component helper under the names that the PostgreSQL components' version gives its members
  /// (098's PostgreSqlHelper): each ComponentHelperBase member that the shared source and connection
  /// manager call is answered by the member of this version that does the same work.
  /// </summary>
  internal abstract class ProviderHelperBase : ComponentHelperBase
  {
    public const string UnsupportedDataTypeMessage = UnsupportedTypeMessage;

    public abstract string GetComponentTypeName();
    public abstract string GetConnectionManagerDescription();
    public abstract DbCommand CreateConfiguredCommand(DbConnection connection);
    public abstract DataTable GetSchemaTable(string commandText, IDbConnection conn, bool isCommandTableDirect);
    public abstract void MapColumnType(out string name, out DataType dataType, out int length, out int scale, out int precision, out int codePage, DataRow dr);
    public abstract string GetRegistryName();
    public abstract string GetTargetSystemName();
    public abstract Icon GetIcon();

    /// <summary>Network failures, as ComponentHelperBase tells them; the provider adds its own codes.</summary>
    public virtual bool IsTransientFailure(Exception exception)
    {
      return base.IsRetryableException(exception);
    }

    public override string GetConnectionName()
    {
      return GetProductName();
    }

    public override string GetConnectionCaption()
    {
      return GetConnectionManagerDescription();
    }

    public override DbCommand CreateCommand(DbConnection connection)
    {
      return CreateConfiguredCommand(connection);
    }

    public override DataTable GetQuerySchema(string command, IDbConnection connection, bool isTable)
    {
      return GetSchemaTable(command, connection, isTable);
    }

    public override void MapColumnMetadata(out string externalColumnName, out DataType SSISType, out int length, out int scale, out int precision, out int codepage, DataRow columnRecord)
    {
      MapColumnType(out externalColumnName, out SSISType, out length, out scale, out precision, out codepage, columnRecord);
    }

    public override bool IsRetryableException(Exception e)
    {
      return IsTransientFailure(e);
    }

    public override string GetDtsTag()
    {
      return GetRegistryName();
    }

    public override string GetDatabaseName()
    {
      return GetTargetSystemName();
    }

    public override Icon GetConnectionManagerIcon()
    {
      return GetIcon();
    }
  }
}

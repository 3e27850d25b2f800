using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// What a provider tells the shared Integration Services components (source, connection manager):
  /// its names, the schema of a query and the data flow type of each column, quoting and which
  /// failures are worth a retry. One sealed instance per provider (MySqlHelper.Instance).
  /// </summary>
  internal abstract class ComponentHelperBase
  {
    public const string UnsupportedTypeMessage = "The data type '{0}' of the column '{1}' is not supported.";

    public virtual int DefaultRetryCount
    {
      get { return 3; }
    }

    /// <summary>Seconds between retries.</summary>
    public virtual int DefaultRetryInterval
    {
      get { return 5; }
    }

    public static string FormatMessage(string message, params object[] args)
    {
      return args == null || args.Length == 0 ? message : string.Format(message, args);
    }

    public abstract string GetProductName();
    public abstract string GetConnectionName();
    public abstract string GetCreationName();
    public abstract string GetConnectionCaption();
    public abstract int GetCommandTimeout();
    public abstract DataTable GetQuerySchema(string command, IDbConnection connection, bool isTable);
    public abstract void MapColumnMetadata(out string externalColumnName, out DataType SSISType, out int length, out int scale, out int precision, out int codepage, DataRow columnRecord);
    public abstract string QuoteIdentifier(string nonQuotedName);
    public abstract string UnquoteIdentifier(string quotedName);
    public abstract string[] GetTableNames(IDbConnection conn);
    public abstract string GetDtsTag();
    public abstract string GetComponentClassId();
    public abstract string GetComponentCategory();
    public abstract string GetComponentVersion();
    public abstract string GetDatabaseName();
    public abstract Icon GetLookupIcon();
    public abstract Icon GetConnectionManagerIcon();

    /// <summary>The query designer that the SelectStatement editor opens.</summary>
    public virtual Design.DesignerBase CreateDesigner(IServiceProvider serviceProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool isSource)
    {
      return new Design.DesignerBase(serviceProvider, metaData, variables, connections, isSource);
    }

    /// <summary>A command on the connection with the provider's default timeout.</summary>
    public virtual DbCommand CreateCommand(DbConnection connection)
    {
      DbCommand command = connection.CreateCommand();
      command.CommandTimeout = GetCommandTimeout();
      return command;
    }

    /// <summary>
    /// Network failures (a socket or I/O error, a timeout), also when wrapped in another exception,
    /// are retried; the providers add their own lost-connection codes.
    /// </summary>
    public virtual bool IsRetryableException(Exception e)
    {
      for (; e != null; e = e.InnerException)
        if (e is SocketException || e is IOException || e is TimeoutException)
          return true;
      return false;
    }

    /// <summary>A command that ran out of time (also when wrapped): the destination fails on it instead of redirecting the row.</summary>
    public virtual bool IsCommandTimeoutException(Exception e)
    {
      for (; e != null; e = e.InnerException)
        if (e is TimeoutException)
          return true;
      return false;
    }
  }
}

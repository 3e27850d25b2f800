/*
 * Adapts a shared SQL shim connection to BigQuery, with design-time attributes so it can be
 * dropped onto a designer surface. It closes the connection whenever a different connection string
 * is assigned. Open does nothing if the connection is already open. Commands created here are
 * BigQueryCommand instances whose timeout may come from the connection's settings object.
 * ClearCache requires an open connection.
 */
#nullable disable

using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.BigQuery
{
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(BigQueryConnection), "Images.BigQueryConnection.bmp")]
  [Designer("Devart.Data.BigQuery.Design.BigQueryConnectionDesigner, Devart.Data.BigQuery.Design")]
  [DesignerSerializer("Devart.Data.BigQuery.Design.BigQueryConnectionSerializer, Devart.Data.BigQuery.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [DesignTimeVisible(true)]
  [ResourceKey("BigQueryConnection_Description")]
  internal class BigQueryConnection : SqlShimConnection, IDbConnection, ICloneable
  {
    public BigQueryConnection()
      : base(Devart.Data.BigQuery.y.a)
    {
    }

    public BigQueryConnection(string connectionString)
      : this() => ConnectionString = connectionString;

    internal BigQueryConnection(BigQueryConnection connection)
      : base(connection)
    {
    }

    public string ConnectionString
    {
      get => base.ConnectionString;
      set
      {
        // Assigning an identical string keeps an open session as it is; any different value first
        // closes the connection, so a live session never runs under a string it was not opened
        // with.
        if (base.ConnectionString != value)
        {
          Close();
          base.ConnectionString = value;
        }
      }
    }

    public override void Open()
    {
      // An already open connection returns here without reaching the base Open.
      if (State != ConnectionState.Open)
        base.Open();
    }

    public BigQueryConnection CloneConnection() => new BigQueryConnection(this);

    object ICloneable.Clone() => CloneConnection();

    public BigQueryCommand CreateBigQueryCommand() => (BigQueryCommand)CreateDbCommand();

    protected override DbCommand CreateDbCommand()
    {
      BigQueryCommand command = (BigQueryCommand)base.CreateDbCommand();
      // Only a ConnectionSettings result sets the command timeout; null or any other type leaves
      // the timeout the base command was created with.
      ConnectionSettings settings = this.j() as ConnectionSettings;
      if (settings != null)
        command.CommandTimeout = settings.o();
      return command;
    }

    protected override DbProviderFactory DbProviderFactory => BigQueryProviderFactory.Instance;

    public void ClearCache()
    {
      // Any state other than Open, including Connecting or Broken, throws
      // InvalidOperationException before the cast below runs.
      if (State != ConnectionState.Open)
        throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1285591.g.a("ConnMustOpen"));

      ((CommandExecutor)this.e().c()).c();
    }
  }
}

/*
 * Wraps a DataConnection built for ExactTargetProvider.Instance and adds methods to read and write
 * the connection string, an Open that skips an open connection, cloning and a batch step. Writing
 * a different connection string closes the connection first, so the next Open uses the new
 * settings. ExecuteBatch needs the connection to be open already. It then calls DescribeLists on
 * the inner ExactTargetConnection, which it reaches through OpenConnection().
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.ExactTarget
{
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.ExactTarget.Design.ExactTargetConnectionSerializer, Devart.Data.ExactTarget.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.ExactTarget.Design.ExactTargetConnectionDesigner, Devart.Data.ExactTarget.Design")]
  [ToolboxBitmap(typeof(ExactTargetConnection2), "Images.ExactTargetConnection.bmp")]
  [LocalizedDescription("ExactTargetConnection_Description")]
  internal sealed class ExactTargetConnection2 : DataConnection, ICloneable
  {
    #region Constructors

    public ExactTargetConnection2()
      : base(ExactTargetProvider.Instance)
    {
    }

    public ExactTargetConnection2(string connectionString)
      : this()
    {
      WriteConnectionString(connectionString);
    }

    internal ExactTargetConnection2(ExactTargetConnection2 source)
      : base(source)
    {
    }
    #endregion Constructors

    #region Properties  
    public string ReadConnectionString()
    {
      return base.ConnectionString;
    }

    public void WriteConnectionString(string value)
    {
      // An identical string leaves an open connection untouched. Any other value, including null,
      // closes the connection before the base property is replaced.
      if (ReadConnectionString() != value)
      {
        Close(); // close connection if already open.
        base.ConnectionString = value;
      }
    }
    #endregion Properties

    /// <summary>
    /// Override Unless the database already has an open connection, otherwise,
    /// do nothing.
    /// </summary>
    public override void Open()
    {
      // A second call on an open connection returns without reaching base.Open.
      if (State != ConnectionState.Open)
        base.Open();
    }

    #region ICloneable Members
    public ExactTargetConnection2 Duplicate()
    {
      // Copies through the internal constructor, which passes this instance to the base copy
      // constructor. ICloneable.Clone returns the same result typed as object.
      return new ExactTargetConnection2(this);
    }

    object ICloneable.Clone()
    {
      return Duplicate();
    }
    #endregion


    public ExactTargetCommand CreateTypedCommand()
    {
      // The cast throws InvalidCastException if the provider's command is not an
      // ExactTargetCommand.
      return (ExactTargetCommand)CreateDbCommand();
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return ExactTargetProviderFactory.Instance; }
    }

    public void ExecuteBatch()
    {
      // The state is checked before OpenConnection() is called, so a closed connection fails with
      // the ConnMustOpen message.
      if (State != ConnectionState.Open)
        throw new InvalidOperationException(ResourceMessages.GetString("ConnMustOpen"));

      ((ExactTargetConnection)OpenConnection().GetInnerConnection()).DescribeLists();
    }
  }
}

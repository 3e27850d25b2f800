/*
 * Wraps the generic data connection so that it is bound to the provider's singleton instance and
 * factory. Changing the connection string closes the connection first, and Open does nothing on a
 * connection that is already open. Cloning builds a new instance through the base copy
 * constructor.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Represents an open connection to Marketo.
  /// </summary>
  [ToolboxBitmap(typeof(MarketoConnection), "Images.MarketoConnection.bmp"),
  ToolboxItem(true), DesignTimeVisible(true),
  Designer("Devart.Data.Marketo.Design.MarketoConnectionDesigner, Devart.Data.Marketo.Design"),
  DesignerSerializer("Devart.Data.Marketo.Design.MarketoConnectionSerializer, Devart.Data.Marketo.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
  TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [LocalizedDescription("MarketoConnection_Description")]
  internal sealed class MarketoConnection : DataConnection, ICloneable
  {
    public MarketoConnection()
      : base(MarketoProvider.Instance)
    {
    }

    public MarketoConnection(string connectionString)
      : this()
    {
      SetConnectionString(connectionString);
    }

    internal MarketoConnection(MarketoConnection connection)
      : base(connection)
    {
    }

    public string GetConnectionString()
    {
      return base.ConnectionString;
    }

    public void SetConnectionString(string value)
    {
      // Only a different value closes the connection before it is stored, so assigning the same
      // string keeps an open connection open.
      if (GetConnectionString() != value)
      {
        Close();
        base.ConnectionString = value;
      }
    }

    #region ICloneable

    public MarketoConnection CloneConnection()
    {
      return new MarketoConnection(this);
    }

    object ICloneable.Clone()
    {
      return this.CloneConnection();
    }

    #endregion

    public override void Open()
    {
      if (State != ConnectionState.Open)
        base.Open();
    }

    public MarketoCommand CreateMarketoCommand()
    {
      // The cast throws InvalidCastException if the created command is not a MarketoCommand.
      return (MarketoCommand)CreateDbCommand();
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return MarketoProviderFactory.Instance; }
    }
  }
}

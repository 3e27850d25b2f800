/*
 * A Marketo connection component built on the shared DataConnectionBase. It exposes the connection
 * string through get and set methods, supports cloning, and creates typed commands. Changing the
 * text closes any open connection before storing the new value, so the next Open uses the new
 * settings. Commands and other provider objects come from the MarketoProviderFactory singleton
 * through the DbProviderFactory override.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

namespace Devart.Data.Marketo
{
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.Marketo.Design.MarketoConnectionSerializer, Devart.Data.Marketo.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.Marketo.Design.MarketoConnectionDesigner, Devart.Data.Marketo.Design")]
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(MarketoConnection), "Images.MarketoConnection.bmp")]
	[MarketoDescription("MarketoConnection_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	internal sealed class MarketoConnection : DataConnectionBase, ICloneable
  {
    public MarketoConnection()
      : base((ConnectionFlavor)ConnectionDefaults.Flavor)
    {
    }

    public MarketoConnection(string connectionString)
      : this()
    {
      this.SetConnectionText(connectionString);
    }

    /// <summary>
    /// Copy constructor used by CloneConnection. What the copy carries over is decided by the base
    /// constructor.
    /// </summary>
    internal MarketoConnection(MarketoConnection connection)
      : base(connection)
    {
    }

    public string GetConnectionText()
    {
      return base.ConnectionString;
    }

    public void SetConnectionText(string value)
    {
      // An identical string is ignored, so assigning the same text again leaves an open connection
      // open.
      if (this.GetConnectionText() != value)
      {
        this.Close();
        base.ConnectionString = value;
      }
    }

    public MarketoConnection CloneConnection()
    {
      return new MarketoConnection(this);
    }

    object ICloneable.Clone()
    {
      return CloneConnection();
    }

    public override void Open()
    {
      // Calling Open on an already open connection does nothing instead of reaching the base.
      if (this.State != ConnectionState.Open)
        base.Open();
    }

    public MarketoCommand CreateMarketoCommand()
    {
      // The cast throws InvalidCastException if CreateDbCommand returns any command type other
      // than MarketoCommand.
      return (MarketoCommand)this.CreateDbCommand();
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return MarketoProviderFactory.Instance; }
    }
  }
}

/*
 * Wraps the shared data connection base for Zoho, using the Zoho connection and provider
 * factories, and adds an idempotent open, duplication and a session check. Changing the connection
 * string closes an open connection first, so new settings take effect only on the next Open.
 * ValidateSession needs Open to have succeeded.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Resources;

using Devart.Data.Zoho.APIVersion1;

namespace Devart.Data.Zoho
{
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(ZohoConnection2), "Images.ZohoConnection.bmp")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("ZohoConnection_Description")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.Zoho.Design.ZohoConnectionDesigner, Devart.Data.Zoho.Design")]
  [DesignerSerializer("Devart.Data.Zoho.Design.ZohoConnectionSerializer, Devart.Data.Zoho.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class ZohoConnection2 : DataConnection, IDbConnection, IDisposable, ICloneable
  {
    /// <summary>
    /// Constructs the ZohoConnection2 instance.
    /// </summary>
    public ZohoConnection2() : base(ZohoConnectionFactory.Instance)
    {
    }

    /// <summary>
    /// Constructs the ZohoConnection2 instance.
    /// </summary>
    public ZohoConnection2(string connectionString) : this()
    {
      this.ConnectionString = connectionString;
    }

    /// <summary>
    /// Copy constructor used by DuplicateConnection and Clone; the base constructor does all of the
    /// copying.
    /// </summary>
    internal ZohoConnection2(ZohoConnection2 connection)
    : base(connection)
    {
    }

    public override string ConnectionString
    {
      get
      {
        return base.ConnectionString;
      }
      set
      {
        // Assigning the same string to an open connection does nothing, so the live session is
        // kept.
        if (State == ConnectionState.Open && value == ConnectionString)
          return;
        // A different string closes the connection before it is stored; an equal string on a
        // closed connection is simply stored again.
        if (ConnectionString != value)
          Close();
        base.ConnectionString = value;
      }
    }

    public override void Open()
    {
      // Calling Open on a connection that is already open returns without reopening it.
      if (State == ConnectionState.Open)
        return;

      base.Open();
    }

    public ZohoConnection2 DuplicateConnection()
    {
      return new ZohoConnection2(this);
    }

    object ICloneable.Clone()
    {
      return DuplicateConnection();
    }

    public ZohoCommand CreateZohoCommand()
    {
      // The cast throws InvalidCastException if the factory's command is not a ZohoCommand.
      return (ZohoCommand)(CreateDbCommand());
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return ZohoProviderFactory.Instance; }
    }

    public void ValidateSession()
    {
      if (State != ConnectionState.Open)
        throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("ConnMustOpen"));
      // Only a ZohoProvider inner connection is validated; any other inner connection passes
      // without a check.
      if (OpenConnection().GetInnerConnection() is ZohoProvider)
        ((ZohoProvider)OpenConnection().GetInnerConnection()).Validate();
    }
  }
}

/*
 * A MailChimp connection built on DataConnection with MailChimpProviderInfo.Instance. It adds
 * guards and typed helpers on top of the base behavior. Changing the connection string first
 * closes the connection, Open is skipped when the connection is already open, and cloning goes
 * through the copy constructor.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

namespace Devart.Data.MailChimp
{
  [ToolboxBitmap(typeof(MailChimpConnection3), "Images.MailChimpConnection.bmp")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [DesignTimeVisible(true)]
  [LocalizedDescription("MailChimpConnection_Description")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.MailChimp.Design.MailChimpConnectionDesigner, Devart.Data.MailChimp.Design")]
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpConnectionSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class MailChimpConnection3 : DataConnection, IDbConnection, IDisposable, ICloneable
  {
    #region Constructors

    public MailChimpConnection3() : base(MailChimpProviderInfo.Instance)
    {
    }

    public MailChimpConnection3(string connectionString) : this()
    {
      ConnectionString = connectionString;
    }

    internal MailChimpConnection3(MailChimpConnection3 connection) : base(connection)
    {
    }

    #endregion

    #region Properties
    public new string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Assigning the same string does nothing, so an open connection stays open; a different
        // string closes the connection before the base value changes.
        if (ConnectionString != value)
        {
          Close();
          base.ConnectionString = value;
        }
      }
    }

    #endregion

    #region Methods

    public override void Open()
    {
      // Calling Open on a connection that is already open returns without reaching base.Open.
      if (State != ConnectionState.Open)
        base.Open();
    }

    public MailChimpConnection3 CloneConnection()
    {
      return new MailChimpConnection3(this);
    }

    object ICloneable.Clone()
    {
      return CloneConnection();
    }

    public MailChimpCommand CreateTypedCommand()
    {
      // The cast throws InvalidCastException if CreateDbCommand returns anything other than a
      // MailChimpCommand.
      return (MailChimpCommand)CreateDbCommand();
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return MailChimpProviderFactory.Instance; }
    }
    #endregion
  }
}

/*
 * Connection for MailChimp built on the shim connection, with every instance sharing the singleton
 * MailChimpConnectionFactory that parses options and creates services. Changing the connection
 * string closes the connection first, and Open does nothing when the connection is already open.
 * Clone goes through an internal copy constructor, and CreateCommand casts the base command to the
 * MailChimp type.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;

using Devart.Common;
using Devart.Data.MailChimp.Design;
using Devart.Common.Design;

namespace Devart.Data.MailChimp
{
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpConnectionSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxBitmap(typeof(MailChimpConnection), "Images.MailChimpConnection.bmp")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [Designer("Devart.Data.MailChimp.Design.MailChimpConnectionDesigner, Devart.Data.MailChimp.Design")]
  [ResDescription("MailChimpConnection_Description")]
  public class MailChimpConnection : SqlShimConnection, System.Data.IDbConnection, IDisposable, ICloneable
  {
    #region Constructors

    public MailChimpConnection()
      : base(MailChimpConnectionFactory.SingletonInstance)
    {
    }

    public MailChimpConnection(string connectionString)
      : this()
    {
      ConnectionString = connectionString;
    }

    /// <summary>
    /// Copy constructor used by Clone; the base builds the new connection from the given one.
    /// </summary>
    internal MailChimpConnection(MailChimpConnection connection)
      : base(connection)
    {
    }

    #endregion

    #region Properties

    [Category("Data")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpConnectionStringEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [DefaultValue("")]
    [ResDescription("DbConnectionString_ConnectionString")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public new string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Setting the same string is ignored; a different one closes the connection before it is
        // stored, so no open session stays tied to the old settings.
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
      // Calling Open on an open connection returns quietly instead of reaching base.Open.
      if (State == System.Data.ConnectionState.Open)
      {
      }
      else
        base.Open();

    }

  public MailChimpConnection Clone()
    {
      return new MailChimpConnection(this);
    }

    #region ICloneable Members

    /// <summary>
    /// The ICloneable path returns the same typed copy as the public Clone.
    /// </summary>
    object System.ICloneable.Clone()
    {
      return Clone();
    }

    #endregion ICloneable Members

    public MailChimpCommand CreateCommand()
    {
      return (MailChimpCommand)CreateDbCommand();
    }

    protected override System.Data.Common.DbProviderFactory DbProviderFactory
    {
      get { return MailChimpProviderFactory.Instance; }
    }

    #endregion
  }
}

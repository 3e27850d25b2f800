/*
 * FreshBooksConnection is the public connection type. It hands the singleton
 * FreshBooksConnectionFactory to SqlShimConnection; that factory parses connection strings into
 * FreshBooks options and creates the FreshBooks service. Assigning a different connection string
 * closes the connection first. Open does nothing on an already open connection. Clone builds a new
 * instance through the internal copy constructor, and CreateCommand casts the base's command to
 * FreshBooksCommand.
 */
using System;
using System.Data;
using System.Security;
using System.ComponentModel;
using System.Drawing;
using Devart.Common;
using Devart.Data.Rest;
using Devart.Data;
using System.Data.Common;

namespace Devart.Data.FreshBooks
{
  /// <include file='Docs/FreshBooksConnection.xml' path='doc/class[@name="FreshBooksConnection"]/description/*'/>
  [ResDescription("FreshBooksConnection_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [Designer("Devart.Data.FreshBooks.Design.FreshBooksConnectionDesigner, Devart.Data.FreshBooks.Design")]
  [ToolboxItem(true)]
  [DesignerSerializer("Devart.Data.FreshBooks.Design.FreshBooksConnectionSerializer, Devart.Data.FreshBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxBitmap(typeof(FreshBooksConnection), "Images.FreshBooksConnection.bmp")]
  [DesignTimeVisible(true)]
  public class FreshBooksConnection : SqlShimConnection, IDbConnection, ICloneable
  {
    #region Constructors

    /// <include file='Docs/FreshBooksConnection.xml' path='doc/ctor[@name="FreshBooksConnection"]/*'/>
    public FreshBooksConnection()
      : base(FreshBooksConnectionFactory.SingletonInstance)
    {
    }

    /// <include file='Docs/FreshBooksConnection.xml' path='doc/ctor[@name="FreshBooksConnection_String"]/*'/>
    public FreshBooksConnection(string connectionString)
      : this()
    {
      // The string goes through the ConnectionString setter below, so its compare-and-close logic
      // applies to the first assignment as well.
      ConnectionString = connectionString;
    }

    /// <summary>
    /// This copy constructor is used by Clone; what is carried over from the source connection is
    /// decided by the base constructor.
    /// </summary>
    internal FreshBooksConnection(FreshBooksConnection connection)
      : base(connection)
    {
    }

    #endregion

    #region Properties

    /// <include file='Docs/FreshBooksConnection.xml' path='doc/prop[@name="ConnectionString"]/*'/>
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksConnectionStringEditor, Devart.Data.FreshBooks.Design",
        "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Data")]
    [ResDescription("DbConnectionString_ConnectionString")]
    [DefaultValue("")]
    public new string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Assigning the current string again is ignored, so a no-op assignment does not close an
        // open connection. A different string closes the connection before the new value is
        // stored, so the connection is never left open under settings it was not opened with.
        if (ConnectionString != value)
        {
          Close();
          base.ConnectionString = value;
        }
      }
    }

    #endregion

    #region Methods

    /// <include file='Docs/FreshBooksConnection.xml' path='doc/method[@name="Open"]/*'/>
    public override void Open()
    {
      // Calling Open while the connection is already open returns without reaching the base.
      if (State != ConnectionState.Open)
        base.Open();
    }

    /// <summary>
    /// Deep copy of current connection.
    /// </summary>
    /// <returns>Clone of connection.</returns>
    new public FreshBooksConnection Clone()
    {
      // This typed overload hides the base Clone, and ICloneable.Clone below forwards to it, so
      // both routes produce a new connection built by the copy constructor.
      return new FreshBooksConnection(this);
    }

    /// <summary>
    /// Creates a copy of the FreshBooksConnection as an object. 
    /// </summary>
    /// <returns>A copy of the FreshBooksConnection.</returns>
    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion

    // ------------------------------------------------------------------------   
    // CreateCommand
    // ------------------------------------------------------------------------   

    public new FreshBooksCommand CreateCommand()
    {
      // The cast relies on CreateDbCommand producing a FreshBooksCommand.
      return (FreshBooksCommand)CreateDbCommand();
    }

    protected override DbProviderFactory DbProviderFactory
    {
      
      // This is the same instance that FreshBooksConnectionFactory.ProviderFactory returns.
      get { return FreshBooksProviderFactory.Instance; }
    }

  }
}

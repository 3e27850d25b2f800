/*
 * Wraps a FreshBooks data connection as a designable ADO.NET component built on DataConnection,
 * created with the shared FreshBooksProvider instance. Changing the connection string closes the
 * connection before the new value is stored, Open does nothing when the connection is already
 * open, and Duplicate, which Clone also uses, builds a separate connection through the base copy
 * constructor.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

namespace Devart.Data.FreshBooks
{
	/// <summary>
	/// The designer, serializer and type converter are named by assembly-qualified strings, so they
	/// are resolved by name rather than by a compile-time reference.
	/// </summary>
	[ToolboxBitmap(typeof(FreshBooksConnection2), "Images.FreshBooksConnection.bmp")]
	[DesignerAttribute("Devart.Data.FreshBooks.Design.FreshBooksConnectionDesigner, Devart.Data.FreshBooks.Design")]
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	[DesignerSerializer("Devart.Data.FreshBooks.Design.FreshBooksConnectionSerializer, Devart.Data.FreshBooks.Design",
	  "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("FreshBooksConnection_Description")]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	internal class FreshBooksConnection2 : DataConnection, IDbConnection, System.ICloneable
  {
    #region Constructors

    /// <include file='CommonDocs/lib.xml' path='Component/Fields/Field[@name="ctor1"]/docs/*' />
    public FreshBooksConnection2()
      : base(FreshBooksProvider.Instance)
    {
    }

    /// <include file='CommonDocs/lib.xml' path='Component/Fields/Field[@name="ctor2"]/docs/*' />
    public FreshBooksConnection2(string connectionString)
      : this()
    {
      // Runs after this(), so the provider is already set, and it goes through the overriding
      // ConnectionString setter below.
      ConnectionString = connectionString;
    }

    // clone constructor
    internal FreshBooksConnection2(FreshBooksConnection2 connection)
      : base(connection)
    {
    }

    #endregion

    #region DbProviderFactory

    protected override DbProviderFactory DbProviderFactory
    {
      get { return FreshBooksProviderFactories.a; }
    }

    #endregion

    #region Properties

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [RefreshProperties(RefreshProperties.All)]
#pragma warning disable 0109
    new public string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Assigning the same string does nothing, so an open connection is not dropped; a
        // different string closes the connection first and then stores the value.
        if (base.ConnectionString != value)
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
      // A second Open on an open connection returns without reaching base.Open.
      if (State != ConnectionState.Open)
        base.Open();
    }

    public FreshBooksConnection2 Duplicate()
    {
      // The copy is a new connection object made by the copy constructor; ICloneable.Clone returns
      // the same kind of copy.
      return new FreshBooksConnection2(this);
    }

    object System.ICloneable.Clone()
    {
      return Duplicate();
    }

    /// <include file='CommonDocs/lib.xml' path='Component/Fields/Field[@name="CreateCommand3"]/docs/*' />
    public FreshBooksCommand CreateFreshBooksCommand()
    {
      // The cast throws InvalidCastException if CreateDbCommand returns any other command type.
      return (FreshBooksCommand)CreateDbCommand();
    }
    #endregion
  }
}

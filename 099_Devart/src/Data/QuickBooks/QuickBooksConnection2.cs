/*
 * Wraps the shared DataConnection base for QuickBooks, built on the QuickBooks connection factory.
 * Changing the connection string closes the connection first. Open does nothing when the
 * connection is already open. Clone builds a new instance through the base copy constructor.
 * Commands come from the base command creation and are cast to QuickBooksCommand.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.Common;
using Devart.SSIS.Attributes;

namespace Devart.Data.QuickBooks
{
  [ToolboxBitmap(typeof(QuickBooksConnection2), "Images.QuickBooksConnection.bmp")]
  [Designer("Devart.Data.QuickBooks.Design.QuickBooksConnectionDesigner, Devart.Data.QuickBooks.Design")]
  [DesignerSerializer("Devart.Data.QuickBooks.Design.QuickBooksConnectionSerializer, Devart.Data.QuickBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ResDescription("QuickBooksConnection_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  internal class QuickBooksConnection2 : DataConnection, IDbConnection, ICloneable
  {
    public QuickBooksConnection2() : base(QuickBooksConnectionFactory.Instance)
    {
    }
    public QuickBooksConnection2(string connectionString) : this()
    {
      base.ConnectionString = connectionString;
    }

    internal QuickBooksConnection2(QuickBooksConnection2 original) : base((DataConnection)original)
    {
    }

    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Assigning the same string leaves an open connection as it is; only a different value
        // closes it before the base stores the new one.
        if (base.ConnectionString != value)
        {
          Close();
          base.ConnectionString = value;
        }
      }
    }

    public override void Open()
    {
      if (State != ConnectionState.Open)
      {
        base.Open();
      }
    }

    public QuickBooksConnection2 Clone()
    {
      return new QuickBooksConnection2(this);
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    public QuickBooksCommand CreateQuickBooksCommand()
    {
      // Throws InvalidCastException if the base returns a command of another type.
      return ((QuickBooksCommand)base.CreateDbCommand());
    }

    override protected DbProviderFactory DbProviderFactory
    {
      get { return QuickBooksProviderFactory.Instance; }
    }
  }
}

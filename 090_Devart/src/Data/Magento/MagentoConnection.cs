/*
 * Wraps a connection whose provider-specific parts come from MagentoProviderInfo and
 * MagentoProviderFactory, adding a text-based accessor pair for the connection string, an Open
 * that tolerates repeated calls, and typed clone and command helpers. Changing the connection text
 * closes the connection before the new string is stored.
 */
using System;
using System.Resources;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Security;
using Devart.Common;

namespace Devart.Data.Magento
{
  /// <summary>
  ///  Represents a connection to a Magento service.
  /// </summary>
  [ToolboxBitmap(typeof(MagentoConnection), "Images.MagentoConnection.bmp")]
  [Designer("Devart.Data.Magento.Design.MagentoConnectionDesigner, Devart.Data.Magento.Design")]
  [DesignerSerializer("Devart.Data.Magento.Design.MagentoConnectionSerializer, Devart.Data.Magento.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ResDescription("MagentoConnection_Description")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  sealed class MagentoConnection : DataConnection, ICloneable
  {
    #region Constructors

    public MagentoConnection()
      : base(MagentoProviderInfo.Instance)
    {
    }

    public MagentoConnection(string connectionString)
      : this()
    {
      SetConnectionText(connectionString);
    }

    internal MagentoConnection(MagentoConnection connection)
      : base(connection)
    {
    }
    #endregion Constructors

    #region Methods
    public string GetConnectionText()
    {
      return base.ConnectionString;
    }

    public void SetConnectionText(string value)
    {
      // Equal text is a no-op, so an open connection stays open; otherwise the connection is
      // closed before the string is replaced.
      if (GetConnectionText() != value)
      {
        Close();
        base.ConnectionString = value;
      }
    }

    public override void Open()
    {
      // Calling Open on an already open connection returns without reaching the base.
      if (State != ConnectionState.Open)
      {
        base.Open();
      }
    }

    /// <summary>
    /// Returns an unopened copy of this connection.
    /// </summary>
    public MagentoConnection CloneConnection()
    {
      return new MagentoConnection(this);
    }

    #endregion Methods

    #region ICloneable methods
    object ICloneable.Clone()
    {
      return CloneConnection();
    }

    #endregion ICloneable methods
    public MagentoCommand CreateTypedCommand()
    {
      // The cast throws InvalidCastException if CreateDbCommand yields any other command type.
      return (MagentoCommand)CreateDbCommand();
    }

    /// <summary>
    /// Returns the shared factory instance instead of creating a factory for each connection.
    /// </summary>
    protected override DbProviderFactory DbProviderFactory
    {
      get { return MagentoProviderFactory.Instance; }
    }
  }
}

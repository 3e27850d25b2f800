/*
 * Provides the Bigcommerce command type on top of CommandBase. It keeps a typed parameter
 * collection that is created on first use and changes connection through SetConnection, which
 * unprepares parameters only on a real change. The shared reader and copy paths are cast to
 * Bigcommerce types. Stored procedure command types are rejected, and any failure that reaches
 * ConvertException surfaces as a BigcommerceException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using Devart.Data;
#pragma warning disable 1591

namespace Devart.Data.Bigcommerce
{

  [Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbCommand_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(BigcommerceCommand), "Images.BigcommerceCommand.bmp")]
  [Designer("Devart.Data.Bigcommerce.Design.BigcommerceCommandDesigner, Devart.Data.Bigcommerce.Design")]
  [DesignerSerializer("Devart.Data.Bigcommerce.Design.BigcommerceCommandSerializer, Devart.Data.Bigcommerce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class BigcommerceCommand : CommandBase
  {
    #region Initializing

    public BigcommerceCommand()
    {
    }

    public BigcommerceCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    public BigcommerceCommand(string commandText, BigcommerceConnection2 connection)
      : this()
    {
      CommandText = commandText;
      SetConnection(connection);
    }
    #endregion

    #region Properties

    public BigcommerceConnection2 GetConnection()
    {
      return (BigcommerceConnection2)DbConnection;
    }

    public void SetConnection(BigcommerceConnection2 value)
    {
      // Assigning the same connection again does nothing, so prepared parameter state survives;
      // only a different connection, including null, unprepares.
      if (DbConnection != value)
      {
        UnprepareParameters();
        DbConnection = value;
      }
    }

    private BigcommerceParameterCollection parameters = null;

    /// <summary>
    /// The collection is created on first request and then reused, so the command owns one
    /// collection for its lifetime; ClearParameters tests the field directly so that clearing never
    /// forces creation.
    /// </summary>
    public BigcommerceParameterCollection GetParameterCollection()
    {
      if (parameters == null)
        parameters = new BigcommerceParameterCollection(this);
      return parameters;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return GetParameterCollection();
      }
    }

    public BigcommerceParameter CreateBigcommerceParameter()
    {
      return new BigcommerceParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateBigcommerceParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    public BigcommerceDataReader ExecuteTypedReader()
    {
      return (BigcommerceDataReader)ExecuteReader(CommandBehavior.Default);
    }

    public BigcommerceDataReader ExecuteTypedReader(CommandBehavior behavior)
    {
      return (BigcommerceDataReader)ExecuteReader(behavior);
    }

    public override string CommandText
    {
      get { return base.CommandText; }
      set { base.CommandText = value; }
    }

    public override CommandType CommandType
    {
      get { return base.CommandType; }
      set
      {
        // Setting StoredProcedure throws NotSupportedException before the base value changes, so
        // the command keeps its previous type.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in Bigcommerce Server.");
        base.CommandType = value;
      }
    }

    public BigcommerceCommand CloneBigcommerceCommand()
    {
      return (BigcommerceCommand)CloneCommand();
    }

    protected override CommandBase CreateCopy()
    {
      BigcommerceCommand cmd = (BigcommerceCommand)base.CreateCopy();
      // Each parameter is cloned into the copy's own collection, so edits on the copy do not touch
      // this command's parameters; when no collection was ever created, none is made for the copy.
      if (parameters != null)
      {
        foreach (BigcommerceParameter param in GetParameterCollection())
          cmd.GetParameterCollection().Add(param.Clone());
      }

      return cmd;
    }

    #endregion

    #region Execute

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new BigcommerceDataReader(this, records, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      // A BigcommerceException passes through unchanged; any other exception is wrapped, keeping
      // its message and holding the original as the inner exception.
      if (exception is BigcommerceException)
        return (BigcommerceException)exception;
      else
        return new BigcommerceException(exception.Message, exception);
    }
    #endregion
  }
}

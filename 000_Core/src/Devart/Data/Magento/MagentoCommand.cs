// The Magento provider's command (090 MagentoConnection, MagentoDataAdapter, MagentoCommandBuilder, MagentoDataReader), on CommandBase as 080's BigcommerceCommand.
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using Devart.Data;
using Devart.Common.Devart.Data.SqlShim1319183;
#pragma warning disable 1591

namespace Devart.Data.Magento
{

  [LocalizedDescription("DbCommand_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(MagentoCommand), "Images.MagentoCommand.bmp")]
  [Designer("Devart.Data.Magento.Design.MagentoCommandDesigner, Devart.Data.Magento.Design")]
  [DesignerSerializer("Devart.Data.Magento.Design.MagentoCommandSerializer, Devart.Data.Magento.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class MagentoCommand : CommandBase
  {
    #region Initializing

    public MagentoCommand()
    {
    }

    public MagentoCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    public MagentoCommand(string commandText, MagentoConnection connection)
      : this()
    {
      CommandText = commandText;
      SetConnection(connection);
    }
    #endregion

    #region Properties

    public MagentoConnection GetConnection()
    {
      return (MagentoConnection)DbConnection;
    }

    public void SetConnection(MagentoConnection value)
    {
      // Swapping connections unprepares parameters first, so bindings prepared against the old
      // connection are not reused on the new one.
      if (DbConnection != value)
      {
        UnprepareParameters();
        DbConnection = value;
      }
    }

    private MagentoParameterCollection parameters = null;

    public MagentoParameterCollection GetParameterCollection()
    {
      if (parameters == null)
        parameters = new MagentoParameterCollection(this);
      return parameters;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return GetParameterCollection();
      }
    }

    public MagentoParameter CreateMagentoParameter()
    {
      return new MagentoParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateMagentoParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    public MagentoDataReader ExecuteTypedReader()
    {
      return (MagentoDataReader)ExecuteReader(CommandBehavior.Default);
    }

    public MagentoDataReader ExecuteTypedReader(CommandBehavior behavior)
    {
      return (MagentoDataReader)ExecuteReader(behavior);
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
        // Only StoredProcedure is refused; any other command type is passed through to the base
        // setter unchanged.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in Magento.");
        base.CommandType = value;
      }
    }

    public MagentoCommand CloneMagentoCommand()
    {
      return (MagentoCommand)CloneCommand();
    }

    /// <summary>
    /// The base copy carries text, connection and settings but no parameters, so each parameter is
    /// cloned here to keep the copy independent of this command.
    /// </summary>
    protected override CommandBase CreateCopy()
    {
      MagentoCommand cmd = (MagentoCommand)base.CreateCopy();
      // Checking the field rather than calling GetParameterCollection avoids creating an empty
      // collection on the source command just to copy it.
      if (parameters != null)
      {
        foreach (MagentoParameter param in GetParameterCollection())
          cmd.GetParameterCollection().Add(param.Clone());
      }

      return cmd;
    }

    #endregion

    #region Execute

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new MagentoDataReader(this, records, behavior);
    }

    /// <summary>
    /// Exceptions already of the provider type pass through as they are; anything else is wrapped
    /// with its message kept and the original as inner exception.
    /// </summary>
    protected override DbException ConvertException(Exception exception)
    {
      if (exception is MagentoException)
        return (MagentoException)exception;
      else
        return new MagentoException(exception.Message, exception);
    }
    #endregion
  }
}

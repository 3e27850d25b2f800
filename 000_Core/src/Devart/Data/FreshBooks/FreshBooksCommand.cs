// The FreshBooks provider's command (088 FreshBooksConnection2, FreshBooksDataAdapter, FreshBooksCommandBuilder), on CommandBase as 080's BigcommerceCommand.
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using Devart.Data;
#pragma warning disable 1591

namespace Devart.Data.FreshBooks
{

  [LocalizedDescription("DbCommand_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(FreshBooksCommand), "Images.FreshBooksCommand.bmp")]
  [Designer("Devart.Data.FreshBooks.Design.FreshBooksCommandDesigner, Devart.Data.FreshBooks.Design")]
  [DesignerSerializer("Devart.Data.FreshBooks.Design.FreshBooksCommandSerializer, Devart.Data.FreshBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class FreshBooksCommand : CommandBase
  {
    #region Initializing

    public FreshBooksCommand()
    {
    }

    public FreshBooksCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    public FreshBooksCommand(string commandText, FreshBooksConnection2 connection)
      : this()
    {
      CommandText = commandText;
      SetConnection(connection);
    }
    #endregion

    #region Properties

    public FreshBooksConnection2 GetConnection()
    {
      return (FreshBooksConnection2)DbConnection;
    }

    public void SetConnection(FreshBooksConnection2 value)
    {
      // Swapping connections unprepares parameters first, so bindings prepared against the old
      // connection are not reused on the new one.
      if (DbConnection != value)
      {
        UnprepareParameters();
        DbConnection = value;
      }
    }

    private FreshBooksParameterCollection parameters = null;

    public FreshBooksParameterCollection GetParameterCollection()
    {
      if (parameters == null)
        parameters = new FreshBooksParameterCollection(this);
      return parameters;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return GetParameterCollection();
      }
    }

    public FreshBooksParameter CreateFreshBooksParameter()
    {
      return new FreshBooksParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateFreshBooksParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    public FreshBooksDataReader ExecuteTypedReader()
    {
      return (FreshBooksDataReader)ExecuteReader(CommandBehavior.Default);
    }

    public FreshBooksDataReader ExecuteTypedReader(CommandBehavior behavior)
    {
      return (FreshBooksDataReader)ExecuteReader(behavior);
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
          throw new NotSupportedException("Stored procedures are not supported in FreshBooks.");
        base.CommandType = value;
      }
    }

    public FreshBooksCommand CloneFreshBooksCommand()
    {
      return (FreshBooksCommand)CloneCommand();
    }

    /// <summary>
    /// The base copy carries text, connection and settings but no parameters, so each parameter is
    /// cloned here to keep the copy independent of this command.
    /// </summary>
    protected override CommandBase CreateCopy()
    {
      FreshBooksCommand cmd = (FreshBooksCommand)base.CreateCopy();
      // Checking the field rather than calling GetParameterCollection avoids creating an empty
      // collection on the source command just to copy it.
      if (parameters != null)
      {
        foreach (FreshBooksParameter param in GetParameterCollection())
          cmd.GetParameterCollection().Add(param.Clone());
      }

      return cmd;
    }

    #endregion

    #region Execute

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new FreshBooksDataReader(this, records, behavior);
    }

    /// <summary>
    /// Exceptions already of the provider type pass through as they are; anything else is wrapped
    /// with its message kept and the original as inner exception.
    /// </summary>
    protected override DbException ConvertException(Exception exception)
    {
      if (exception is FreshBooksException)
        return (FreshBooksException)exception;
      else
        return new FreshBooksException(exception.Message, exception);
    }
    #endregion
  }
}

using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Security.Permissions;

using Devart.Common;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Represents a SQL statement to execute against Marketo.
  /// </summary>
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(MarketoCommand), "Images.MarketoCommand.bmp")]
  [Description("DbCommand_Description")]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.Marketo.Design.MarketoCommandSerializer, Devart.Data.Marketo.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.Marketo.Design.MarketoCommandDesigner, Devart.Data.Marketo.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  internal class MarketoCommand: CommandBase
  {
    private MarketoParameterCollection parameterCollection;

    /// <summary>
    /// Ctor.
    /// </summary>
    public MarketoCommand()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MarketoCommand"/> class with the text of the query.
    /// </summary>
    /// <param name="commandText">The text of the query.</param>
    public MarketoCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MarketoCommand"/> class with the text of the query and a <see cref="MarketoConnection"/>.
    /// </summary>
    /// <param name="commandText">The text of the query.</param>
    /// <param name="connection">A <see cref="MarketoConnection"/>.</param>
    public MarketoCommand(string commandText, MarketoConnection connection)
      : this()
    {
      CommandText = commandText;
      SetConnection(connection);
    }

    /// <summary>
    /// Gets the <see cref="MarketoConnection"/> object that represents a connection to Marketo.
    /// </summary>
    public MarketoConnection GetConnection()
    {
      return (MarketoConnection)DbConnection;
    }

    /// <summary>
    /// Sets the <see cref="MarketoConnection"/> object that represents a connection to Marketo.
    /// </summary>
    public void SetConnection(MarketoConnection value)
    {
      // Reference comparison, so assigning the same connection again does nothing. SetCommand runs
      // before the new connection is stored, and only when the connection really changes.
      if ((object)DbConnection != (object)value)
      {
        UnprepareParameters();
        DbConnection = value;
      }
    }

    /// <summary>
    /// Gets the collection of <see cref="MarketoParameter"/> objects.
    /// </summary>
    public MarketoParameterCollection GetParameterCollection()
    {
      // The collection is created on first access, so a command that never touches parameters
      // never allocates one. Code that only needs to know whether any exist should test the field
      // rather than call this getter.
      if (parameterCollection == null)
        parameterCollection = new MarketoParameterCollection(this);

      return parameterCollection;
    }

    /// <summary>
    /// Gets the <see cref="MarketoParameterCollection"/> objects.
    /// </summary>
    protected override DbParameterCollection DbParameterCollection
    {
      get { return GetParameterCollection(); }
    }

    /// <summary>
    /// Creates a <see cref="MarketoParameter"/> object.
    /// </summary>
    /// <returns>An <see cref="MarketoParameter"/> object.</returns>
    public new MarketoParameter CreateParameter()
    {
      return new MarketoParameter();
    }

    /// <summary>
    /// Creates a <see cref="DbParameter"/> object.
    /// </summary>
    /// <returns>A <see cref="DbParameter"/> object.</returns>
    protected override DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    /// <summary>
    /// Clears parameters.
    /// </summary>
    protected override void ClearParameters()
    {
      // When no collection was ever created there is nothing to clear, and calling the getter here
      // would allocate one needlessly.
      if (parameterCollection != null)
        parameterCollection.Clear();
    }

    /// <summary>
    /// Executes the command and builds a <see cref="MarketoDataReader2"/>.
    /// </summary>
    /// <returns>A <see cref="MarketoDataReader2"/> object.</returns>
    public MarketoDataReader2 ExecuteMarketoReader()
    {
      // The cast holds because CreateDataReader always builds a MarketoDataReader2 for this
      // command.
      return (MarketoDataReader2)ExecuteReader(CommandBehavior.Default);
    }

    /// <summary>
    /// Executes the command and builds a <see cref="MarketoDataReader2"/> using one of the <see cref="CommandBehavior"/> values.
    /// </summary>
    /// <param name="behavior">One of the <see cref="CommandBehavior"/> values.</param>
    /// <returns>A <see cref="MarketoDataReader2"/> object.</returns>
    public MarketoDataReader2 ExecuteMarketoReader(CommandBehavior behavior)
    {
      return (MarketoDataReader2)ExecuteReader(behavior);
    }

    /// <summary>
    /// Gets or sets the SQL statement to execute at the data source.
    /// </summary>
    public override string CommandText
    {
      set
      {
        base.CommandText = value;
      }
      get
      {
        return base.CommandText;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies how the CommandText property is to be interpreted.
    /// </summary>
    public override CommandType CommandType
    {
      set
      {
        // Stored procedures are rejected when the type is set, so a command can never hold
        // StoredProcedure. Text and TableDirect are passed through to the base class.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in Marketo.");

        base.CommandType = value;
      }
      get
      {
        return base.CommandType;
      }
    }

    /// <summary>
    /// Creates a copy of the current <see cref="MarketoCommand"/> object.
    /// </summary>
    /// <returns>A <see cref="MarketoCommand"/> object, which is a clone of the current instance.</returns>
    public MarketoCommand CloneCommand()
    {
      return (MarketoCommand)CloneCommand();
    }

    protected override CommandBase CreateCopy()
    {
      MarketoCommand command = (MarketoCommand)base.CreateCopy();

      // Each parameter is cloned into the copy's own collection, so the two commands never share
      // parameter objects. When the source never created a collection, the clone does not get one
      // either.
      if (this.parameterCollection != null)
        foreach (MarketoParameter parameter in this.GetParameterCollection())
          command.GetParameterCollection().Add(parameter.Clone());

      return command;
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader record, CommandBehavior behavior)
    {
      return new MarketoDataReader2(this, record, behavior);
    }

    protected override DbException ConvertException(Exception e)
    {
      // A MarketoException is returned as it is, so callers never get it double-wrapped. Any other
      // exception is wrapped with its message kept and the original attached as the inner
      // exception.
      MarketoException me = e as MarketoException;
      if (me != null)
        return me;

      return new MarketoException(e.Message, e);
    }
  }
}

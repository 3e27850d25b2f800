/*
 * Defines the MailChimp command type that a caller builds with command text and a
 * MailChimpConnection3, filling its parameter collection before executing. Execution goes through
 * the inherited CommandBase, which calls back into the overrides here. They create readers and
 * parameters, copy the command and convert exceptions. The parameter collection is created on
 * first use and owned by this command.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.Data;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.MailChimp
{
  [LocalizedDescription("DbCommand_Description")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.MailChimp.Design.MailChimpCommandDesigner, Devart.Data.MailChimp.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(MailChimpCommand), "Images.MailChimpCommand.bmp")]
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpCommandSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class MailChimpCommand : CommandBase
  {
    /// <summary>
    /// Stays null until GetParameterCollection is first called, so commands that never use
    /// parameters allocate no collection.
    /// </summary>
    private MailChimpParameterCollection parameters;

    public MailChimpCommand()
    {
    }

    public MailChimpCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    public MailChimpCommand(string commandText, MailChimpConnection3 connection)
      : this()
    {
      CommandText = commandText;
      // Goes through SetConnection rather than assigning DbConnection directly, so the unprepare
      // step applies here too.
      SetConnection(connection);
    }

    public MailChimpConnection3 GetConnection()
    {
      return (MailChimpConnection3)DbConnection;
    }

    public void SetConnection(MailChimpConnection3 connection)
    {
      // The casts to object force a reference comparison, so setting the same connection again
      // keeps the prepared parameters.
      if ((object)DbConnection != (object)connection)
      {
        // Parameters are unprepared before the switch because any preparation was done against the
        // previous connection.
        UnprepareParameters();
        DbConnection = connection;
      }
    }

    public MailChimpParameterCollection GetParameterCollection()
    {
      if (parameters == null)
        parameters = new MailChimpParameterCollection(this);
      return parameters;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return GetParameterCollection(); }
    }

    public MailChimpParameter NewParameter()
    {
      return new MailChimpParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return NewParameter();
    }

    protected override void ClearParameters()
    {
      // Checks the field instead of calling GetParameterCollection, so clearing never creates an
      // empty collection just to empty it.
      if (parameters != null)
        parameters.Clear();
    }

    /// <summary>
    /// The cast to MailChimpDataReader relies on CreateDataReader below always producing a MailChimpDataReader.
    /// </summary>
    public MailChimpDataReader OpenReader()
    {
      return (MailChimpDataReader)ExecuteReader(CommandBehavior.Default);
    }

    public MailChimpDataReader OpenReader(CommandBehavior behavior)
    {
      return (MailChimpDataReader)ExecuteReader(behavior);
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
        // Any other command type is passed to the base; StoredProcedure is rejected here with
        // NotSupportedException.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in MailChimp Server.");
        base.CommandType = value;
      }
    }

    public MailChimpCommand Copy()
    {
      return (MailChimpCommand)CloneCommand();
    }

    protected override CommandBase CreateCopy()
    {
      MailChimpCommand clone = (MailChimpCommand)base.CreateCopy();
      // Testing the field avoids creating an empty collection on the source command when it has no
      // parameters.
      if (parameters != null)
      {
        // Each parameter is added as a Clone to the copy's own collection, so the copy does not
        // hold the original's parameter objects.
        foreach (MailChimpParameter parameter in GetParameterCollection())
          clone.GetParameterCollection().Add(parameter.Clone());
      }
      return clone;
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader result, CommandBehavior behavior)
    {
      return new MailChimpDataReader(this, result, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      // A MailChimpException is returned unchanged, so it is not wrapped twice.
      if (exception is MailChimpException)
        return (MailChimpException)exception;
      // Other exceptions are wrapped with their message kept and the original attached as the
      // inner exception.
      return new MailChimpException(exception.Message, exception);
    }
  }
}

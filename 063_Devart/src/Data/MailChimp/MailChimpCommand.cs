/*
 * Adapts the generic shim command to MailChimp by narrowing its connection, parameter, reader and
 * clone members to MailChimp types. Parameters live in a collection created only on first use and
 * exposed to the base through DbParameterCollection. Execution runs in the base class, which gets
 * its reader from CreateReader and its provider exception from WrapException. Setting the command
 * type to stored procedure is refused.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;

using Devart.Common;
using Devart.Common.Design;
using Devart.Data.MailChimp.Design;

namespace Devart.Data.MailChimp
{
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpCommandSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [ToolboxBitmap(typeof(MailChimpCommand), "Images.MailChimpCommand.bmp")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [Designer("Devart.Data.MailChimp.Design.MailChimpCommandDesigner, Devart.Data.MailChimp.Design")]
  [ResDescription("DbCommand_Description")]
  public class MailChimpCommand : SqlShimCommand
  {
    /// <summary>
    /// Stays null until Parameters is first read, so ClearParameters and InternalClone can skip the
    /// work without creating an empty collection.
    /// </summary>
    private MailChimpParameterCollection parameters;

    #region Constructors

    public MailChimpCommand()
      : base()
    {
    }

    public MailChimpCommand(string commandText)
      : this()
    {
      // Runs after this() has finished building the base, so the text is stored on a fully built
      // command.
      CommandText = commandText;
    }

    public MailChimpCommand(string commandText, MailChimpConnection connection)
      : this()
    {
      CommandText = commandText;
      Connection = connection;
    }

    #endregion

    #region Properties

    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    [MergableProperty(false)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Editor("Devart.Data.MailChimp.Design.MailChimpConnectionEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Behavior")]
    [ResDescription("DbCommand_Connection")]
    public new MailChimpConnection Connection
    {
      // The base stores the connection untyped; a null connection comes back as null through this
      // cast.
      get { return (MailChimpConnection)DbConnection; }
      set
      {
        // Reassigning the same connection reference does nothing, so PropertyChanging fires only
        // when the connection really changes.
        if (DbConnection != value)
        {
          PropertyChanging();
          DbConnection = value;
        }
      }
    }

    [Category("Data")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [MergableProperty(false)]
    [ResDescription("DbCommand_Parameters")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandParametersEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new MailChimpParameterCollection Parameters
    {
      get
      {
        // The collection is tied to this command as its owner when it is created.
        if (parameters == null)
          parameters = new MailChimpParameterCollection(this);

        return parameters;
      }
    }

    protected override System.Data.Common.DbParameterCollection DbParameterCollection
    {
      // Makes the base class read and write the same lazily created collection that callers see
      // through Parameters.
      get { return Parameters; }
    }

    #endregion

    #region Methods

    public MailChimpParameter CreateParameter()
    {
      return new MailChimpParameter();
    }

    protected override System.Data.Common.DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    protected override void ClearParameters()
    {
      // If the collection was never created there is nothing to clear, and reading Parameters here
      // would create one needlessly.
      if (parameters != null)
        parameters.Clear();
    }

    public new MailChimpDataReader ExecuteReader()
    {
      // CreateReader below builds MailChimpDataReader instances, which is what this cast expects.
      return (MailChimpDataReader)base.ExecuteReader(CommandBehavior.Default);
    }

    public new MailChimpDataReader ExecuteReader(CommandBehavior behavior)
    {
      return (MailChimpDataReader)base.ExecuteReader(behavior);
    }

    #endregion

    #region MailChimpCommand Properties

    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandTextEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Data")]
    [ResDescription("DbCommand_CommandText")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public override string CommandText
    {
      get { return base.CommandText; }
      set { base.CommandText = value; }
    }

    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandTypeEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Data")]
    [ResDescription("DbCommand_CommandType")]
    [DefaultValue(CommandType.Text)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public override CommandType CommandType
    {
      get { return base.CommandType; }
      set
      {
        // The check runs before the base setter, so a refused value leaves the previous command
        // type in place; Text and any other value pass through.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in MailChimp Server.");

        base.CommandType = value;
      }
    }

    #endregion

    #region ICloneable Members

    public new MailChimpCommand Clone()
    {
      MailChimpCommand command = (MailChimpCommand)base.Clone();

      return command;
    }

    protected override SqlShimCommand InternalClone()
    {
      // Each parameter is cloned and added to the copy's own new collection, so changes to the
      // clone's parameters do not reach this command; an untouched source collection is not
      // created by the copy.
      MailChimpCommand command = (MailChimpCommand)base.InternalClone();

      if (parameters != null)
      {
        foreach (MailChimpParameter param in Parameters)
          command.Parameters.Add(param.Clone());
      }

      return command;
    }

    #endregion ICloneable Members

    internal override SqlShimDataReader CreateReader(IResultSet resultSet, CommandBehavior behaviour)
    {
      // The reader keeps a reference to this command together with the behavior passed to
      // ExecuteReader.
      return new MailChimpDataReader(this, resultSet, behaviour);
    }

    protected override System.Data.Common.DbException WrapException(Exception ex)
    {
      // An exception that is already a MailChimpException is returned unchanged; any other is
      // wrapped, keeping its message and setting it as the inner exception.
      if (ex is MailChimpException)
        return (MailChimpException)ex;
      else
        return new MailChimpException(ex.Message, ex);
    }
  }
}

/*
 * FreshBooksCommand is the public ADO.NET command for FreshBooks. It builds on SqlShimCommand and
 * re-exposes Connection, Parameters, ExecuteReader and Clone with FreshBooks types by casting what
 * the base returns. The parameter collection is created on first use, and the protected base
 * members for parameters read or clear that same field. During execution the base calls
 * CreateReader to wrap a result set in a FreshBooksDataReader and WrapException to turn failures
 * into FreshBooksException. Setting CommandType to StoredProcedure is refused.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.Common;
using Devart.Data.Rest;
using Devart.Data;

namespace Devart.Data.FreshBooks
{
  // Represents an SQL statement to execute against FreshBooks
  /// <include file='Docs/FreshBooksCommand.xml' path='doc/class[@name="FreshBooksCommand"]/description/*'/>
  [ToolboxItem(true)]
  [DesignerAttribute("Devart.Data.FreshBooks.Design.FreshBooksCommandDesigner, Devart.Data.FreshBooks.Design")]
  [ResDescription("DbCommand_Description")]
  [ToolboxBitmap(typeof(FreshBooksCommand), "Images.FreshBooksCommand.bmp")]
  [DesignTimeVisible(true)]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [DesignerSerializer("Devart.Data.FreshBooks.Design.FreshBooksCommandSerializer, Devart.Data.FreshBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public class FreshBooksCommand : SqlShimCommand
  {
    /// <include file='Docs/FreshBooksCommand.xml' path='doc/ctor[@name="FreshBooksCommand"]/*'/>
    public FreshBooksCommand()
      : base()
    {
    }
    
    /// <include file='Docs/FreshBooksCommand.xml' path='doc/ctor[@name="FreshBooksCommand_String"]/*'/>
    public FreshBooksCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/ctor[@name="FreshBooksCommand_String_FreshBooksConnection"]/*'/>
    public FreshBooksCommand(string commandText, FreshBooksConnection connection)
      : this()
    {
      CommandText = commandText;
      // The connection is assigned through the property, so the same-reference check and the
      // PropertyChanging call in its setter run here too.
      Connection = connection;
    }

    // --------------------------------------------------------------------------
    // Connection: System.Data.IDbCommand 
    // --------------------------------------------------------------------------

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/prop[@name="Connection"]/*'/>
    [RefreshProperties(RefreshProperties.Repaint)]
    [MergableProperty(false)]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksConnectionEditor, Devart.Data.FreshBooks.Design",
      "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Behavior")]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    [ResDescription("DbCommand_Connection")]
    public new FreshBooksConnection Connection
    {
      // The cast assumes the stored connection is a FreshBooksConnection or null; a null
      // connection comes back as null.
      get { return (FreshBooksConnection)DbConnection; }
      set
      {
        // The comparison is on references, through the object cast. Assigning the connection that
        // is already set does nothing, so PropertyChanging is called only when the connection
        // really changes.
        if ((object)DbConnection != value)
        {
          PropertyChanging();
          DbConnection = value;
        }
      }
    }

    // --------------------------------------------------------------------------
    // Parameters: System.Data.IDbCommand 
    // --------------------------------------------------------------------------

    private FreshBooksParameterCollection parameters;

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/prop[@name="Params"]/*'/>
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Data")]
    [ResDescription("DbCommand_Parameters")]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksCommandParametersEditor, Devart.Data.FreshBooks.Design",
        "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new FreshBooksParameterCollection Parameters
    {
      get
      {
        // The collection is created on first access with this command as its parent. A command
        // whose parameters are never touched keeps null here, which ClearParameters and
        // InternalClone check.
        if (parameters == null)
          parameters = new FreshBooksParameterCollection(this);

        return parameters;
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      // The base class's untyped parameter access goes to the same lazily created collection, so
      // both views share one list.
      get { return Parameters; }
    }

    public new FreshBooksParameter CreateParameter()
    {
      return new FreshBooksParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      // Base DbCommand.CreateParameter also yields a FreshBooksParameter through this override;
      // the new parameter is not added to the collection.
      return CreateParameter();
    }

    protected override void ClearParameters()
    {
      // The field is checked rather than the property, so clearing a command that never had
      // parameters does not create an empty collection.
      if (parameters != null)
        parameters.Clear();
    }

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/method[@name="ExecuteReader"]/*'/>
    public new FreshBooksDataReader ExecuteReader()
    {
      // The cast holds as long as the base builds its reader through CreateReader below, which
      // always returns a FreshBooksDataReader.
      return (FreshBooksDataReader)base.ExecuteReader(CommandBehavior.Default);
    }

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/method[@name="ExecuteReader_CB"]/*'/>
    public new FreshBooksDataReader ExecuteReader(CommandBehavior behavior)
    {
      return (FreshBooksDataReader)base.ExecuteReader(behavior);
    }

    // --------------------------------------------------------------------------
    // CommandText: System.Data.IDbCommand 
    // --------------------------------------------------------------------------

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/prop[@name="CommandText"]/*'/>
    [RefreshProperties(RefreshProperties.Repaint)]
    [DefaultValue("")]
    [ResDescription("DbCommand_CommandText")]
    [Category("Data")]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksCommandTextEditor, Devart.Data.FreshBooks.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public override string CommandText
    {
      get { return base.CommandText; }
      set { base.CommandText = value; }
    }

    // --------------------------------------------------------------------------
    // CommandType: System.Data.IDbCommand 
    // --------------------------------------------------------------------------

    /// <include file='Docs/FreshBooksCommand.xml' path='doc/prop[@name="CommandType"]/*'/>
    [RefreshProperties(RefreshProperties.Repaint)]
    [Category("Data")]
    [ResDescription("DbCommand_CommandType")]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksCommandTypeEditor, Devart.Data.FreshBooks.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [DefaultValue(CommandType.Text)]
    public override CommandType CommandType
    {
      get { return base.CommandType; }
      set
      {
        // Only StoredProcedure is refused; every other value is passed on to the base setter.
        if (value == CommandType.StoredProcedure)
          throw new NotSupportedException("Stored procedures are not supported in FreshBooks Server.");

        base.CommandType = value;
      }
    }

    // ----------------------------------------------------------------------
    // Clone
    // ----------------------------------------------------------------------

    /// <summary>
    /// Deep copy of current command.
    /// </summary>
    /// <returns>Clone of command.</returns>
    new public FreshBooksCommand Clone()
    {
      return (FreshBooksCommand)base.Clone();
    }

    protected override SqlShimCommand InternalClone()
    {
      // The base creates the copy, and the cast relies on it being a FreshBooksCommand.
      FreshBooksCommand result = (FreshBooksCommand)base.InternalClone();

      // Each parameter's Clone result is added to the copy's own collection, so the two commands
      // hold separate collections. When this command never created its collection, the copy gets
      // none either.
      if (parameters != null)
        foreach (FreshBooksParameter param in Parameters)
          result.Parameters.Add(param.Clone());

      return result;
    }

    // ----------------------------------------------------------------------
    // IDbCommand implementation
    // ----------------------------------------------------------------------

    internal override SqlShimDataReader CreateReader(IResultSet resultSet, CommandBehavior behaviour)
    {
      // The base execution path calls this with the result set it obtained; the reader gets this
      // command and the requested behavior.
      return new FreshBooksDataReader(this, resultSet, behaviour);
    }

    protected override DbException WrapException(Exception ex)
    {
      // An exception that is already a FreshBooksException is returned as it is, so it is not
      // wrapped twice. Any other exception is wrapped with its message kept and the original as
      // the inner exception.
      if (ex is FreshBooksException)
        return (FreshBooksException)ex;

      return new FreshBooksException(ex.Message, ex);
    }
  }
}

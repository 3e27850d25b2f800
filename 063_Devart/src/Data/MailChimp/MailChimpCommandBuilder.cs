using System;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using Devart.Common;
using MailChimp = Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Automatically generates <b>MailChimpCommand</b> objects for a <b>MailChimpDataAdapter</b> object based on a select command.
  /// </summary>
  [Designer("Devart.Data.MailChimp.Design.MailChimpCommandBuilderDesigner, Devart.Data.MailChimp.Design")]
  [ToolboxBitmap(typeof(MailChimpCommandBuilder), "Images.MailChimpCommandBuilder.bmp")]
  [bb("DbCommandBuilder_Description")]
  public class MailChimpCommandBuilder : SqlShimCommandBuilder
  {
    /// <summary>
    /// Instantiates a new instance of the <b>MailChimpCommandBuilder</b> class.
    /// </summary>
    public MailChimpCommandBuilder() : base() {
    }

    /// <summary>
    /// Instantiates a new instance of the <b>MailChimpCommandBuilder</b> class with a associated <see cref="MailChimpDataAdapter"/>.
    /// </summary>
    /// <param name="adapter">The <b>MailChimpDataAdapter</b> to associate with the builder.</param>
    public MailChimpCommandBuilder(MailChimpDataAdapter adapter) : this() {
      // Assigning through the property lets the base setter attach this builder to the adapter,
      // which in turn calls SetRowUpdatingHandler to hook the RowUpdating event.
      DataAdapter = adapter;
    }

    /// <summary>
    /// Populates the parameters of a specifies command object.
    /// </summary>
    /// <param name="command">The command to be filled with parameter information.</param>
    public static void DeriveParameters(MailChimpCommand command) {
      // Parameter discovery is left entirely to the shared base implementation; this overload only
      // narrows the accepted argument to a MailChimpCommand.
      SqlShimCommandBuilder.DeriveParameters(command);
    }

    // Commands
    /// <summary>
    /// Returns insert command for the associated data table.
    /// </summary>
    /// <returns>Insert command.</returns>
    public new MailChimpCommand GetInsertCommand() {
      // The cast assumes the base builder creates its commands through this provider's factory, so
      // the result is always a MailChimpCommand; any other command type would throw
      // InvalidCastException here.
      return (MailChimpCommand)base.GetInsertCommand();
    }

    /// <summary>
    /// Returns insert command for the associated data table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Insert command.</returns>
    public new MailChimpCommand GetInsertCommand(bool useColumnsForParameterNames) {
      // When useColumnsForParameterNames is true, the generated parameter names follow the column
      // names rather than positional placeholders.
      return (MailChimpCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns insert command for the associated data table using specified fields.
    /// </summary>
    /// <param name="fields">Fields that are to be used in the command.</param>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Insert command.</returns>
    public new MailChimpCommand GetInsertCommand(string[] fields, bool useColumnsForParameterNames) {
      // Only the listed fields take part in the generated insert; the cast to MailChimpCommand
      // relies on the same assumption as the other overloads.
      return (MailChimpCommand)base.GetInsertCommand(fields, useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns update command for the associated data table.
    /// </summary>
    /// <returns>Update command.</returns>
    public new MailChimpCommand GetUpdateCommand() {
      // Generated from the select command's schema, so the select command must be set before this
      // is called.
      return (MailChimpCommand)base.GetUpdateCommand();
    }

    /// <summary>
    /// Returns update command for the associated data table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Update command.</returns>
    public new MailChimpCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (MailChimpCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns update command for the associated data table using specified fields.
    /// </summary>
    /// <param name="fields">Fields that are to be used in the command.</param>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Update command.</returns>
    public new MailChimpCommand GetUpdateCommand(string[] fields, bool useColumnsForParameterNames) {
      // Limits the generated update to the given fields; SetAllValues still decides whether
      // unchanged columns among them are written.
      return (MailChimpCommand)base.GetUpdateCommand(fields, useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns delete command for the associated data table.
    /// </summary>
    /// <returns>Delete command.</returns>
    public new MailChimpCommand GetDeleteCommand() {
      return (MailChimpCommand)base.GetDeleteCommand();
    }

    /// <summary>
    /// Returns delete command for the associated data table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Delete command.</returns>
    public new MailChimpCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (MailChimpCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns Refresh Row command for the associated data table.
    /// </summary>
    /// <returns>Refresh Row command.</returns>
    /// <remarks>Use this method only on your own risk.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new MailChimpCommand GetRefreshCommand() {
      // Hidden from IntelliSense because row refresh is not part of the usual insert, update and
      // delete cycle.
      return (MailChimpCommand)base.GetRefreshCommand();
    }

    /// <summary>
    /// Returns Refresh Row command for the associated data table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Refresh Row command.</returns>
    /// <remarks>Use this method only on your own risk.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new MailChimpCommand GetRefreshCommand(bool useColumnsForParameterNames) {
      return (MailChimpCommand)base.GetRefreshCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns Refresh Row command for the associated data table using specified fields.
    /// </summary>
    /// <param name="fields">Fields that are to be used in the command.</param>
    /// <param name="useColumnsForParameterNames">The value indicates whether to use the column's values rather than parameter placeholders in the command string.</param>
    /// <returns>Refresh Row command.</returns>
    /// <remarks>Use this method only on your own risk.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new MailChimpCommand GetRefreshCommand(string[] fields, bool useColumnsForParameterNames) {
      // Refreshes only the given fields of the row after an update.
      return (MailChimpCommand)base.GetRefreshCommand(fields, useColumnsForParameterNames);
    }

    /// <summary>
    /// Gets or sets table for which the insert, update and delete commands are to be generated.
    /// </summary>
    [Editor("Devart.Common.Design.CommandBuilderUpdatingTableEditor, Devart.Data.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Update")]
    public new string UpdatingTable {
      get { return base.UpdatingTable; }
      set { base.UpdatingTable = value; }
    }

    /// <summary>
    /// Gets or sets list of fields to be updated.
    /// </summary>
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandBuilderUpdatingFieldsEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Update")]
    [bb("DbCommandBuilder_UpdatingFields")]
    [MergableProperty(false)]
    public override string UpdatingFields {
      // A null list stands for "no restriction" and is reported as an empty string, never as null.
      get {
        if (updatingFieldsList == null)
          return String.Empty;
        // Items are joined with ';', so a value such as "a; b" read back comes out in the form
        // SplitItems produced, not in the exact text that was set.
        return String.Join(";", updatingFieldsList);
      }
      set {
        // Comparing with the current joined text skips the schema refresh when an equal value is
        // assigned again.
        if (UpdatingFields != value) {
          // An empty value clears the list instead of storing an empty array, so the getter keeps
          // returning String.Empty.
          if (Utils.IsEmpty(value))
            updatingFieldsList = null;
          else
            updatingFieldsList = Utils.SplitItems(value, null);
          // The cached schema depends on the field list, so it is rebuilt after every real change.
          RefreshSchema();
        }
      }
    }

    /// <summary>
    /// Gets or sets list of key fields.
    /// </summary>
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandBuilderUpdatingFieldsEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Update")]
    public new string KeyFields {
      get { return base.KeyFields; }
      set { base.KeyFields = value; }
    }

    /// <summary>
    /// Gets or sets a value which indicates whether the update command should update all columns.
    /// Set to <b>true</b> to add all columns to the update command. Set to <b>false</b> to add only modified columns.
    /// </summary>
    [Category("Update")]
    public new bool SetAllValues {
      get { return base.SetAllValues; }
      set { base.SetAllValues = value; }
    }

    // Adapter
    /// <summary>
    /// Sets RowUpdating event handler.
    /// </summary>
    /// <param name="adapter">Data adpter.</param>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      // The base class calls this with the old adapter before detaching it and with the new one
      // after attaching it; comparing with the current DataAdapter tells which case applies, so
      // the handler is removed from the old adapter and added to the new one.
      if (adapter != null) {
        // The cast assumes only MailChimpDataAdapter instances are ever attached; any other
        // DbDataAdapter throws here.
        if (adapter == base.DataAdapter)
          ((MailChimpDataAdapter)adapter).RowUpdating -= RowUpdatingHandler;
        else
          ((MailChimpDataAdapter)adapter).RowUpdating += RowUpdatingHandler;
      }
    }

    /// <summary>
    /// Gets or sets a associated <see cref="MailChimpDataAdapter"/> object.
    /// </summary>
    [Category("Data")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpDataAdapterEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue(null)]
    [bb("DbCommandBuilder_DataAdapter")]
    public new MailChimpDataAdapter DataAdapter
    {
      // Returns null while no adapter is attached.
      get { return (MailChimpDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = value;}
    }
  }
}

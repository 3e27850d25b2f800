/*
 * Exposes a base quoted command builder as a Bigcommerce-specific one. Each Get*Command call
 * forwards to the base builder and casts the result to BigcommerceCommand. The quote prefix and
 * suffix, the excluded-column list and the update-all-values flag are exposed as explicit get/set
 * method pairs. Attaching a BigcommerceDataAdapter routes its row-updating event into the base
 * RowUpdatingHandler, so the builder can supply commands while the adapter saves rows.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Provides automatic SQL generation to the Bigcommerce.
  /// </summary>
  [Designer("Devart.Data.Bigcommerce.Design.BigcommerceCommandBuilderDesigner, Devart.Data.Bigcommerce.Design")]
  [ToolboxBitmap(typeof(BigcommerceCommandBuilder), "Images.BigcommerceCommandBuilder.bmp")]
  [LocalizedDescription("DbCommandBuilder_Description")]
  internal class BigcommerceCommandBuilder : QuotedCommandBuilderBase
  {
    /// <summary>
    /// Column names to leave out of generated commands; null means none are excluded, and the
    /// getter reports that as an empty string.
    /// </summary>
    private string[] excludedColumns;

    #region Constructors

    public BigcommerceCommandBuilder()
      : base()
    {
    }

    /// <summary>
    /// Assigning the adapter here goes through the DataAdapter property, which is how the
    /// row-updating handler gets attached.
    /// </summary>
    public BigcommerceCommandBuilder(BigcommerceDataAdapter adapter)
      : this()
    {
      SetDataAdapter(adapter);
    }

    #endregion

    #region IDbCommandBuilder Members

    /// <summary>
    /// Delegates entirely to the shared base routine, which resets the command's parameters.
    /// </summary>
    public static void DeriveParameters(BigcommerceCommand command)
    {
      QuotedCommandBuilderBase.RunWithParameterReset(command);
    }

    /// <summary>
    /// The base builds the command, and the cast assumes it produced a BigcommerceCommand; any
    /// other type raises InvalidCastException.
    /// </summary>
    public new BigcommerceCommand GetInsertCommand()
    {
      return (BigcommerceCommand)base.GetInsertCommand();
    }

    public new BigcommerceCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (BigcommerceCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    public new BigcommerceCommand GetInsertCommand(string[] primaryKeyColumns, bool mapColumnNames)
    {
      return (BigcommerceCommand)base.GetInsertCommand(primaryKeyColumns, mapColumnNames);
    }

    public new BigcommerceCommand GetUpdateCommand()
    {
      return (BigcommerceCommand)base.GetUpdateCommand();
    }

    public new BigcommerceCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (BigcommerceCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    public new BigcommerceCommand GetUpdateCommand(string[] primaryKeyColumns, bool mapColumnNames)
    {
      return (BigcommerceCommand)base.GetUpdateCommand(primaryKeyColumns, mapColumnNames);
    }

    public new BigcommerceCommand GetDeleteCommand()
    {
      return (BigcommerceCommand)base.GetDeleteCommand();
    }

    public new BigcommerceCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (BigcommerceCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Hidden from IntelliSense; returns the base builder's generated SELECT command under a
    /// Bigcommerce type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public BigcommerceCommand GetSourceCommand()
    {
      return (BigcommerceCommand)GetSelectCommand();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public BigcommerceCommand GetSourceCommand(bool useColumnsForParameterNames)
    {
      return (BigcommerceCommand)GetSelectCommand(useColumnsForParameterNames);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public new BigcommerceCommand GetDeleteCommand(string[] primaryKeyColumns, bool mapColumnNames)
    {
      return (BigcommerceCommand)base.GetDeleteCommand(primaryKeyColumns, mapColumnNames);
    }

    #endregion

    #region Properties

    public string GetQuotePrefix()
    {
      return QuotePrefix;
    }

    public void SetQuotePrefix(string value)
    {
      QuotePrefix = value;
    }

    /// <summary>
    /// Joins the stored names with ';', so a list of "a" and "b" reads back as "a;b".
    /// </summary>
    public string GetExcludedColumns()
    {
      if (excludedColumns == null)
        return string.Empty;
      return string.Join(";", excludedColumns);
    }

    public void SetExcludedColumns(string value)
    {
      // Compares against the joined form so that assigning the same text again skips the split and
      // the schema refresh.
      if (GetExcludedColumns() != value)
      {
        // Null or empty input clears the list rather than storing an empty array.
        if (ConnectionHelper.IsNullOrEmpty(value))
          excludedColumns = null;
        else
          excludedColumns = ConnectionHelper.Split(value, null);
        // Drops the cached schema so that the next generated command reflects the new exclusions.
        RefreshSchema();
      }
    }

    public string GetQuoteSuffix()
    {
      return QuoteSuffix;
    }

    public void SetQuoteSuffix(string value)
    {
      QuoteSuffix = value;
    }

    /// <summary>
    /// Maps onto the base SetAllValues flag under a different name.
    /// </summary>
    public bool GetUpdateAllValues()
    {
      return SetAllValues;
    }

    public void SetUpdateAllValues(bool value)
    {
      SetAllValues = value;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Removes the handler when the given adapter is the one currently held and adds it otherwise,
    /// so one method both detaches and attaches; a null adapter is ignored.
    /// </summary>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter != null)
      {
        // The cast assumes every adapter passed in is a BigcommerceDataAdapter.
        if (adapter == DataAdapter)
          ((BigcommerceDataAdapter)adapter).RemoveRowUpdatingHandler(new RequestEventHandler(OnRowUpdating));
        else
          ((BigcommerceDataAdapter)adapter).AddRowUpdatingHandler(new RequestEventHandler(OnRowUpdating));
      }
    }

    /// <summary>
    /// Adapts the adapter's event signature to the base builder's RowUpdatingHandler.
    /// </summary>
    private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }

    public BigcommerceDataAdapter GetDataAdapter()
    {
      return (BigcommerceDataAdapter)DataAdapter;
    }

    public void SetDataAdapter(BigcommerceDataAdapter adapter)
    {
      DataAdapter = adapter;
    }

    #endregion
  }
}

/*
 * Typed command builder for Magento data adapters: the Get…Command overloads return results cast
 * to MagentoCommand. Several properties expose inherited builder state under other names:
 * SettingsText is the quote prefix, DefaultSchema is the quote suffix and ApplyAllValues is the
 * SetAllValues flag. SetRowUpdatingHandler adds or removes this builder's RowUpdating handler on a
 * given adapter, and that handler forwards each event to the inherited RowUpdatingHandler.
 */
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1319183;

namespace Devart.Data.Magento
{
  [Designer("Devart.Data.Magento.Design.MagentoCommandBuilderDesigner, Devart.Data.Magento.Design")]
  [ToolboxBitmap(typeof(MagentoCommandBuilder), "Images.MagentoCommandBuilder.bmp")]
  [LocalizedDescription("DbCommandBuilder_Description")]
  internal class MagentoCommandBuilder : QuotedCommandBuilderBase
  {
    public MagentoCommandBuilder()
    {
    }

    public MagentoCommandBuilder(MagentoDataAdapter dataAdapter)
      : this()
    {
      this.AssociatedAdapter = dataAdapter;
    }

    public static void ApplyCommand(MagentoCommand command)
    {
      // Does no work of its own; the command is handed to the inherited RunWithParameterReset.
      QuotedCommandBuilderBase.RunWithParameterReset(command);
    }

    public MagentoCommand GetInsertCommand()
    {
      return (MagentoCommand) this.GetInsertCommand();
    }

    public MagentoCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetInsertCommand(useColumnsForParameterNames);
    }

    public MagentoCommand GetInsertCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetInsertCommand(columnNames, useColumnsForParameterNames);
    }

    public MagentoCommand GetUpdateCommand()
    {
      return (MagentoCommand) this.GetUpdateCommand();
    }

    public MagentoCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetUpdateCommand(useColumnsForParameterNames);
    }

    public MagentoCommand GetUpdateCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetUpdateCommand(columnNames, useColumnsForParameterNames);
    }

    public MagentoCommand GetDeleteCommand()
    {
      return (MagentoCommand) this.GetDeleteCommand();
    }

    public MagentoCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetDeleteCommand(useColumnsForParameterNames);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public MagentoCommand GetSelectCommand()
    {
      return (MagentoCommand) this.GetSelectCommand();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public MagentoCommand GetSelectCommand(bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetSelectCommand(useColumnsForParameterNames);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public MagentoCommand GetDeleteCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      return (MagentoCommand) this.GetDeleteCommand(columnNames, useColumnsForParameterNames);
    }

    public string SettingsText
    {
      get
      {
        return this.QuotePrefix;
      }
      set
      {
        this.QuotePrefix = value;
      }
    }

    public string ExcludedTables
    {
      get
      {
        // A null name list reads as the empty string. Assigning "" therefore matches and returns
        // early, while assigning null still clears the list and refreshes the schema.
        if (this.schemaPartNames == null)
          return string.Empty;
        // Names are joined with ';', so a list holding a and b reads back as a;b.
        return string.Join(";", this.schemaPartNames);
      }
      set
      {
        // Unchanged text skips both the split and the RefreshSchema call; any real change rebuilds
        // the name list and then refreshes the schema.
        if (this.ExcludedTables == value)
          return;
        if (string.IsNullOrEmpty(value))
          this.schemaPartNames = (string[]) null;
        else
          this.schemaPartNames = ConnectionHelper.Split(value, (char[]) null);
        this.RefreshSchema();
      }
    }

    public string DefaultSchema
    {
      get
      {
        return this.QuoteSuffix;
      }
      set
      {
        this.QuoteSuffix = value;
      }
    }

    public bool ApplyAllValues
    {
      get
      {
        return this.SetAllValues;
      }
      set
      {
        this.SetAllValues = value;
      }
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter == null)
        return;
      // The adapter that is the current DataAdapter has the handler removed, and any other adapter
      // has it added. The casts throw InvalidCastException for an adapter that is not a
      // MagentoDataAdapter.
      if (adapter == this.DataAdapter)
        ((MagentoDataAdapter) adapter).RowUpdating -= new MagentoRowUpdatingEventHandler(this.OnRowUpdating);
      else
        ((MagentoDataAdapter) adapter).RowUpdating += new MagentoRowUpdatingEventHandler(this.OnRowUpdating);
    }

    private void OnRowUpdating(object sender, MagentoRowUpdatingArgs e)
    {
      // Forwards the Magento event args unchanged to the inherited RowUpdatingHandler.
      RowUpdatingHandler(e);
    }

    public MagentoDataAdapter AssociatedAdapter
    {
      get
      {
        // The cast throws InvalidCastException if DataAdapter holds an adapter of another type;
        // null passes through as null.
        return (MagentoDataAdapter) this.DataAdapter;
      }
      set
      {
        this.DataAdapter = (DbDataAdapter) value;
      }
    }
  }
}

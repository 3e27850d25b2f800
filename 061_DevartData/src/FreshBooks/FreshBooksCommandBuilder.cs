/*
 * FreshBooksCommandBuilder puts a FreshBooks-typed surface over SqlShimCommandBuilder. It builds
 * no commands itself: each Get*Command method calls the base builder and casts the result to
 * FreshBooksCommand. The DataAdapter, UpdatingTable, KeyFields and SetAllValues properties pass
 * straight through to the base. UpdatingFields keeps the chosen field names as an array and shows
 * them as one ';'-joined string; changing it refreshes the schema. SetRowUpdatingHandler attaches
 * RowUpdatingHandler to a FreshBooksDataAdapter's RowUpdating event, or detaches it.
 */
using Devart.Common;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The FreshBooksCommandBuilder type provides the capability to automatically 
  /// generate a SQL calling semantics based on rows that are modified on a DataTable 
  /// through a DataAdapter. 
  /// </summary>
  [Designer("Devart.Data.FreshBooks.Design.FreshBooksCommandBuilderDesigner, Devart.Data.FreshBooks.Design")]
  [ToolboxBitmap(typeof(FreshBooksCommandBuilder), "Images.FreshBooksCommandBuilder.bmp")]
  [Description("DbCommandBuilder_Description")]
  public class FreshBooksCommandBuilder : SqlShimCommandBuilder
  {
    /// <summary>
    /// Initializes a new instance of the FreshBooksCommandBuilder class.
    /// </summary>
    public FreshBooksCommandBuilder() { }

    /// <summary>
    /// Initializes a new instance of the FreshBooksCommandBuilder class with 
    /// with the specified FreshBooksDataAdapter object specified.
    /// </summary>
    /// <param name="adapter">The FreshBooksDataAdapter to use.</param>
    public FreshBooksCommandBuilder(FreshBooksDataAdapter adapter) : this()
    {
      // Goes through the typed DataAdapter property, so the adapter reaches the base class as a
      // DbDataAdapter.
      DataAdapter = adapter;
    }

    /// <summary>
    /// Retrieves parameter information from the stored procedure specified in the 
    /// FreshBooksCommand and populates the Parameters collection of the specified 
    /// FreshBooksCommand object.
    /// </summary>
    /// <param name="command">The FreshBooksCommand referencing the stored procedure from which 
    /// the parameter information is to be derived. The derived parameters are added to the 
    /// Parameters collection of the FreshBooksCommand.</param>
    public static void DeriveParameters(FreshBooksCommand command)
    {
      // The cast copies nothing, so the parameters the base method derives end up in the same
      // command object the caller passed in.
      SqlShimCommandBuilder.DeriveParameters((SqlShimCommand) command);
    }

    /// <summary>
    /// These members are declared with new, so they hide the base methods and run only when called
    /// through a FreshBooksCommandBuilder reference. The explicit cast throws InvalidCastException
    /// if the base builds a command of another type, and a null result passes through as null.
    /// </summary>
    new public FreshBooksCommand GetInsertCommand()
    {
      return (FreshBooksCommand) base.GetInsertCommand();
    }

    new public FreshBooksCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetInsertCommand(useColumnsForParameterNames);
    }

    new public FreshBooksCommand GetInsertCommand(string[] fields, bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetInsertCommand(fields, useColumnsForParameterNames);
    }

    new public FreshBooksCommand GetUpdateCommand()
    {
      return (FreshBooksCommand) base.GetUpdateCommand();
    }

    new public FreshBooksCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetUpdateCommand(useColumnsForParameterNames);
    }

    new public FreshBooksCommand GetUpdateCommand(string[] fields, bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetUpdateCommand(fields, useColumnsForParameterNames);
    }

    new public FreshBooksCommand GetDeleteCommand()
    {
      return (FreshBooksCommand) base.GetDeleteCommand();
    }

    new public FreshBooksCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// EditorBrowsable(Never) hides the refresh-command methods from IntelliSense, but code can
    /// still call them.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    new public FreshBooksCommand GetRefreshCommand()
    {
      return (FreshBooksCommand) base.GetRefreshCommand();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    new public FreshBooksCommand GetRefreshCommand(bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetRefreshCommand(useColumnsForParameterNames);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    new public FreshBooksCommand GetRefreshCommand(string[] fields, bool useColumnsForParameterNames)
    {
      return (FreshBooksCommand) base.GetRefreshCommand(fields, useColumnsForParameterNames);
    }

    [Editor("Devart.Common.Design.CommandBuilderUpdatingTableEditor, Devart.Data.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Update")]
    new public string UpdatingTable
    {
      get
      {
        return base.UpdatingTable;
      }
      set
      {
        base.UpdatingTable = value;
      }
    }

    /// <summary>
    /// Unlike the properties around it, this one overrides rather than hides, so callers holding a
    /// base-typed reference also reach this getter and setter.
    /// </summary>
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksCommandBuilderUpdatingFieldsEditor, Devart.Data.FreshBooks.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Update")]
    [MergableProperty(false)]
    [Description("DbCommandBuilder_UpdatingFields")]
    public override string UpdatingFields
    {
      get
      {
        // With no list set, the result is an empty string rather than null; a list of "name" and
        // "email" reads back as "name;email".
        if (this.updatingFieldsList == null)
          return string.Empty;
        else
          return string.Join(";", this.updatingFieldsList);
      }
      set
      {
        // The new value is compared with the current joined string, so assigning an equal string
        // changes nothing and RefreshSchema is not called. An empty value, as judged by
        // Utils.IsEmpty, clears the list instead of splitting it.
        if (UpdatingFields != value)
        {
          if (Utils.IsEmpty(value))
            this.updatingFieldsList = (string[]) null;
          else
            this.updatingFieldsList = Utils.SplitItems(value, (char[]) null);
          this.RefreshSchema();
        }
      }
    }

    [Editor("Devart.Data.FreshBooks.Design.FreshBooksCommandBuilderUpdatingFieldsEditor, Devart.Data.FreshBooks.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Update")]
    new public string KeyFields
    {
      get
      {
        return base.KeyFields;
      }
      set
      {
        base.KeyFields = value;
      }
    }

    [Category("Update")]
    new public bool SetAllValues
    {
      get
      {
        return base.SetAllValues;
      }
      set
      {
        base.SetAllValues = value;
      }
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter != null)
      {
        // Passing the adapter that is currently assigned removes the handler, and any other
        // adapter gets it added. The cast throws if the adapter is not a FreshBooksDataAdapter.
        if (ReferenceEquals((object) adapter, (object) DataAdapter))
          ((FreshBooksDataAdapter) adapter).RowUpdating -= new FreshBooksRowUpdatingEventHandler(RowUpdatingHandler);
        else
          ((FreshBooksDataAdapter) adapter).RowUpdating += new FreshBooksRowUpdatingEventHandler(RowUpdatingHandler);
      }
    }

    [Category("Data")]
    [DefaultValue(null)]
    [Editor("Devart.Data.FreshBooks.Design.FreshBooksDataAdapterEditor, Devart.Data.FreshBooks.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Description("DbCommandBuilder_DataAdapter")]
    new public FreshBooksDataAdapter DataAdapter
    {
      get
      {
        return (FreshBooksDataAdapter) base.DataAdapter;
      }
      set
      {
        // Null is accepted and cast as null, matching the DefaultValue(null) attribute on this
        // property.
        base.DataAdapter = (DbDataAdapter) value;
      }
    }
  }
}

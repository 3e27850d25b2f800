using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
  /// <summary>
  /// Base class designated to work with parameters.
  /// </summary>
  public partial class ParametersControl : ScalableControl, IParametersControl, ICommandTarget
  {
    // Control columns
    protected const int colName = 0;
    /// <summary>
    /// These indexes must match the column order in CreateDataTable and the array from
    /// CreateParameterRow, because cells and columns are accessed by position.
    /// </summary>
    protected const int colType = 1;
    protected const int colDirection = 2;
    protected const int colParameter = 3;

    private const string ParamName = "Param";
    private const string ColumnSettingsKey = "ColumnSettings";

    /// <summary>
    /// Container for gridParameters control.
    /// </summary>
    protected CustomGridControl gridParameters;

    /// <summary>
    /// View for gridParameters control.
    /// </summary>
    protected CustomGridView viewParameters;

    // Control for parameters.    
    /// <summary>
    /// Table for gridParameters control.
    /// </summary>
    protected DataTable tableParameters;


    #region UI components

    /// <summary>
    /// Toolbars in control.
    /// </summary>
    protected Bar toolBar;

    // Toolbar Buttons.
    /// <summary>
    /// Toolbar button designated to add item to parameters.
    /// </summary>
    private BarButtonItem btAdd;

    /// <summary>
    /// Toolbar button designated to remove item from parameters.
    /// </summary>
    private BarButtonItem btRemove;

    /// <summary>
    /// Toolbar button designated to move upper item in parameters.
    /// </summary>
    private BarButtonItem btMoveUp;

    /// <summary>
    /// Toolbar button designated to move lower item in parameters.
    /// </summary>
    private BarButtonItem btMoveDown;

    /// <summary>
    /// Menu container for control.
    /// </summary>
    protected BarManager barManager;

    /// <summary>
    /// Manages visual style of control.
    /// </summary>
    private StyledBarAndDockingController barAndDockingController;

    /// <summary>
    /// Construct the upper border of control.
    /// </summary>
    private BarDockControl barDockControlTop;
    #endregion

    #region Editors
    /// <summary>
    /// Repository item designated to edit parameters name.
    /// </summary>
    private RepositoryItemTextEdit editorName;

    /// <summary>
    /// Repository item designated to edit parameters type.
    /// </summary>
    private RepositoryItemComboBox editorType;

    /// <summary>
    /// Repository item designated to edit parameters direction.
    /// </summary>
    private RepositoryItemImageComboBox editorDirection;
    #endregion

    /// <summary>
    /// Whether control has been modified or not.
    /// </summary>
    protected bool modified;

    /// <summary>
    /// Whether stored procedure supports default values or not.
    /// </summary>
    protected bool supportsDefaultValues;

    /// <summary>
    /// Ioc container for control. 
    /// </summary>
    protected IIocContainer iocContainer;

    /// <summary>
    /// Connection to database, where parameters are configured.
    /// </summary>
    protected IDbConnection connection;

    private bool editableCollection = true;
    private bool storedProcedure;
    private bool afterExecute;
    private bool debugMode;
    private string helpKeyword = string.Empty;

    /// <summary>
    /// Container for common moment that will be disposed with control.
    /// </summary>
    private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
    private CommandTargetHelper commandHelper;
    private Dictionary<string, int> columnWidths;

    private bool parametersEditing;

    /// <summary>
    /// Constructs ParametersControl.
    /// </summary>
    /// <param name="container">Container that hold control.</param>
    public ParametersControl(IIocContainer container)
    {
      iocContainer = container;
      // Must run before the toolbar setup and the EditableCollection assignment, since both use
      // the buttons and the view created here.
      InitializeComponent();

      InitializeToolbarButtons();
      this.Font = VisualStyleConstants.FontUI;

      modified = false;
      // The field starts as true, so this assignment does count as a change. It turns off the
      // new-item row and sets the toolbar state during construction.
      EditableCollection = false;

      // The helper must exist before any handlers are registered with it.
      commandHelper = new CommandTargetHelper();
      RegisterCommandHandlers("AddParameter",   "Document", addParameter_Invoke,  addParameter_Update);
      RegisterCommandHandlers("DeleteParameter","Document", deleteParameter_Invoke, deleteParameter_Update);
      RegisterCommandHandlers("MoveUpParameter","Document", moveUpParameter_Invoke, moveUpParameter_Update);
      RegisterCommandHandlers("MoveDownParameter","Document", moveDownParameter_Invoke, moveDownParameter_Update);
    }

    protected override void Dispose(bool disposing)
    {
      // components owns the grid editors added in InitializeGridEditors and the bar controller.
      if( disposing && components != null )
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Properties

    /// <summary>
    /// Returns whether control has been modified or not.
    /// </summary>
    public bool Modified
    {
      get { return modified; }
    }

    /// <summary>
    /// Returns whether Cancel button has been pressed or not.
    /// </summary>
    public bool CancelEdit
    {
      // True when focus in the parent form sits on a control named btCancel. This requires the
      // control to be on a form.
      get { return (base.ParentForm.ActiveControl != null && base.ParentForm.ActiveControl.Name == "btCancel"); }
    }

    /// <summary>
    /// Shows whether the debugger is active.
    /// </summary>
    public bool DebugMode
    {
      get { return debugMode; }
      set { debugMode = value; }
    }

    /// <summary>
    /// Connection to the database, to which editable parameters belong.
    /// </summary>
    public IDbConnection Connection
    {
      get { return connection; }
      set { connection = value; }
    }

    /// <summary>
    /// Determines whether the editor was called after the object execution.
    /// </summary>
    public bool AfterExecute
    {
      get { return afterExecute; }
      set { afterExecute = value; }
    }

    /// <summary>
    /// Keyword for Help.
    /// </summary>
    /// <value>String that identifies a topic for Help.</value>
    public string HelpKeyword
    {
      get { return helpKeyword; }
      set { helpKeyword = value; }
    }

    /// <summary>
    /// Index of selected parameter.
    /// </summary>
    public int SelectedParamIndex
    {
      get
      {
        // Gives -1 when no data row is focused, including when the new-item row (a negative
        // handle) has focus.
        if (viewParameters.FocusedRowHandle >= 0)
          return viewParameters.GetDataSourceRowIndex(viewParameters.FocusedRowHandle);
        else
          return -1;
      }
      set
      {
        viewParameters.ClearSelection();
        // Assigning -1 only clears the selection and leaves focus where it is.
        if (value != -1)
          viewParameters.FocusedRowHandle = viewParameters.GetRowHandle(value);
      }
    }

    /// <summary>
    /// Allows to add, remove and change order of parameters.
    /// </summary>
    public bool EditableCollection
    {
      get { return editableCollection; }
      set
      {
        // Only an actual change updates the new-item row and the buttons.
        if (editableCollection != value)
        {
          editableCollection = value;
          if (editableCollection)
            viewParameters.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
          else
            viewParameters.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
          UpdateButtons();
        }
      }
    }

    /// <summary>
    /// Shows whether to stored procedure editing is performed.
    /// </summary>
    public bool StoredProcedure
    {
      get { return storedProcedure; }
      set
      {
        storedProcedure = value;
        if(storedProcedure)
        {
          // Stored procedures never allow add or reorder. Removal is still allowed when default
          // values are supported, which matches CanRemoveParameter.
          EditableCollection = false;
          if(supportsDefaultValues)
            btRemove.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Returns and sets whether parameters in grid are available for modification or not.
    /// </summary>
    protected bool EnabledEditing
    {
      // No focused parameter counts as editable; otherwise only Input and InputOutput parameters
      // are.
      get { return SelectedParameter == null ||
        (SelectedParameter.Direction == ParameterDirection.Input || SelectedParameter.Direction == ParameterDirection.InputOutput); }
    }

    /// <summary>
    /// Returns current parameter object.
    /// </summary>
    private IDataParameter SelectedParameter
    {
      get
      {
        // The focused data row's hidden Parameter cell; null for the new-item row or when no row
        // is focused.
        if (viewParameters.FocusedRowHandle >= 0)
          return viewParameters.GetDataRow(viewParameters.FocusedRowHandle)[colParameter] as IDataParameter;
        else
          return null;
      }
    }

    #endregion

    #region Events
    /// <summary>
    /// Occurs when changing parameter.
    /// </summary>
    public event EventHandler ParameterChanged;
    #endregion

    /// <summary>
    /// Checks correctness of all parameter values and throws appropriate exceptions.
    /// </summary>
    /// <returns>True if parameter values are valid, or an exception otherwise.</returns>
    public virtual bool CheckParametersValid()
    {
      return true;
    }

    /// <summary>
    /// Gets parameter values
    /// </summary>
    /// <returns>List of data parameters.</returns>
    public IList<IDataParameter> GetParameters()
    {
      List<IDataParameter> list = new List<IDataParameter>();
      foreach (DataRow row in tableParameters.Rows)
        list.Add(row[colParameter] as IDataParameter);

      return list;
    }

    /// <summary>
    /// Initializes control with parameters.
    /// </summary>
    /// <param name="parameters">List of parameters</param>
    public virtual void FillControls(IList<IDataParameter> parameters)
    {
      if (tableParameters == null)
      {
        InitializeGridEditors();

        InitializeGridContent();
      }
      else
      {
        // Unhooked while clearing so the removed rows do not run GridValueChanged and set the
        // modified flag. The finally block re-attaches it even if Clear throws.
        viewParameters.CellValueChanged -= viewParameters_CellValueChanged;
        try
        {
          tableParameters.Clear();
        }
        finally
        {
          viewParameters.CellValueChanged += viewParameters_CellValueChanged;
        }
      }
      if (parameters.Count > 0)
      {
        int oldSelectedParamIndex = SelectedParamIndex;
        int newSelectedParamIndex = -1;

        viewParameters.BeginUpdate();
        try
        {
          for (int i = 0; i < parameters.Count; i++)
          {
            IDataParameter param = parameters[i];
            DataRow newRow = tableParameters.NewRow();
            newRow.ItemArray = CreateParameterRow(param);
            // Return values always go to the top of the table, so table order can differ from the
            // order of the input list.
            if (param.Direction == ParameterDirection.ReturnValue)
              tableParameters.Rows.InsertAt(newRow, 0);
            else
              tableParameters.Rows.Add(newRow);

            // Only the first qualifying parameter is chosen. After execution this is the first
            // Output, InputOutput or ReturnValue; otherwise it is the first Input or InputOutput.
            if (newSelectedParamIndex < 0)
            {
              if (AfterExecute)
              {
                if (param.Direction == ParameterDirection.Output ||
                    param.Direction == ParameterDirection.InputOutput ||
                    param.Direction == ParameterDirection.ReturnValue)
                  newSelectedParamIndex = i;
              }
              else
              {
                if (param.Direction == ParameterDirection.Input ||
                    param.Direction == ParameterDirection.InputOutput)
                  newSelectedParamIndex = i;
              }
            }
          }
        }
        finally
        {
          viewParameters.EndUpdate();
        }
        // A previous selection that still fits in the new table wins. Otherwise the
        // direction-based choice is used, and row 0 is the fallback when nothing qualified.
        if (oldSelectedParamIndex >= 0 && oldSelectedParamIndex < tableParameters.Rows.Count)
          newSelectedParamIndex = oldSelectedParamIndex;
        else if(newSelectedParamIndex < 0)
          newSelectedParamIndex = 0;

        SelectedParamIndex = newSelectedParamIndex;
      }
      UpdateButtons();
    }

    /// <summary>
    /// Causes changes to be written from grid to controls.
    /// </summary>
    /// <param name="causeValidation">true if validation should be performed; else false.</param>
    public virtual bool ApplyChanges(bool causeValidation)
    {
      if (causeValidation)
      {
        try
        {
          // With validation on, an editor value that cannot be posted makes the method return
          // false. The editor is hidden either way.
          viewParameters.PostEditor();
        }
        catch
        {
          return false;
        }
        finally
        {
          viewParameters.HideEditor();
        }
      }
      else
      {
        viewParameters.CloseEditor();
      }

      // Returns false and commits nothing when no change has been recorded since the last apply.
      if(!modified)
        return false;

      foreach (DataRow row in tableParameters.Rows)
        CommitChangesToParameter(row);

      // Every row is written back before the flag is cleared, so a failed commit leaves it set.
      modified = false;
      return true;
    }

    public virtual void SaveRegistryAdditionalInfo(RegistryKey key)
    {
      RegistryKey subkey = key.CreateSubKey(ColumnSettingsKey);
      try
      {
        // One value per column, named by FieldName; this includes the hidden Parameter column.
        foreach (GridColumn column in viewParameters.Columns)
          subkey.SetValue(column.FieldName, column.Width);
      }
      finally
      {
        subkey.Close();
      }
    } 
    
    /// <summary>
    /// Loads visual settings.
    /// </summary>
    public virtual void LoadRegistryAdditionalInfo(RegistryKey key)
    {
      // Reset even when the subkey is missing, so widths from an earlier load are not reapplied.
      // Only integer values are kept; anything else is skipped.
      columnWidths = new Dictionary<string, int>();
      RegistryKey subkey = key.OpenSubKey(ColumnSettingsKey);
      if (subkey == null)
        return;
      try
      {
        foreach (string fieldName in subkey.GetValueNames())
        {
          object store = subkey.GetValue(fieldName);
          if (store is int)
            columnWidths[fieldName] = (int)store;
        }
      }
      finally
      {
        subkey.Close();
      }
    }
    
    /// <summary>
    /// Create new row in parameters data table and fill it with parameter name, type and direction.
    /// </summary>
    /// <param name="parameter">Parameter.</param>
    /// <returns>Array object that helps to fill row by necessary data.</returns>
    protected virtual object[] CreateParameterRow(IDataParameter parameter)
    {
      // The order must follow colName, colType, colDirection, colParameter. The type is stored as
      // its text.
      return new object[] { parameter.ParameterName, GetDbType(parameter).ToString(), parameter.Direction, parameter };
    }

    /// <summary>
    /// Writes a parameter back into its grid row, as CreateParameterRow fills a new one.
    /// </summary>
    protected virtual void CommitChangesToDataRow(IDataParameter parameter, DataRow row)
    {
      row.ItemArray = CreateParameterRow(parameter);
    }

    /// <summary>
    /// Returns values enumeration of parameter type.
    /// </summary>
    /// <returns>The type of array.</returns>
    protected virtual Array GetDbTypeValues()
    {
      return Enum.GetValues(typeof(DbType));
    }

    /// <summary>
    /// Defines enumeration of parameter type.
    /// </summary>
    protected virtual Enum GetDbType(IDataParameter parameter)
    {
      return parameter.DbType;
    }

    /// <summary>
    /// Defines necessary type for parameter.
    /// </summary>
    /// <param name="parameter">Parameter for which type is specified.</param>
    /// <param name="dbType">Parameter type.</param>
    protected virtual void SetDbType(IDataParameter parameter, Enum dbType)
    {
      // The base class works with DbType; an override must agree with GetDbType and
      // GetDbTypeValues.
      parameter.DbType = (DbType)dbType;
    }

    /// <summary>
    /// Takes action when cell value is changed.
    /// </summary>
    protected virtual void ParameterDbTypeChanged(Enum dbType, int rowHandle)
    {
    }

    /// <summary>
    /// Initializes and configures all editors for grid.
    /// </summary>
    protected virtual void InitializeGridEditors()
    {
      editorName = new RepositoryItemTextEdit();
      editorType = new RepositoryItemComboBox();      
      editorDirection = new RepositoryItemImageComboBox();
      editorDirection.SmallImages = ServiceManager.Images.ImageList;
      editorDirection.TextEditStyle = TextEditStyles.HideTextEditor;
      editorDirection.Enter += editorDirection_Enter;
      editorDirection.PopupFormMinSize = new Size(95, 10);

      editorDirection.Items.Add(new ImageComboBoxItem(ParameterDirection.Input.ToString(),
        ParameterDirection.Input, ServiceManager.Images.GetImageIndex((int)ShellImageIndex.impInput, SkinColors.Pad)));
      editorDirection.Items.Add(new ImageComboBoxItem(ParameterDirection.InputOutput.ToString(),
        ParameterDirection.InputOutput, ServiceManager.Images.GetImageIndex((int)ShellImageIndex.impInputOutput, SkinColors.Pad)));
      editorDirection.Items.Add(new ImageComboBoxItem(ParameterDirection.Output.ToString(),
        ParameterDirection.Output, ServiceManager.Images.GetImageIndex((int)ShellImageIndex.impOutput, SkinColors.Pad)));
      editorDirection.Items.Add(new ImageComboBoxItem(ParameterDirection.ReturnValue.ToString(),
        ParameterDirection.ReturnValue, ServiceManager.Images.GetImageIndex((int)ShellImageIndex.impResultCheckboxChecked, SkinColors.Pad)));

      // Registered with components so they are disposed together with the control.
      components.Add(editorName);
      components.Add(editorType);
      components.Add(editorDirection);
    }

    private void editorDirection_Enter(object sender, EventArgs e)
    {
      OnDirectionEnter(sender);
    }

    /// <summary>
    /// Creates grid content, i.e. initializes data table with necessary fields.
    /// </summary>
    protected virtual void InitializeGridContent()
    {
      tableParameters = CreateDataTable();
      gridParameters.DataSource = tableParameters;
      // Columns are generated from the table, so the index constants below address them in table
      // order.
      viewParameters.PopulateColumns();

      viewParameters.Columns[colParameter].Visible = false;

      viewParameters.Columns[colName].Caption = ProviderSR.ParametersControls_ColumnName;
      viewParameters.Columns[colType].Caption = ProviderSR.ParametersControls_ColumnType;
      viewParameters.Columns[colDirection].Caption = ProviderSR.ParametersControls_ColumnDirection;

      viewParameters.Columns[colName].ColumnEdit = editorName;
      viewParameters.Columns[colType].ColumnEdit = editorType;
      viewParameters.Columns[colDirection].ColumnEdit = editorDirection;

      // Widths are applied only here, on the first FillControls, so LoadRegistryAdditionalInfo has
      // to run before that call to take effect.
      InitializeGridColumns(columnWidths);
    }

    /// <summary>
    /// Applies visual settings to columns.
    /// </summary>
    protected virtual void InitializeGridColumns(Dictionary<string, int> columnWidths)
    {
      if (columnWidths == null)
        return;
      foreach (string fieldName in columnWidths.Keys)
      {
        GridColumn column = viewParameters.Columns.ColumnByFieldName(fieldName);
        if (column != null)
          column.Width = columnWidths[fieldName];
      }
    }

    /// <summary>
    /// Creates data table for grid.
    /// </summary>    
    protected virtual DataTable CreateDataTable()
    {
      // Name and Type are untyped text columns. Direction holds an Enum and Parameter holds the
      // parameter object itself.
      return new DataTable
      {
        Columns = { 
          "Name", 
          "Type", 
          {"Direction", typeof(Enum)}, 
          {"Parameter", typeof(IDataParameter)}
        }
      };
    }

    /// <summary>
    /// Sets value for necessary cell in row with necessary data.
    /// </summary>
    /// <param name="rowHandle">Row handle.</param>
    /// <param name="columnIndex">Number of column where value will be specified.</param>
    /// <param name="value">Value to be specified.</param>
    protected void SetValueToRow(int rowHandle, int columnIndex, object value)
    {
      viewParameters.GetDataRow(rowHandle)[columnIndex] = value;
    }

    /// <summary>
    /// Gets grid row object by row index and column index.
    /// </summary>
    /// <param name="rowHandle">Row handle.</param>
    /// <param name="columnIndex">Column index.</param>
    /// <returns>Row object, idenitified by indexes.</returns>
    protected object GetValueFromRow(int rowHandle, int columnIndex)
    {
      DataRow dataRow = viewParameters.GetDataRow(rowHandle);
      if (dataRow != null)
        return dataRow[columnIndex];

      return null;
    }

    /// <summary>
    /// Specifies whether the specified editor is available for editing.
    /// </summary>
    /// <param name="rowHandle">Row handle.</param>
    /// <param name="columnIndex">Column index.</param>
    /// <returns>True, if cell editor is available for editing; else false.</returns>
    protected virtual bool IsEditorEnabled(int rowHandle, int columnIndex)
    {
      return columnIndex != colName || EditableCollection;
    }

    /// <summary>
    /// Creates parameter object. Used for Output and InputOutput parameters when IDataParameter.Value is needed.
    /// </summary>
    /// <returns>Data parameter object.</returns>
    protected virtual IDataParameter CreateParameter()
    {
      return null;
    }

    /// <summary>
    /// Changes modified flag. Updates control data (parameters).
    /// </summary>
    protected virtual void GridValueChanged(GridColumn column, int rowHandle)
    {
      // Set before the commit attempt, so the flag stays set even when the commit fails with a
      // FormatException.
      modified = true;
      if(column.AbsoluteIndex == colType ||
        column.AbsoluteIndex == colDirection)
      {
        Enum dbType = ParseDbType(GetValueFromRow(rowHandle, colParameter) as IDataParameter, GetValueFromRow(rowHandle, colType));
        if(dbType != null)
          ParameterDbTypeChanged(dbType, rowHandle);
      }
      // Editing the new-item row first commits it into the table. The focused handle changes when
      // that happens, so it is read again before the row is fetched.
      if (rowHandle == viewParameters.FocusedRowHandle &&
        viewParameters.IsNewItemRow(viewParameters.FocusedRowHandle))
      {
        viewParameters.UpdateCurrentRow();
        rowHandle = viewParameters.FocusedRowHandle;
      }
      try
      {
        CommitChangesToParameter(viewParameters.GetDataRow(rowHandle));
      }
      catch(System.FormatException ex)
      {
        ServiceManager.Messages.ShowError(this, ex);
        return;
      }
      
      OnParameterChanged();
    }

    /// <summary>
    /// Gives error message, if necessary parameter name already exists.
    /// </summary>
    /// <param name="newParamName">Parameter name to be checked.</param>
    /// <param name="exceptParameterIndex">Index of parameter object that should not be checked.</param>
    private void CheckParameterExists(string newParamName, int exceptParameterIndex)
    {
      for (int i = 0; i < tableParameters.Rows.Count; i++)
      {
        if (i == exceptParameterIndex)
          continue;

        // The comparison is case-sensitive and skips the row being edited, so re-entering a row's
        // own name passes.
        if (((IDataParameter)tableParameters.Rows[i][colParameter]).ParameterName == newParamName)
          throw new MessageException(String.Format(SR.ParameterExists, newParamName));
      }
    }

    /// <summary>
    /// Saves modified parameters.
    /// </summary>
    protected virtual IDataParameter CommitChangesToParameter(DataRow gridRow)
    {
      IDataParameter param = gridRow[colParameter] as IDataParameter;
      param.ParameterName = (string)gridRow[colName];
      SetDbType(param, ParseDbType(param, gridRow[colType]));
      param.Direction = (ParameterDirection)gridRow[colDirection];
      return param;
    }

    protected virtual void OnDirectionEnter(object sender)
    {
    }

    /// <summary>
    /// The type of a grid cell as the enumeration used by the parameter: a cell holding the value
    /// itself answers it, one holding its name is parsed, and any other text answers null.
    /// </summary>
    private Enum ParseDbType(IDataParameter parameter, object typeValue)
    {
      Enum dbType = typeValue as Enum;
      if (dbType != null || parameter == null || !(typeValue is string))
        return dbType;
      Type enumType = GetDbType(parameter).GetType();
      return Enum.IsDefined(enumType, typeValue) ? (Enum)Enum.Parse(enumType, (string)typeValue) : null;
    }

    /// <summary>
    /// Determines whether to move up is possible or not.
    /// </summary>
    /// <param name="index"></param>
    /// <returns>true, if movement is possible; else false.</returns>
    protected virtual bool CanMoveUp(int index)
    {
      return EditableCollection  && index > 0;
    }

    /// <summary>
    /// Determines whether to move down is possible or not.
    /// </summary>
    /// <param name="index"></param>
    /// <returns>true, if movement is possible; else false.</returns>
    protected virtual bool CanMoveDown(int index)
    {
      // RowCount - 2 rather than - 1 leaves room for the new-item row that EditableCollection
      // places at the bottom. With 3 parameters plus that row, RowCount is 4, so only indexes 0
      // and 1 can move down.
      return EditableCollection && index >= 0 && index < viewParameters.RowCount - 2;
    }

    /// <summary>
    /// Determines whether parameter could be removed.
    /// </summary>
    /// <param name="index"></param>
    /// <returns>true, if parameter could be removed; else false.</returns>
    protected virtual bool CanRemoveParameter(int index)
    {
      return (EditableCollection || (StoredProcedure && supportsDefaultValues)) && index >= 0;
    }

    /// <summary>
    /// Update button availability in toolbar.
    /// </summary>
    private void UpdateButtons()
    {
      int index = viewParameters.GetDataSourceRowIndex(viewParameters.FocusedRowHandle);
      // Move and remove are disabled on the new-item row; add depends only on EditableCollection.
      bool isNewRow = (viewParameters.FocusedRowHandle == GridControl.NewItemRowHandle);
      btAdd.Enabled = EditableCollection;
      btMoveUp.Enabled = !isNewRow && CanMoveUp(index);
      btMoveDown.Enabled = !isNewRow && CanMoveDown(index);
      btRemove.Enabled = !isNewRow && CanRemoveParameter(index);
    }

    /// <summary>
    /// Gets default parameter name (e.g. for creation new parameter).
    /// </summary>
    /// <returns>Default name string</returns>
    private string GetDefaultParameterName()
    {
      bool exists;
      int newParamIndex = 1;
      do
      {
        exists = false;
        foreach (DataRow row in tableParameters.Rows)
        {
          // The comparison ignores case, and the scan restarts after each hit. If Param1 and
          // param2 exist, the result is Param3.
          if (String.Compare(((IDataParameter)row[colParameter]).ParameterName, ParamName + newParamIndex.ToString(), true) == 0)
          {
            exists = true;
            newParamIndex++;
            break;
          }
        }
      }
      while (exists);

      return ParamName + newParamIndex.ToString();
    }

    /// <summary>
    /// Called in appropriate situations. Evokes "ParameterChanged" event if necessary.
    /// </summary>
    private void OnParameterChanged()
    {
      if (ParameterChanged != null)
        ParameterChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Initialize control's toolbar.
    /// </summary>
    private void InitializeToolbarButtons()
    {
      // Without an image repository the buttons get no caption, hint or image from the commands.
      if (!ServiceManager.IsServiceRegistered<IImageRepository>())
        return;

      barManager.Images = ServiceManager.Images.ImageList;

      InitializeToolBarButtonFromCommand(btAdd, "AddParameter", "Document");
      InitializeToolBarButtonFromCommand(btRemove, "DeleteParameter", "Document");
      InitializeToolBarButtonFromCommand(btMoveUp, "MoveUpParameter", "Document");
      // The shortcut text added to the hint must match the keys handled in viewParameters_KeyDown.
      btMoveUp.Hint += " (Ctrl+Up)";
      InitializeToolBarButtonFromCommand(btMoveDown, "MoveDownParameter", "Document");
      btMoveDown.Hint += " (Ctrl+Down)";
    }

    /// <summary>
    /// Creates Toolbar buttons for control.
    /// </summary>
    /// <param name="button">Toolbar button.</param>
    /// <param name="commandName">Name of command that corresponds the toolbar button.</param>
    /// <param name="commandGroup">Command group that corresponds the toolbar button.</param>
    private static void InitializeToolBarButtonFromCommand(BarButtonItem button, string commandName, string commandGroup)
    {
      ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
      if (command != null)
      {
        button.Caption = command.Text;
        button.Hint = command.ToolTip;
        button.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
      }
    }

    /// <summary>
    /// Adds parameter.
    /// </summary>
    private void AddParameter()
    {
      // An editor value that fails validation stops the add and stays in the cell.
      if (!viewParameters.PostEditor())
        return;
      // A pending new-item row is committed first, so it is not lost when a row is added
      // programmatically.
      if (viewParameters.FocusedRowHandle == GridControl.NewItemRowHandle)
        viewParameters.UpdateCurrentRow();

      // Derived classes must return a real parameter here, because the base implementation returns
      // null.
      IDataParameter param = CreateParameter();
      param.ParameterName = GetDefaultParameterName();

      tableParameters.Rows.Add(CreateParameterRow(param));
      // The added row is always last in the table, and the name cell opens for editing at once.
      viewParameters.FocusedRowHandle = viewParameters.GetRowHandle(tableParameters.Rows.Count - 1);
      viewParameters.FocusedColumn = viewParameters.Columns[colName];
      viewParameters.ShowEditor();

      modified = true;
      ApplyChanges(true);
      OnParameterChanged();
    }

    /// <summary>
    /// Deletes parameter.
    /// </summary>
    private void DeleteParameter()
    {
      int index = SelectedParamIndex;
      viewParameters.BeginDataUpdate();
      try
      {
        tableParameters.Rows.RemoveAt(index);
      }
      finally
      {
        viewParameters.EndDataUpdate();
      }

      // After deleting the last row, the previous row is selected. With 3 rows, deleting index 2
      // selects index 1. Deleting the only row gives -1, which just clears the selection.
      if (index == tableParameters.Rows.Count)
        SelectedParamIndex = index - 1;
      else
        SelectedParamIndex = index;

      modified = true;
      UpdateButtons();
      ApplyChanges(true);
      OnParameterChanged();
    }

    /// <summary>
    /// Changes parameter position in list.
    /// </summary>
    /// <param name="down">Defines moving direction. True means move down; else moving up.</param>
    private void MoveParameter(bool down)
    {
      // An editor value that fails validation cancels the move.
      if (!viewParameters.PostEditor())
        return;

      int index = viewParameters.GetDataSourceRowIndex(viewParameters.FocusedRowHandle);
      viewParameters.BeginDataUpdate();
      viewParameters.BeginUpdate();
      try
      {
        DataRow currRow = tableParameters.Rows[index];
        DataRow newRow = tableParameters.NewRow();
        newRow.ItemArray = currRow.ItemArray;
        tableParameters.Rows.RemoveAt(index);
        tableParameters.Rows.InsertAt(newRow, index + (down ? 1 : -1));
      }
      finally
      {
        viewParameters.EndUpdate();
        viewParameters.EndDataUpdate();
      }
      // Follows the row to its new position, using the same offset as the insert.
      SelectedParamIndex = index + (down ? 1 : -1);

      modified = true;
      ApplyChanges(true);
      OnParameterChanged();
    }

    /// <summary>
    /// Shows popup menu.
    /// </summary>
    /// <param name="position">Position of popup menu.</param>
    private void ShowPopupMenu(Point position)
    {
      ServiceManager.CommandBars["Parameters"].ShowPopup(position, this);
    }

    private void InitializeComponent()
    {
      this.gridParameters = new Devart.Shell.Controls.CustomGridControl();
      this.viewParameters = new Devart.Shell.Controls.CustomGridView();
      this.toolBar = new DevExpress.XtraBars.Bar();
      this.btAdd = new DevExpress.XtraBars.BarButtonItem();
      this.btRemove = new DevExpress.XtraBars.BarButtonItem();
      this.btMoveUp = new DevExpress.XtraBars.BarButtonItem();
      this.btMoveDown = new DevExpress.XtraBars.BarButtonItem();
      this.barManager = new DevExpress.XtraBars.BarManager();
      this.toolBar = new DevExpress.XtraBars.Bar();
      this.barAndDockingController = new Devart.Shell.Controls.StyledBarAndDockingController(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.viewParameters)).BeginInit();
      this.SuspendLayout();
      // 
      // barManager
      // 
      this.barManager.AllowQuickCustomization = false;
      this.barManager.AllowCustomization = false;
      this.barManager.AllowShowToolbarsPopup = false;
      this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
      this.barManager.Controller = this.barAndDockingController;
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btAdd,
            this.btRemove,
            this.btMoveUp,
            this.btMoveDown});
      this.barManager.MaxItemId = 7;
      this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
      this.barManager.ShowScreenTipsInToolbars = true;
      // 
      // toolBar
      // 
      this.toolBar.BarName = "toolBar";
      this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
      this.toolBar.DockCol = 0;
      this.toolBar.DockRow = 0;
      this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btAdd),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRemove),
            new DevExpress.XtraBars.LinkPersistInfo(this.btMoveUp, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btMoveDown)});
      this.toolBar.OptionsBar.AllowQuickCustomization = false;
      this.toolBar.OptionsBar.DisableClose = true;
      this.toolBar.OptionsBar.DisableCustomization = true;
      this.toolBar.OptionsBar.DrawDragBorder = false;
      this.toolBar.OptionsBar.UseWholeRow = true;
      // 
      // gridParameters
      // 
      this.gridParameters.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridParameters.MainView = this.viewParameters;
      this.gridParameters.Name = "gridParameters";
      this.gridParameters.Location = new System.Drawing.Point(0, 24);
      this.gridParameters.Size = new System.Drawing.Size(496, 191);
      this.gridParameters.TabIndex = 0;
      this.gridParameters.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridParameters_MouseUp);
      this.gridParameters.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridParameters_KeyUp);
      // 
      // viewParameters
      // 
      this.viewParameters.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
      this.viewParameters.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.viewParameters.OptionsSelection.EnableAppearanceFocusedCell = true;
      this.viewParameters.OptionsSelection.InvertSelection = true;
      this.viewParameters.OptionsSelection.MultiSelect = false;
      this.viewParameters.GridControl = this.gridParameters;
      this.viewParameters.Name = "viewParameters";
      this.viewParameters.RowHeight = 20;
      this.viewParameters.OptionsBehavior.Editable = true;
      this.viewParameters.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Default;
      this.viewParameters.OptionsCustomization.AllowFilter = false;
      this.viewParameters.OptionsCustomization.AllowGroup = false;
      this.viewParameters.OptionsCustomization.AllowSort = false;
      this.viewParameters.OptionsMenu.EnableColumnMenu = false;
      this.viewParameters.OptionsMenu.EnableFooterMenu = false;
      this.viewParameters.OptionsMenu.EnableGroupPanelMenu = false;
      this.viewParameters.OptionsView.RowAutoHeight = true;
      this.viewParameters.OptionsView.ShowGroupPanel = false;
      this.viewParameters.OptionsView.ShowIndicator = false;
      this.viewParameters.OptionsHint.ShowCellHints = true;
      this.viewParameters.OptionsNavigation.AutoMoveRowFocus = true;
      this.viewParameters.OptionsNavigation.UseTabKey = false;
      this.viewParameters.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
      this.viewParameters.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewParameters_FocusedRowChanged);
      this.viewParameters.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.viewParameters_CustomDrawCell);
      this.viewParameters.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.viewParameters_ValidatingEditor);
      this.viewParameters.InvalidValueException += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.viewParameters_InvalidValueException);
      this.viewParameters.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewParameters_CellValueChanged);
      this.viewParameters.ShownEditor += new System.EventHandler(this.viewParameters_ShownEditor);
      this.viewParameters.KeyUp += new System.Windows.Forms.KeyEventHandler(this.viewParameters_KeyUp);
      this.viewParameters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.viewParameters_KeyDown);
      this.viewParameters.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.viewParameters_ValidateRow);
      this.viewParameters.RowCountChanged += new System.EventHandler(this.viewParameters_RowCountChanged);
      // 
      // btAdd
      // 
      this.btAdd.Id = 1;
      this.btAdd.Name = "btAdd";
      this.btAdd.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btAdd.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btAdd_Click);
      // 
      // btRemove
      // 
      this.btRemove.Id = 2;
      this.btRemove.Name = "btRemove";
      this.btRemove.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btRemove.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRemove_Click);
      // 
      // btMoveUp
      // 
      this.btMoveUp.Id = 3;
      this.btMoveUp.Name = "btMoveUp";
      this.btMoveUp.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btMoveUp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btMoveUp_Click);
      // 
      // btMoveDown
      // 
      this.btMoveDown.Id = 4;
      this.btMoveDown.Name = "btMoveDown";
      this.btMoveDown.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      this.btMoveDown.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btMoveDown_Click);
      // 
      // ParametersControl
      // 
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.gridParameters});
      this.Name = "ParametersControl";
      this.Size = new System.Drawing.Size(481, 228);
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.viewParameters)).EndInit();
      this.ResumeLayout(false);

    }

    #region Event Handlers

    private void gridParameters_KeyUp(object sender, KeyEventArgs e)
    {
      // The menu key has no mouse position, so the menu opens at the grid's top-left corner.
      if (e.KeyCode == Keys.Apps &&   // context menu key
        EditableCollection)
        ShowPopupMenu(this.gridParameters.PointToScreen(Point.Empty));
    }

    private void gridParameters_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right &&
        EditableCollection)
      {
        this.gridParameters.Focus();
        ShowPopupMenu(Cursor.Position);
      }
    }

    private void btMoveDown_Click(object sender, ItemClickEventArgs e)
    {
      MoveParameter(true);
    }

    private void btMoveUp_Click(object sender, ItemClickEventArgs e)
    {
      MoveParameter(false);
    }

    private void btAdd_Click(object sender, ItemClickEventArgs e)
    {
      AddParameter();
    }

    private void btRemove_Click(object sender, ItemClickEventArgs e)
    {
      DeleteParameter();
    }

    private void viewParameters_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
      if (!IsEditorEnabled(e.RowHandle, e.Column.AbsoluteIndex))
      {
        // Cells that cannot be edited are drawn on a translucent (alpha 80) disabled-header
        // colour.
        e.Appearance.BackColor = Color.FromArgb(80, ServiceManager.VisualStyle.GetColor(SkinColors.GridViewColumnHeaderDisabledBackColor));
        e.Appearance.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.Header);       
      }
    }

    private void viewParameters_ShownEditor(object sender, EventArgs e)
    {      
      viewParameters.ActiveEditor.Properties.ReadOnly = !IsEditorEnabled(viewParameters.FocusedRowHandle, viewParameters.FocusedColumn.AbsoluteIndex);
      // Editors are shared per column, so read-only state is set each time one is shown. The KeyUp
      // and Leave hooks are attached here and removed in ActiveEditor_Leave, so they do not pile
      // up on a reused editor.
      viewParameters.ActiveEditor.KeyUp += viewParameters_KeyUp;
      viewParameters.ActiveEditor.Leave += ActiveEditor_Leave;
      UpdateButtons();      
    }

    private void ActiveEditor_Leave(object sender, EventArgs e)
    {
      (sender as BaseEdit).Leave -= ActiveEditor_Leave;
      (sender as BaseEdit).KeyUp -= viewParameters_KeyUp;
      UpdateButtons();
    }
    
    private void viewParameters_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      UpdateButtons();
    }

    private void viewParameters_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
    {
      if (viewParameters.FocusedColumn.AbsoluteIndex == colName)
      {
        // An empty name is rejected with a message. A duplicate name makes CheckParameterExists
        // throw.
        if (String.IsNullOrEmpty((string)e.Value))
        {
          e.Valid = false;
          e.ErrorText = SR.ParameterCannotEmpty;
          return;
        }
        CheckParameterExists((string)e.Value, viewParameters.GetDataSourceRowIndex(viewParameters.FocusedRowHandle));
      }
    }

    private void viewParameters_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
    {
      if (e.Exception != null)
        e.ErrorText = ((EditorValueException)e.Exception).ErrorText;
    }

    private void viewParameters_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      GridValueChanged(e.Column, e.RowHandle);
    }

    private void viewParameters_KeyUp(object sender, KeyEventArgs e)
    {
      if (viewParameters.ActiveEditor == null)
      {
        if (ParentForm is ParametersForm && e.KeyCode == Keys.Escape)
        {
          // The first Escape after an edit only ends that edit; a later Escape closes the hosting
          // ParametersForm.
          if (parametersEditing)
          {
            parametersEditing = false;
          }
          else
          {
            e.SuppressKeyPress = true;
            var form = ParentForm;
            if (form != null)
            {
              form.Close();
              return;
            }
          }
        }
        // Delete and Insert are acted on only when no cell editor is active, so they still work as
        // normal keys while typing.
        if (e.KeyCode == Keys.Delete && btRemove.Enabled)
        {
          btRemove.PerformClick();
          e.Handled = true;
        }
        else if (e.KeyCode == Keys.Insert && this.btAdd.Enabled)
        {
          btAdd.PerformClick();
          e.Handled = true;
        }
      }
    }

    private void viewParameters_KeyDown(object sender, KeyEventArgs e)
    {
      // Records whether an editor was open before this key is handled. KeyUp uses it to tell an
      // Escape that closed an editor from one that should close the form.
      parametersEditing = viewParameters.IsEditing;
      if (!EditableCollection)
        return;
      if (e.KeyCode == Keys.Up && e.Modifiers == Keys.Control && btMoveUp.Enabled)
      {
        btMoveUp.PerformClick();
        e.Handled = true;
      }
      else if (e.KeyCode == Keys.Down && e.Modifiers == Keys.Control && btMoveDown.Enabled)
      {
        btMoveDown.PerformClick();
        e.Handled = true;
      }
    }

    private void viewParameters_ValidateRow(object sender, ValidateRowEventArgs e)
    {
      if (!EditableCollection)
        return;

      // A row typed into the new-item row has no parameter object yet. One is created here, using
      // the typed name or a generated default when the name is empty.
      DataRow newRow = viewParameters.GetDataRow(e.RowHandle);
      if (newRow != null && 
        !(newRow[colParameter] is IDataParameter) && 
        viewParameters.IsNewItemRow(e.RowHandle))
      {
        IDataParameter param = CreateParameter();
        string paramName = newRow[colName] as string;
        if (!String.IsNullOrEmpty(paramName))
          param.ParameterName = paramName;
        else
          param.ParameterName = GetDefaultParameterName();
        CommitChangesToDataRow(param, newRow);
      }
    }

    private void viewParameters_RowCountChanged(object sender, EventArgs e)
    {
      // Adding or removing rows commits the pending changes and notifies listeners only when the
      // collection is editable and something changed.
      if (EditableCollection && modified)
      {
        ApplyChanges(true);
        OnParameterChanged();
      }
    }
#endregion

    #region Commands
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return commandHelper.InvokeCommand(command, instance);
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, Devart.Shell.CommandHandler invoke, Devart.Shell.CommandHandler update)
    {
      commandHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public string ShortcutContext
    {
      get { return commandHelper.ShortcutContext; }
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commandHelper.UpdateCommand(command, instance);
    }

    #region AddParameter Command
    void addParameter_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      AddParameter();
    }

    void addParameter_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // Command state mirrors the toolbar, so the menu and shortcuts follow the same rules as the
      // buttons.
      command.Enabled = btAdd.Enabled;
    }
    #endregion

    #region DeleteParameter Command
    void deleteParameter_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      DeleteParameter();
    }

    void deleteParameter_Update(ICommand command, ref CommandStatus status, object instance)
    {
      command.Enabled = btRemove.Enabled;
    }
    #endregion

    #region MoveUpParameter Command
    void moveUpParameter_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      MoveParameter(false);
    }

    void moveUpParameter_Update(ICommand command, ref CommandStatus status, object instance)
    {
      command.Enabled = btMoveUp.Enabled;
    }
    #endregion

    #region MoveDownParameter Command
    void moveDownParameter_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      MoveParameter(true);
    }

    void moveDownParameter_Update(ICommand command, ref CommandStatus status, object instance)
    {
      command.Enabled = btMoveDown.Enabled;
    }
    #endregion
    #endregion
  }
}

/*
 * Extends the grid-based parameter editor so each row holds name, type, direction, the parameter
 * object, a null flag, a size and a value, and the Value cell's editor changes per row to match
 * that row's type. Derived code first calls RegisterRepositoryItem and RegisterDbType to map each
 * type enum to a shared editor and a default value. FillControls then loads the rows, focuses the
 * Value column of the first row that can open an editor, and records that row's type in
 * selectedDbType. Later edits to Value, Nullable and type keep the other cells consistent, and
 * CommitChangesToParameter writes the value and size back to the parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DevExpress.XtraEditors.Controls;
using System.Data.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Common;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor {
  public class CommandParametersControl : ParametersControl {    
    /// <summary>
    /// These indices follow the element order of the array built in CreateParameterRow: 0 name, 1
    /// type, 2 direction, 3 parameter object, then 4, 5 and 6 below.
    /// </summary>
    protected const int colNullable = 4;
    protected const int colSize = 5;
    protected const int colValue = 6;

    protected RepositoryItemSpinEdit EditorSize {
      get { return editorSize; }
    }

    /// <summary>
    /// Reads the parameter object stored in column 3 of the focused row; yields null when no data
    /// row is focused (negative handle) or the cell does not hold an IDbDataParameter.
    /// </summary>
    protected IDbDataParameter SelectedParameter {
      get {
        if (viewParameters.FocusedRowHandle >= 0)
          return viewParameters.GetDataRow(viewParameters.FocusedRowHandle)[3] as IDbDataParameter;
        return null;
      }
    }

    private RepositoryItemCheckEdit editorNull;
    private RepositoryItemSpinEdit editorSize;
    private RepositoryItemComboBox editorType;
    private int popupTypeItemWidth;
    /// <summary>
    /// Keyed by editor name; one entry can back several types, so its remembered Value is shared by
    /// every type registered against that editor.
    /// </summary>
    private Dictionary<string, RepositoryItemInfo> repositories = new Dictionary<string, RepositoryItemInfo>();
    /// <summary>
    /// FillControls and viewParameters_CustomRowCellEdit index this directly, so any type that
    /// appears in a row must be registered first or a KeyNotFoundException is thrown.
    /// </summary>
    private Dictionary<Enum, DbTypeRepositoryInfo> typeToTypeInfo = new Dictionary<Enum, DbTypeRepositoryInfo>();
    /// <summary>
    /// Type info of the row being edited: ParameterDbTypeChanged compares against it to decide
    /// whether to reset the value, and GridValueChanged stores edited values into its editor info.
    /// </summary>
    private DbTypeRepositoryInfo selectedDbType;
    /// <summary>
    /// Owns the editors created in InitializeGridEditors and by the editor-type overload of
    /// RegisterDbType, so Dispose releases them together.
    /// </summary>
    private IContainer components = new Container();
    /// <summary>
    /// Pairs a type with its editor and with the value written into the Value cell when the user
    /// switches to this type and the editor has no remembered value.
    /// </summary>
    private class DbTypeRepositoryInfo {
      public DbTypeRepositoryInfo(Enum dbType, RepositoryItemInfo repositoryItemInfo, object defaultValue) {
        this.DbType = dbType;
        this.RepositoryItemInfo = repositoryItemInfo;
        this.DefaultValue = defaultValue;
      }
      public Enum DbType { get; private set; }
      public RepositoryItemInfo RepositoryItemInfo { get; private set; }
      public object DefaultValue { get; private set; }
    }
    /// <summary>
    /// Editable feeds IsEditorEnabled for the Nullable and Value columns; Value starts null, which
    /// makes ParameterDbTypeChanged fall back to the type's default.
    /// </summary>
    private class RepositoryItemInfo {
      public RepositoryItemInfo(string name, RepositoryItem repositoryItem, bool editable) {
        this.Name = name;
        this.RepositoryItem = repositoryItem;
        this.Editable = editable;
        this.Value = null;
      }

      public bool Editable { get; private set; }
      public string Name { get; private set; }
      public object Value { get; set; }
      public RepositoryItem RepositoryItem { get; private set; }
    }

    public CommandParametersControl(IIocContainer container) : base(container) {
      toolBar.Visible = false;
    }

    /// <summary>
    /// Setting components to null makes a second Dispose(true) skip the release.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
        components = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The base editors are set up first. The Value column has no fixed editor here, because
    /// viewParameters_CustomRowCellEdit picks one for each row.
    /// </summary>
    protected override void InitializeGridEditors() {
      base.InitializeGridEditors();

      editorNull = new RepositoryItemCheckEdit();
      editorType = new RepositoryItemComboBox();
      Array typeValues = GetDbTypeValues();
      editorType.Items.AddRange(typeValues);
      editorType.TextEditStyle = TextEditStyles.DisableTextEditor;
      editorType.DrawItem += new ListBoxDrawItemEventHandler(editorType_DrawItem);
      editorType.CustomDisplayText += new CustomDisplayTextEventHandler(editorType_CustomDisplayText);
      editorSize = new RepositoryItemSpinEdit();
      // Accepts zero to ten digits, so "12345" or an empty cell pass while "-1" is rejected.
      editorSize.Mask.EditMask = @"\d{0,10}";
      editorSize.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
      editorSize.Mask.ShowPlaceHolders = false;
      editorSize.Spin += new SpinEventHandler(editorSize_Spin);

      components.Add(editorNull);
      components.Add(editorSize);
      components.Add(editorType);

      viewParameters.OptionsNavigation.UseTabKey = true;
      viewParameters.CustomRowCellEdit += new CustomRowCellEditEventHandler(viewParameters_CustomRowCellEdit);
    }

    /// <summary>
    /// Blocks a spin-down only when the value is already below 1, so 1 can step down to 0 but 0
    /// stays at 0.
    /// </summary>
    void editorSize_Spin(object sender, SpinEventArgs e) {
      if (!e.IsSpinUp && ((SpinEdit)sender).Value < 1)
        e.Handled = true;
    }

    /// <summary>
    /// Shows the enum name in upper case in the cell, e.g. String becomes "STRING".
    /// </summary>
    void editorType_CustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
      e.DisplayText = e.Value.ToString().ToUpperInvariant();
    }

    /// <summary>
    /// Draws each dropdown item in upper case with 2 px of horizontal padding; Handled stops the
    /// default drawing.
    /// </summary>
    void editorType_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
      e.Appearance.DrawBackground(e.Cache, e.Bounds);
      Rectangle r = Rectangle.Inflate(e.Bounds, -2, 0);
      e.Appearance.DrawString(e.Cache, e.Item.ToString().ToUpperInvariant(), r);
      e.Handled = true;
    }

    /// <summary>
    /// Column 1 is retyped to Enum so it can hold any provider's type enum; the three new columns
    /// must be added in this order to match colNullable, colSize and colValue.
    /// </summary>
    protected override System.Data.DataTable CreateDataTable() {
      DataTable result = base.CreateDataTable();
      result.Columns[1].DataType = typeof(Enum);
      result.Columns.Add("Nullable", typeof(bool));
      result.Columns.Add("Size", typeof(int));
      result.Columns.Add("Value", typeof(object)); 
      return result;
    }

    protected override void InitializeGridContent() {
      base.InitializeGridContent();
      viewParameters.Columns[6].Caption = ProviderSR.ParametersControls_ColumnValue; 
      viewParameters.Columns[4].Caption = ProviderSR.ParametersControls_ColumnNullable; 
      viewParameters.Columns[5].Caption = ProviderSR.ParametersControls_ColumnSize; 

      viewParameters.Columns[colNullable].ColumnEdit = editorNull;
      viewParameters.Columns[1].ColumnEdit = editorType;
      viewParameters.Columns[colSize].ColumnEdit = EditorSize;
      viewParameters.Columns[colValue].RealColumnEdit.NullText = "(null)";
    }

    /// <summary>
    /// Default widths apply only when no saved widths are passed; fixed width is applied either
    /// way.
    /// </summary>
    protected override void InitializeGridColumns(Dictionary<string, int> columnWidths) {
      base.InitializeGridColumns(columnWidths);
      if (columnWidths == null) {
        viewParameters.Columns[0].Width = 100;
        viewParameters.Columns[1].Width = 100;
        viewParameters.Columns[2].Width = 85;
        viewParameters.Columns[colNullable].Width = 70;
        viewParameters.Columns[colSize].Width = 70;
      }

      viewParameters.Columns[0].OptionsColumn.FixedWidth = true;
      viewParameters.Columns[1].OptionsColumn.FixedWidth = true;
      viewParameters.Columns[2].OptionsColumn.FixedWidth = true;
      viewParameters.Columns[colSize].OptionsColumn.FixedWidth = true;
      viewParameters.Columns[colNullable].OptionsColumn.FixedWidth = true;
    }

    /// <summary>
    /// For stored procedures the type column becomes read-only. Focus then moves down from the
    /// current row until an editor can open or the last row is reached. With three rows where only
    /// the third can be edited, the handle goes 0, 1, 2 and stops at 2.
    /// </summary>
    public override void FillControls(System.Collections.Generic.IList<System.Data.IDataParameter> parameters) {
      base.FillControls(parameters);
      if (StoredProcedure) {
        viewParameters.Columns[1].OptionsColumn.AllowEdit = false;

      }
      viewParameters.FocusedColumn = viewParameters.Columns[colValue];
      if (viewParameters.DataRowCount > 0) {
        while (!viewParameters.CanShowEditor && viewParameters.FocusedRowHandle < viewParameters.DataRowCount - 1) {
          viewParameters.FocusedRowHandle++;
        }
        // Throws if the focused row's type was never registered.
        selectedDbType = typeToTypeInfo[GetDbType(SelectedParameter)];
        viewParameters.ShowEditor();
      }
    }

    /// <summary>
    /// Only Value cells of valid data rows get a per-type editor; other cells keep their column
    /// editor.
    /// </summary>
    void viewParameters_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e) {
      if (!viewParameters.IsValidRowHandle(e.RowHandle))
        return;

      if (e.Column == viewParameters.Columns[colValue]) {
        Enum dbType = (Enum)GetValueFromRow(e.RowHandle, 1);
        e.RepositoryItem = typeToTypeInfo[dbType].RepositoryItemInfo.RepositoryItem;
      }
    }

    /// <summary>
    /// Hook that turns a stored parameter value into what the grid shows; GetParameterValue works
    /// in the other direction when committing.
    /// </summary>
    protected virtual object GetDisplayValue(object value, Enum dbType) {
      return value;
    }

    protected override object[] CreateParameterRow(System.Data.IDataParameter parameter) {
      IDbDataParameter dataParameter = parameter as IDbDataParameter;
      Enum dbType = GetDbType(parameter);

      // Element order must match the column constants; the null flag comes from MiscUtils.IsNull
      // on the raw value.
      return new object[] {
        parameter.ParameterName, dbType, 
        parameter.Direction, parameter, 
        MiscUtils.IsNull(parameter.Value), dataParameter.Size, 
        GetDisplayValue(parameter.Value, dbType)};
    }

    /// <summary>
    /// Direction, Nullable and Value are locked after execution, for the Object type and for
    /// ReturnValue rows; e.g. a ReturnValue row returns false for all three. Nullable and Value
    /// also follow the registered editor's Editable flag.
    /// </summary>
    protected override bool IsEditorEnabled(int rowHandle, int columnIndex) {
      if (columnIndex == colNullable || columnIndex == colValue || columnIndex == 2) {
        ParameterDirection direction = (ParameterDirection)GetValueFromRow(rowHandle, 2);
        Enum dbType = (Enum)GetValueFromRow(rowHandle, 1);

        bool isConstantValue = direction == ParameterDirection.ReturnValue;

        bool result = !AfterExecute
          && !((System.Data.DbType)dbType == DbType.Object || isConstantValue);


        if (columnIndex == colNullable || columnIndex == colValue) {
          DbTypeRepositoryInfo typeRepositoryInfo;
          if (typeToTypeInfo.TryGetValue(dbType, out typeRepositoryInfo)) {
            result &= typeRepositoryInfo.RepositoryItemInfo.Editable;
          }
        }
        return result;
      }
      // Size is never editable here, so GridValueChanged resets Size only when an override enables
      // this column.
      if (columnIndex == 5)
        return false;

      return base.IsEditorEnabled(rowHandle, columnIndex);
    }

    /// <summary>
    /// Resets the Value cell only when the new type is registered and differs from selectedDbType,
    /// using the editor's remembered value if it has one and the type default otherwise. The
    /// Nullable flag of rowHandle is then recomputed from the focused row's Value cell in every
    /// case.
    /// </summary>
    protected override void ParameterDbTypeChanged(Enum dbType, int rowHandle) {
      if (typeToTypeInfo.ContainsKey(dbType) && selectedDbType != typeToTypeInfo[dbType]) {
        selectedDbType = typeToTypeInfo[dbType];
        SetValueToRow(rowHandle, 6, selectedDbType.RepositoryItemInfo.Value == null ? selectedDbType.DefaultValue : selectedDbType.RepositoryItemInfo.Value);
      }
      object value = GetValueFromRow(viewParameters.FocusedRowHandle, 6);
      SetValueToRow(rowHandle, 4, MiscUtils.IsNull(value));
    }

    /// <summary>
    /// A non-empty value entered into a row flagged Nullable clears that flag; e.g. typing "5" sets
    /// Nullable to false. The edited value is stored in selectedDbType's editor info so it can be
    /// restored on a later type switch. Checking Nullable sets Value to null. The base handler runs
    /// last.
    /// </summary>
    protected override void GridValueChanged(GridColumn column, int rowHandle) {
      if (column.AbsoluteIndex == colValue) {
        bool nullable = (bool)GetValueFromRow(rowHandle, 4);
        object value = GetValueFromRow(rowHandle, colValue);
        if (nullable && !MiscUtils.IsNull(value) && !String.IsNullOrEmpty(value.ToString())) {
          SetValueToRow(rowHandle, colNullable, false);
          if (IsEditorEnabled(rowHandle, 5))
            SetValueToRow(rowHandle, 5, 0);
        }
        if(selectedDbType != null)
          selectedDbType.RepositoryItemInfo.Value =  GetValueFromRow(rowHandle, colValue);
      }
      else if (column.AbsoluteIndex == colNullable && (bool)GetValueFromRow(rowHandle, colNullable)) {
        SetValueToRow(rowHandle, colValue, null);
      }
      base.GridValueChanged(column, rowHandle);
    }

    protected virtual object GetParameterValue(DataRow row) {
      // The Nullable flag wins: a flagged row commits null whatever the Value cell holds.
      return (bool)row[colNullable] ? null : row[colValue];
    }

    protected override System.Data.IDataParameter CommitChangesToParameter(System.Data.DataRow gridRow) {
      IDataParameter result = base.CommitChangesToParameter(gridRow);
      IDbDataParameter dataParameter = result as IDbDataParameter;

      dataParameter.Value = GetParameterValue(gridRow);

      // Size is copied only when the cell holds a boxed int, so a DBNull size leaves the
      // parameter's size unchanged.
      if (gridRow[5] is int)
        dataParameter.Size = (int)gridRow[5];

      return result;
    }

    /// <summary>
    /// The editor is created through the factory only the first time this editor type is used, then
    /// cached; later calls reuse it, and the Editable flag set by the first call stays in effect.
    /// </summary>
    protected void RegisterDbType(Enum dbType, RepositoryEditorType repositoryEditorType, object defaultValue, bool editable = true) {
      RepositoryItemInfo repositoryItemInfo;
      string repositoryItemName = repositoryEditorType.ToString();
      if (!repositories.TryGetValue(repositoryItemName, out repositoryItemInfo)) {
        RepositoryItem repositoryItem =  iocContainer.Resolve<IRepositoryItemFactory>().CreateRepositoryEditor(repositoryEditorType, null);
        repositoryItemInfo = new RepositoryItemInfo(repositoryItemName, repositoryItem, editable);
        repositories[repositoryItemName] = repositoryItemInfo;
        this.components.Add(repositoryItemInfo.RepositoryItem);
      }
      this.RegisterDbType(dbType, repositoryItemName, defaultValue, editable);
    }

    /// <summary>
    /// Throws ArgumentException for an unknown editor name; registering the same type again
    /// replaces its earlier entry.
    /// </summary>
    protected void RegisterDbType(Enum dbType, string repositoryName, object defaultValue, bool editable = true) {
      RepositoryItemInfo repositoryItemInfo;
      if (!repositories.TryGetValue(repositoryName, out repositoryItemInfo)) {
        throw new ArgumentException("Repository item not found");
      }
      typeToTypeInfo[dbType] = new DbTypeRepositoryInfo(dbType, repositoryItemInfo, defaultValue);
    }

    /// <summary>
    /// Replaces any entry with the same name, but types already registered keep their old
    /// RepositoryItemInfo. Unlike RegisterDbType, it does not add the item to components.
    /// </summary>
    protected void RegisterRepositoryItem(string name, RepositoryItem repositoryItem, bool editable) {
      repositories[name] = new RepositoryItemInfo(name, repositoryItem, editable);
    }
  }
}

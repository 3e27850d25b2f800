namespace Devart.SytaTor.QueryBuilder
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;
	using System.Data;
    using Devart.SytaTor.LanguageService.StatementExpressions;
    using System.Drawing;

	////////////////////////////////////////////////////////////////////////
	partial class SelectionEditor
	{
		////////////////////////////////////////////////////////////////////////
		private System.Data.DataColumn colColumn;
		private System.Data.DataColumn colAlias;
		private System.Data.DataColumn colTable;
		private System.Data.DataColumn colFunction;
		private System.Data.DataColumn colSort;
		private System.Data.DataColumn colSelectStmtItem;
		private System.Data.DataColumn colFromStmtItem;
		private System.Data.DataColumn colFilterText;
		private DataColumn colFilter;
		////////////////////////////////////////////////////////////////////////
		private GridColumn gcColumn;
		private GridColumn gcAlias;
		private GridColumn gcTable;
		private GridColumn gcFunction;
		private GridColumn gcSort;
		private GridColumn gcFilter;
		private RepositoryItemOperandEdit riColumn;
		private RepositoryItemComboBox riTable;
		private RepositoryItemComboBox riFunction;
		private RepositoryItemComboBox riSort;
		private System.ComponentModel.IContainer components;
		
		////////////////////////////////////////////////////////////////////////
		protected DevExpress.XtraEditors.CheckEdit chkDistinct;
		private Devart.Shell.Controls.TransparentButton btMoveUp;
		private Devart.Shell.Controls.TransparentButton btMoveDown;
		private Devart.Shell.Controls.TransparentButton btRemove;

		private ToolTip ttToolTip;

		IList<ColumnSourceInfo> availableColumns;
		
		////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.colColumn = new System.Data.DataColumn();
			this.colAlias = new System.Data.DataColumn();
			this.colTable = new System.Data.DataColumn();
			this.colFunction = new System.Data.DataColumn();
			this.colSort = new System.Data.DataColumn();
			this.colSelectStmtItem = new System.Data.DataColumn();
			this.colFromStmtItem = new System.Data.DataColumn();
			this.colFilterText = new System.Data.DataColumn();
			this.colFilter = new System.Data.DataColumn();
			this.chkDistinct = new DevExpress.XtraEditors.CheckEdit();
			this.btMoveUp = new Devart.Shell.Controls.TransparentButton();
			this.btMoveDown = new Devart.Shell.Controls.TransparentButton();
			this.btRemove = new Devart.Shell.Controls.TransparentButton();
			this.ttToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.gcColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcAlias = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcTable = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcFunction = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcSort = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcFilter = new DevExpress.XtraGrid.Columns.GridColumn();
			this.riTable = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.riFunction = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.riSort = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			((System.ComponentModel.ISupportInitialize)(this.riTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riFunction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riSort)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTable,
            this.riFunction,
            this.riSort});
			this.dataGrid.Location = new System.Drawing.Point(24, 32);
			this.dataGrid.Size = new System.Drawing.Size(439, 239);
			// 
			// dataGridView
			// 
			this.colTable.DataType = typeof(Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo);
			this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcColumn,
            this.gcAlias,
            this.gcTable,
            this.gcFunction,
            this.gcSort,
            this.gcFilter});
			this.dataGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.dataGridView_FocusedRowChanged);
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
			// 
			// dataTable
			// 
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.colColumn,
            this.colAlias,
            this.colTable,
            this.colFunction,
            this.colSort,
            this.colSelectStmtItem,
            this.colFromStmtItem,
            this.colFilterText,
            this.colFilter});
			this.colSort.DataType = typeof(string);
			this.colSelectStmtItem.DataType = typeof(object);
			this.colFromStmtItem.DataType = typeof(object);
			this.colFilterText.DataType = typeof(string);
			this.colFilter.DataType = typeof(object);
			// 
			// gcColumn
			// 
			this.gcColumn.Name = "gcColumn";
			this.gcColumn.Visible = true;
			this.gcColumn.VisibleIndex = 0;
			this.gcColumn.Width = 250;
			this.gcColumn.OptionsColumn.AllowMove = false;
			// 
			// gcAlias
			// 
			this.gcAlias.Name = "gcAlias";
			this.gcAlias.Visible = true;
			this.gcAlias.VisibleIndex = 1;
			this.gcAlias.Width = 75;
			this.gcAlias.OptionsColumn.AllowMove = false;
			// 
			// gcTable
			// 
			this.gcTable.ColumnEdit = this.riTable;
			this.gcTable.Name = "gcTable";
			this.gcTable.Visible = true;
			this.gcTable.VisibleIndex = 2;
			this.gcTable.Width = 120;
			this.gcTable.OptionsColumn.AllowMove = false;
			// 
			// gcFunction
			// 
			this.gcFunction.ColumnEdit = this.riFunction;
			this.gcFunction.Name = "gcFunction";
			this.gcFunction.Visible = true;
			this.gcFunction.VisibleIndex = 3;
			this.gcFunction.Width = 75;
			this.gcFunction.OptionsColumn.AllowMove = false;
			// 
			// gcSort
			// 
			this.gcSort.ColumnEdit = this.riSort;
			this.gcSort.Name = "gcSort";
			this.gcSort.Visible = true;
			this.gcSort.VisibleIndex = 4;
			this.gcSort.Width = 75;
			this.gcSort.OptionsColumn.AllowMove = false;
			// 
			// gcFilter
			// 
			this.gcFilter.Name = "gcFilter";
			this.gcFilter.Visible = true;
			this.gcFilter.VisibleIndex = 5;
			this.gcFilter.Width = 120;
			this.gcFilter.OptionsColumn.AllowMove = false;
			// 
			// riTable
			// 
			this.riTable.Name = "riTable";
			this.riTable.ShowDropDown = ShowDropDown.SingleClick;
			this.riTable.TextEditStyle = TextEditStyles.HideTextEditor;
			this.riTable.CycleOnDblClick = false;
			this.riTable.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riTable.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.ri_Closed);
			this.riTable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
			// 
			// riFunction
			// 
			this.riFunction.Name = "riFunction";
			this.riFunction.ShowDropDown = ShowDropDown.SingleClick;
			this.riFunction.CycleOnDblClick = false;
			this.riFunction.TextEditStyle = TextEditStyles.HideTextEditor;
			this.riFunction.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riFunction.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.ri_Closed);
			// 
			// riSort
			// 
			this.riSort.Name = "riSort";
			this.riSort.ShowDropDown = ShowDropDown.SingleClick;
			this.riSort.CycleOnDblClick = false;
			this.riSort.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riSort.TextEditStyle = TextEditStyles.HideTextEditor;
			this.riSort.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.ri_Closed);
			// 
			// chkDistinct
			// 
			this.chkDistinct.Location = new System.Drawing.Point(8, 8);
			this.chkDistinct.Name = "chkDistinct";
			this.chkDistinct.Size = new System.Drawing.Size(150, 16);
			this.chkDistinct.TabIndex = 1;
			this.chkDistinct.CheckedChanged += new System.EventHandler(this.chkDistinct_CheckedChanged);
			// 
			// btMoveUp
			// 
			this.btMoveUp.BackColor = System.Drawing.SystemColors.Control;
			this.btMoveUp.Enabled = false;
			this.btMoveUp.Location = new System.Drawing.Point(0, 32);
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(24, 24);
			this.btMoveUp.TabIndex = 3;
			this.btMoveUp.TabStop = false;
			this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
			// 
			// btMoveDown
			// 
			this.btMoveDown.BackColor = System.Drawing.SystemColors.Control;
			this.btMoveDown.Enabled = false;
			this.btMoveDown.Location = new System.Drawing.Point(0, 56);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(24, 24);
			this.btMoveDown.TabIndex = 4;
			this.btMoveDown.TabStop = false;
			this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
			// 
			// btRemove
			// 
			this.btRemove.BackColor = System.Drawing.SystemColors.Control;
			this.btRemove.Enabled = false;
			this.btRemove.Location = new System.Drawing.Point(0, 80);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(24, 24);
			this.btRemove.TabIndex = 6;
			this.btRemove.TabStop = false;
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// colFilterText
			// 
			this.colFilterText.ColumnName = "Where";
			// 
			// colColumn
			// 
			this.colColumn.ColumnName = "Column";
			// 
			// colAlias
			// 
			this.colAlias.ColumnName = "Alias";
			// 
			// colTable
			// 
			this.colTable.ColumnName = "Table";
			// 
			// colFunction
			// 
			this.colFunction.ColumnName = "Aggregate";
			// 
			// colSort
			// 
			this.colSort.ColumnName = "Order By";
			// 
			// chkDistinct
			// 
			this.chkDistinct.Text = "&Unique records";
			// 
			// ttToolTip
			// 
			this.ttToolTip.SetToolTip(this.btMoveDown, "Move Down");
			this.ttToolTip.SetToolTip(this.btMoveUp, "Move Up");
			this.ttToolTip.SetToolTip(this.btRemove, "Remove from output");
			this.ttToolTip.SetToolTip(this.chkDistinct, "Include Unique Records Only");
			// 
			// SelectionEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btMoveDown,
            this.btMoveUp,
            this.btRemove,
            this.chkDistinct});
			this.Name = "SelectionEditor";
			this.Size = new System.Drawing.Size(464, 272);
			((System.ComponentModel.ISupportInitialize)(this.riTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riFunction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riSort)).EndInit();
			this.ResumeLayout(false);

		}

		////////////////////////////////////////////////////////////////////////
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LocalizeComponent()
		{
			colFilterText.ColumnName = QueryBuilderRes.SelectionEditor_colFilterText_ColumnName;
			colColumn.ColumnName = QueryBuilderRes.SelectionEditor_colColumn_ColumnName;
			colAlias.ColumnName = QueryBuilderRes.SelectionEditor_colAlias_ColumnName;
			colTable.ColumnName = QueryBuilderRes.SelectionEditor_colTable_ColumnName;
			colFunction.ColumnName = QueryBuilderRes.SelectionEditor_colFunction_ColumnName;
			colSort.ColumnName = QueryBuilderRes.SelectionEditor_colSort_ColumnName;

			chkDistinct.Text = QueryBuilderRes.SelectionEditor_chkDistinct_Text;
			
			ttToolTip.SetToolTip(btMoveDown, QueryBuilderRes.SelectionEditor_toolTip_SetToolTip_btMoveDown);
			ttToolTip.SetToolTip(btMoveUp, QueryBuilderRes.SelectionEditor_toolTip_SetToolTip_btMoveUp);
			ttToolTip.SetToolTip(btRemove, QueryBuilderRes.SelectionEditor_toolTip_SetToolTip_btRemove);
			ttToolTip.SetToolTip(chkDistinct, QueryBuilderRes.SelectionEditor_toolTip_SetToolTip_chkDistinct);
		}
	}
}

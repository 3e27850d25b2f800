/*
 * Editor for INSERT ... SELECT statements. It adds an "Insert to" column to the selection grid,
 * which shows the target column of each select-list item. The name of the row's n-th value pair is
 * written into that column, where n is the table's current row count. Edits to the target column
 * become EditInsertResultsColumn actions, and new values become InsertResultsValuesAction. The
 * combo items and _columnSources are rebuilt together on each popup, so their indexes stay
 * aligned.
 */
using System;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.LanguageService.StatementExpressions;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.QueryBuilder
{
	internal class InsertResultsEditor : SelectionEditor
	{
		DataColumn colTargetColumnName;
		GridColumn gcColumnName;
		RepositoryItemComboBox riColumnName;
		List<ColumnSourceInfo> _columnSources;

		public InsertResultsEditor(QueryBuilderControl c) : base(c, EditorType.InsertResults)
		{
			this.InitializeComponent();
			this.SetTranslations();

			this.gcColumnName.FieldName = this.colTargetColumnName.ColumnName;
		}

		InsertStatement Stmt
		{
			get {return (InsertStatement)this.Statement;}
		}

		protected override void SetExtraColumns(SelectListItem stmt, DataRow row)
		{
			base.SetExtraColumns (stmt, row);

			// The table's current row count is used as the index into ValuesList.
			ValuesPairExpression value = Stmt.ValuesList[this.dataTable.Rows.Count];
			row[this.colTargetColumnName] = value.Column.GetIdentifier(IdentifierOptions.QualifiedValue);

			// The link check runs only when the Autotest feature is available. It throws unless
			// the pair and the select item reference each other.
			bool isDebug = false;
			if (ServiceManager.Features.IsAvailable("Autotest"))
				isDebug = true;

			if (isDebug)
			{
				if (value.Reference != stmt || !stmt.Links.Contains(value))
					throw new InvalidOperationException();
			}
		}

		protected override void AddValue(string c)
		{
			if (!string.IsNullOrEmpty(c))
			{
				// The focused row's target name is replaced by its validated name when it matches
				// a combo item. Otherwise the raw cell text is sent as it is, even if it is null.
				string colName = this.dataGridView.GetRowCellValue(this.dataGridView.FocusedRowHandle, this.gcColumnName) as string;
				int index = this.riColumnName.Items.IndexOf(colName);
				if (index > -1)
					colName = this._columnSources[index].ValidatedName;

				Action<string> p = new InsertResultsValuesAction(colName, c, this.queryBuilder);
				DoAction(p);
			}
		}

		protected override void OnEditorShowing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.dataGridView.FocusedColumn == this.gcColumnName)
			{
				// Of the invalid rows, only the new-item row may be edited, and only while
				// RowCount is at most SelectList.Count + 1. For example, with 3 select items, up
				// to 4 rows are allowed.
				if (!IsRowValid(this.dataGridView.FocusedRowHandle))
				{
					if (this.dataGridView.FocusedRowHandle != GridControl.NewItemRowHandle)
					{
						e.Cancel = true;
						return;
					}
					else
					{
						if (this.dataGridView.RowCount > Stmt.SubQuery.SelectList.Count + 1)
						{
							e.Cancel = true;
							return;
						}
					}
				}
				this.riColumnName_PopUp();
				return;
			}

			base.OnEditorShowing (e);
		}

		protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
		{
			if (this.dataGridView.FocusedColumn == this.gcColumnName)
			{
				string text = GetString(e.Value);
				ComboBoxEdit editor = this.dataGridView.ActiveEditor as ComboBoxEdit;
				if (editor != null && editor.SelectedIndex != -1)
					text = this._columnSources[editor.SelectedIndex].FullValidatedName;

				// Rows without a select-list item drop the edit.
				if (this.GetCurrentValueItem<SelectListItem>() != null)
					SetCell(text);
			}
			else
				base.OnEditorValidating(e);
		}

		private void SetCell(string text)
		{
			Action<string> action = new Action<string>(ActionType.EditInsertResultsColumn, this.GetCurrentValueItem<SelectListItem>(), text, string.Empty, this.queryBuilder);
			this.DoAction(action);
		}

		private void riColumnName_PopUp()
		{
			// Both lists are cleared before refilling, so the combo index always points at the
			// matching column source.
			if (this._columnSources == null)
				this._columnSources = new List<ColumnSourceInfo>();
			else
			{
				this._columnSources.Clear();
				this.riColumnName.Items.Clear();
			}

			foreach (IDbColumn column in ((DmlStatement)Stmt).TargetTable.Columns)
				this._columnSources.Add(StatementManipulations.CreateColumnInfo(column, Statement.NameConverter, null));

			for (int i = 0; i < this._columnSources.Count; i++)
				this.riColumnName.Items.Add(this._columnSources[i].ColumnName);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.colTargetColumnName = new System.Data.DataColumn();
			this.gcColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.riColumnName = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			((System.ComponentModel.ISupportInitialize)(this.riColumnName)).BeginInit();
			this.dataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																											this.riColumnName});
			this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																						this.gcColumnName});
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
																		this.colTargetColumnName});
			this.colTargetColumnName.ColumnName = "Insert to";
			this.colTargetColumnName.DataType = typeof(string);
			this.gcColumnName.ColumnEdit = this.riColumnName;
			this.gcColumnName.Name = "gcColumnName";
			this.gcColumnName.Visible = true;
			this.gcColumnName.VisibleIndex = 0;
			this.gcColumnName.Width = 100;
			this.gcColumnName.OptionsColumn.AllowMove = false;
			this.riColumnName.Name = "riColumnName";
			this.riColumnName.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
			this.riColumnName.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.riColumnName.CycleOnDblClick = false;
			this.riColumnName.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																						new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus)});
			this.riColumnName.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.ri_Closed);
			this.riColumnName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "InsertResultsEditor";
			this.Size = new System.Drawing.Size(464, 272);
			((System.ComponentModel.ISupportInitialize)(this.riColumnName)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Must run before the constructor copies the column name into FieldName.
		/// </summary>
		private void SetTranslations()
		{
			this.colTargetColumnName.ColumnName = QueryBuilderRes.InsertResultsEditor_colTargetColumnName_ColumnName;
		}
	}
}

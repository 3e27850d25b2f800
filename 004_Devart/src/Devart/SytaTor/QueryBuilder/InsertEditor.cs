/*
 * Grid editor for the column/value pairs of an INSERT or UPDATE statement. ReloadInternal fills
 * the data table with one row per value pair: the column name, the value text, a Default flag, and
 * the pair object itself in a column that has no grid column. Cell edits never write rows
 * directly. OnEditorShowing decides whether a cell may be edited, and OnEditorValidating turns the
 * edit into an Action passed to DoAction. The column-name combo and _columnSources are filled
 * together on popup, so a combo index maps back to a column source.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using Devart.SytaTor.DbObjects.StatementEnumerator;
using Devart.SytaTor;

namespace Devart.SytaTor.QueryBuilder
{
	internal class InsertEditor : GridEditor
	{
		System.Data.DataColumn colColumnName;
		System.Data.DataColumn colColumnValue;
		System.Data.DataColumn colColumnDefault;
		System.Data.DataColumn colValueExpression;
		DevExpress.XtraGrid.Columns.GridColumn gcColumnName;
		DevExpress.XtraGrid.Columns.GridColumn gcColumnValue;
		DevExpress.XtraGrid.Columns.GridColumn gcColumnDefault;
		DevExpress.XtraEditors.Repository.RepositoryItemComboBox riColumnName;
		/// <summary>
		/// Created on first use and then reused as the value column's editor.
		/// </summary>
		ComboBoxCellEditor _targetTableEditor;
		DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _ricbDefault;
		/// <summary>
		/// Same order as riColumnName.Items, so a combo SelectedIndex indexes straight into this
		/// list.
		/// </summary>
		IList<ColumnSourceInfo> _columnSources;

		public InsertEditor(QueryBuilderControl c) : this(c, EditorType.Insert) {}

		/// <summary>
		/// SetTranslations renames the DataColumns, so the grid FieldNames and the names handed to
		/// the base class are read only after it has run.
		/// </summary>
		public InsertEditor(QueryBuilderControl c, EditorType e) : base(c, e)
		{
			this.InitializeComponent();
			this.SetTranslations();

			this.gcColumnName.FieldName = this.colColumnName.ColumnName;
			this.gcColumnValue.FieldName = this.colColumnValue.ColumnName;
			this.gcColumnDefault.FieldName = this.colColumnDefault.ColumnName;
			this.operandEditColumnName = this.colColumnValue.ColumnName;
			this.expressionColumnName = this.colValueExpression.ColumnName;

			// With a Russian UI the Default column is 25 pixels wider, 100 instead of 75.
			if (string.Compare(ServiceManager.Shell.Culture.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
				this.gcColumnDefault.Width += 25;
		}

		protected override void ReloadInternal()
		{
			// StatementType picks the cast: Update reads UpdateStatement.ValuesList, and every
			// other type is read as an InsertStatement.
			foreach (ValuesPairExpression value in (Statement.StatementType == DesignStatementType.Update ? ((UpdateStatement)Statement).ValuesList : ((InsertStatement)Statement).ValuesList))
			{
				// A pair with no column cannot be shown, so the whole reload fails with the
				// statement's span.
				if (value.Column == null)
					throw new AnalyzerException(Statement.TextSpan);

				bool isDefault = false;
				DataRow row = this.dataTable.NewRow();
				row[this.colValueExpression] = value;
				row[this.colColumnName] = value.Column.GetIdentifier(IdentifierOptions.Value);

				ExpressionType type = value.Expression.ExpressionType;
				// Identifiers and keywords are shown as plain text. The keyword DEFAULT, in any
				// case, leaves Value empty and ticks the Default box instead.
				if (type == ExpressionType.Identifier || type == ExpressionType.Keyword)
				{
					string expression = value.Expression.GetIdentifier(IdentifierOptions.Value);

					if (type == ExpressionType.Keyword && string.Compare(expression, "default", StringComparison.OrdinalIgnoreCase) == 0)
						isDefault = true;
					else
						row[colColumnValue] = value.Expression.GetIdentifier(IdentifierOptions.Value);
				}
				else
				{
					string text = this.Generate(value.Expression);

					// Indexed function calls are also run through the provider's code formatter
					// after they are generated.
					if (value.Expression.IsIndexedFunction())
					{
						LanguageServiceBase languageService = (LanguageServiceBase)this.queryBuilder.TopLevelLanguageService;
						text = ServiceManager.GetContainer(languageService.ProviderId).Resolve<ICodeFormatter>().FormatText(text, null, new CodeFormatterSettings(languageService.CreateScriptState(), StartParseRule.SqlStatements, true));
					}

					row[colColumnValue] = text;
				}
				
				row[this.colColumnDefault] = isDefault;

				// Runs before the row is added, so subclasses can fill their own columns.
				SetExtraColumns(value, row);

				this.dataTable.Rows.Add(row);
			}
		}

		protected virtual void SetExtraColumns(ValuesPairExpression stmt, DataRow row) {}

		protected override void AddValue(string text)
		{
			// Null or empty text is ignored. Otherwise an AddValue action is sent with no target
			// item.
			if (string.IsNullOrEmpty(text)) return;
			Action<string> action = new Action<string>(ActionType.AddValue, null, text, string.Empty, this.queryBuilder);
			this.DoAction(action);
		}

		private void ChangeGridValue(string text)
		{
			// Does nothing when the focused row has no value pair. Otherwise the text is trimmed.
			ValuesPairExpression value = this.GetCurrentValueItem<ValuesPairExpression>();
			if (value != null)
			{
				Action<string> action = new Action<string>(ActionType.EditValue, value, text.Trim(), string.Empty, this.queryBuilder);
				this.DoAction(action);
			}
		}

		private void cbColumnName_PopUp()
		{
			this.riColumnName.Items.Clear();
			// If no column map is returned, the combo is left empty.
			Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> columnSources = ((DmlStatement)Statement).GetAvailableColumnsByTables(true);

			if (columnSources != null)
			{
				this._columnSources = columnSources[((DmlStatement)Statement).TargetTable];
				for (int i = 0; i < this._columnSources.Count; i++)
				{
					ColumnSourceInfo columnSourceInfo = this._columnSources[i];
					this.riColumnName.Items.Add(columnSourceInfo.ColumnName);
				}
			}
		}

		private void InitTargetTableEditor()
		{
			if (this._targetTableEditor == null)
			{
				this._targetTableEditor = new ComboBoxCellEditor(this.Statement, this.queryBuilder.TopLevelLanguageService as LanguageServiceBase, true, false);
				this._targetTableEditor.ButtonClick += new ButtonPressedEventHandler(this.riColumn_ButtonClick);
				this.gcColumnValue.ColumnEdit = this._targetTableEditor;
			}
			// Each call initializes the editor again and opens it in expression mode, even when it
			// already exists.
			this._targetTableEditor.InitEditor(null, null);
			this._targetTableEditor.ShowStatementEditor(SelectClauseType.Expression);	
		}

		private void SetCell(string text)
		{
			ValuesPairExpression value = this.GetCurrentValueItem<ValuesPairExpression>();
			// On a row with no pair, the text becomes a new value. On an existing row, empty text
			// deletes the row, and any other text edits the column.
			if (value == null)
			{
				this.AddValue(text);
				return;
			}

			if (string.IsNullOrEmpty(text))
			{
				OnDelete();
				return;
			}

			Action<string> action = new Action<string>(ActionType.EditColumn, value, text, string.Empty, this.queryBuilder);
			this.DoAction(action);
		}

		protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
		{
			if (this.dataGridView.FocusedColumn == this.gcColumnName)
			{
				string text = GetString(e.Value);
				ComboBoxEdit editor = this.dataGridView.ActiveEditor as ComboBoxEdit;
				// A combo selection wins over the typed text and is swapped for the column's full
				// validated name.
				if (editor != null && editor.SelectedIndex != -1)
					text = this._columnSources[editor.SelectedIndex].FullValidatedName;

				this.SetCell(text);
			}
			else if (this.dataGridView.FocusedColumn == this.gcColumnValue)
				this.ChangeGridValue(GetString(e.Value));
			else if (this.dataGridView.FocusedColumn == this.gcColumnDefault)
				this.ApplyDefaultExpression(e.Value);
		}

		private void ApplyDefaultExpression(object val)
		{
			// The value must be a bool. Unticking does nothing; ticking sets the value to the
			// keyword default.
			bool isDefault = (bool)val;
			if (isDefault)
				this.ChangeGridValue("default");
		}

		protected override void OnEditorShowing(CancelEventArgs e)
		{
			// Cases 0 and 1 follow the order in which the Name and Value columns are added in
			// InitializeComponent. Any other column, such as Default, opens only on rows that have
			// an expression.
			switch (this.dataGridView.FocusedColumn.AbsoluteIndex)
			{
				case 0:
					// Column names cannot be chosen while the statement is empty.
					if (this.Statement.IsEmpty)
						e.Cancel = true;
					else
						this.cbColumnName_PopUp();
					break;
				case 1:
					if (this.GetCurrentValueItem<Expression>() != null)
						this.ShowTargetTableEditor();
					else
						e.Cancel = true;
					break;
				default:
					e.Cancel = this.GetCurrentValueItem<Expression>() == null;
					break;
			}
		}

		private void ShowTargetTableEditor()
		{
			// EndUpdate is in finally, so grid updates resume even if the editor setup throws.
			this.dataGrid.BeginUpdate();
			try
			{
				this.InitTargetTableEditor();
			}
			finally
			{
				this.dataGrid.EndUpdate();
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Grid columns are added in the order Name, Value, Default. The value-expression column
		/// gets no grid column here.
		/// </summary>
		private void InitializeComponent()
		{
			this.colColumnName = new System.Data.DataColumn();
			this.colColumnValue = new System.Data.DataColumn();
			this.colColumnDefault = new System.Data.DataColumn();
			this.colValueExpression = new System.Data.DataColumn();
			this.gcColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcColumnValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcColumnDefault = new DevExpress.XtraGrid.Columns.GridColumn();
			this.riColumnName = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this._ricbDefault = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.riColumnName)).BeginInit();
			this.SuspendLayout();
			this.dataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																											this.riColumnName});
			this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																						this.gcColumnName,
																						this.gcColumnValue,
																						this.gcColumnDefault});
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Grid_KeyDown);
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
																		this.colColumnName,
																		this.colColumnValue,
																		this.colColumnDefault,
																		this.colValueExpression});
			this.colValueExpression.DataType = typeof(object);
			this.colColumnDefault.ColumnName = "Default";
			this.colColumnDefault.DataType = typeof(bool);
			this.gcColumnName.ColumnEdit = this.riColumnName;
			this.gcColumnName.Name = "gcColumnName";
			this.gcColumnName.Visible = true;
			this.gcColumnName.VisibleIndex = 0;
			this.gcColumnName.Width = 250;
			this.gcColumnName.OptionsColumn.AllowMove = false;
			this.gcColumnValue.Name = "gcColumnValue";
			this.gcColumnValue.Visible = true;
			this.gcColumnValue.VisibleIndex = 1;
			this.gcColumnValue.Width = 200;
			this.gcColumnValue.OptionsColumn.AllowMove = false;
			this.gcColumnDefault.Name = "gcColumnDefault";
			this.gcColumnDefault.Visible = true;
			this.gcColumnDefault.VisibleIndex = 2;
			this.gcColumnDefault.Width = 75;
			this.gcColumnDefault.OptionsColumn.AllowMove = false;
			this.gcColumnDefault.ColumnEdit = this._ricbDefault;
			this.riColumnName.Name = "riColumnName";
			this.riColumnName.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
			this.riColumnName.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.riColumnName.CycleOnDblClick = false;
			this.riColumnName.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																						new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus)});
			this.riColumnName.SelectedValueChanged += new System.EventHandler(this.riColumnName_SelectedValueChanged);
			this.riColumnName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Grid_KeyDown);
			this._ricbDefault.CheckedChanged += new System.EventHandler(this._ricbDefault_CheckedChanged);
			this.colColumnName.ColumnName = "Name";
			this.colColumnValue.ColumnName = "Value";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "InsertEditor";
			this.Size = new System.Drawing.Size(464, 272);
			((System.ComponentModel.ISupportInitialize)(this.riColumnName)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Replaces the designer's column names with localized resource strings.
		/// </summary>
		void SetTranslations()
		{
			this.colColumnName.ColumnName = QueryBuilderRes.InsertEditor_colColumnName_ColumnName;
			this.colColumnValue.ColumnName = QueryBuilderRes.InsertEditor_colColumnValue_ColumnName;
			this.colColumnDefault.ColumnName = QueryBuilderRes.InsertEditor_colColumnDefault_ColumnName;
		}

		void riColumnName_SelectedValueChanged(object sender, EventArgs e)
		{
			// Posts the choice as soon as it is picked, so validation and the column edit run
			// without leaving the cell.
			this.dataGridView.PostEditor();
		}

		protected void _ricbDefault_CheckedChanged(object sender, EventArgs e)
		{
			// A tick applies the default at once, without waiting for the cell to lose focus.
			ApplyDefaultExpression(((DevExpress.XtraEditors.CheckEdit)sender).Checked);
		}

		void Grid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only the Delete key is handled. It is marked Handled, so the key is not processed
			// again after Delete runs.
			if (e.KeyCode != System.Windows.Forms.Keys.Delete) return;
			e.Handled = true;
			Delete();
		}
	}
}

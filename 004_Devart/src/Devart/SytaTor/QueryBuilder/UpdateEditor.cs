/*
 * Grid editor for UPDATE assignments that adds a filter column. For each SET pair it shows the
 * filter the update statement extracts for it, and text typed into that column goes back through
 * ChangeFilter.
 */
using System;
using System.Data;
using System.Globalization;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	internal class UpdateEditor: GridEditor
	{		
		#region Constructors

		public UpdateEditor(QueryBuilderControl c)
			: base(c, EditorType.Update)
		{
			this.InitializeComponent();
			this.InitializeLocalization();
			// The grid column binds by the data column's name, so FieldName must be set after
			// InitializeLocalization has renamed columnFilterText.
			this.columnFilter.ColumnName = this.FilterMultiOperationColumnName;
			this.grcFilter.FieldName = this.columnFilterText.ColumnName;
		}

		#endregion

		#region Methods

		protected override void SetExtraColumns(ValuesPairExpression setColumn, DataRow dataRow)
		{
			base.SetExtraColumns(setColumn, dataRow);

			FilterInfo filterInfo = ((UpdateStatement)this.Statement).ExtractFilter(setColumn);

			if (filterInfo != null)
			{
				dataRow[columnFilter] = filterInfo.Operation;
				// Multi operations also show their constant: the operator text, a space, then the
				// text Generate makes of the constant, formatted with the invariant culture.
				if (filterInfo.Operation is MultiOperation)
				{					
					dataRow[columnFilterText] = String.Format(CultureInfo.InvariantCulture, "{0} {1}", filterInfo.OperatorText, this.Generate(filterInfo.Constant));
				}
				else
				{
					dataRow[columnFilterText] = filterInfo.OperatorText;
				}
			}
			else
			{
				// With no extracted filter, the operation cell is null and the text cell is empty.
				dataRow[columnFilter] = null;
				dataRow[columnFilterText] = string.Empty;
			}
		}

		#endregion

		#region Handling events

		protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
		{
			base.OnEditorValidating(e);
			// After base validation, only edits in the filter column are also passed, as text, to
			// ChangeFilter.
			if (dataGridView.FocusedColumn == grcFilter)
			{
				ChangeFilter(GridEditor.GetString(e.Value));
			}
		}

		#endregion

		#region InitializeComponent

		private System.Data.DataColumn columnFilterText;
		private System.Data.DataColumn columnFilter;
		private DevExpress.XtraGrid.Columns.GridColumn grcFilter;		

		private void InitializeComponent()
		{
			this.columnFilterText = new System.Data.DataColumn();
			this.columnFilter = new System.Data.DataColumn();
			this.grcFilter = new DevExpress.XtraGrid.Columns.GridColumn();

			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
																	  this.columnFilterText,
																	  this.columnFilter});
			// 
			// columnFilterText
			// 
			this.columnFilterText.DataType = typeof(string);
			// 
			// columnFilter
			// 
			this.columnFilter.DataType = typeof(object);
			//
			// dataGridView
			// 
			this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																		this.grcFilter});
			
			// 
			// grcFilter
			// 
			this.grcFilter.Name = "gcFilter";
			this.grcFilter.Visible = true;
			this.grcFilter.VisibleIndex = 3;
			this.grcFilter.Width = 400;
			this.grcFilter.OptionsColumn.AllowMove = false;
			// 
			// columnFilterText
			// 
			this.columnFilterText.ColumnName = "Where";

			// UpdateEditor
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;		
			this.Name = "UpdateEditor";
		}

		private void InitializeLocalization()
		{
			this.columnFilterText.ColumnName = QueryBuilderRes.UpdateEditor_colFilterText_ColumnName;
		}

		#endregion		
	}
}

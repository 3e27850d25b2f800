/*
 * Extends YA into an Update editor by adding a filter column to its grid. The column is bound by
 * name to a string data column, and a hidden object column holds the parsed filter operation.
 * SetExtraColumns fills both columns for each row from the update statement's filter. Edits typed
 * into the filter column are passed back through ChangeFilter.
 */
using System.Data;
using System.Globalization;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using DevExpress.XtraGrid.Columns;

namespace B9 {
	internal class Q9c : YA {
		private DataColumn filterTextColumn;
		private DataColumn filterOperationColumn;
		private GridColumn filterColumn;

		public Q9c(Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder)
			: base(queryBuilder, EditorType.Update) {
			InitializeFilterColumns();
			InitializeFilterResources();
			//
			filterOperationColumn.ColumnName = FilterMultiOperationColumnName; //don't localize
			// Must come after InitializeFilterResources, because FieldName copies whatever column
			// name is current at this point.
			filterColumn.FieldName = filterTextColumn.ColumnName;
		}

		protected override void SetExtraColumns(ValuesPairExpression expression, DataRow record) {
			base.SetExtraColumns(expression, record);
			// A MultiOperation shows its operator text followed by the generated constant, joined
			// by a space. Other operations show only the operator text. With no filter, the row
			// gets DBNull and an empty string.
			FilterInfo info = ((UpdateStatement)Statement).ExtractFilter(expression);
			if (info != null) {
				record[filterOperationColumn] = info.Operation;
				if (info.Operation is MultiOperation) {
					record[filterTextColumn] = string.Format(CultureInfo.InvariantCulture, "{0} {1}", info.OperatorText, Generate(info.Constant));
				} else {
					record[filterTextColumn] = info.OperatorText;
				}
			} else {
				record[filterOperationColumn] = System.DBNull.Value;
				record[filterTextColumn] = string.Empty;
			}
		}
		protected override void OnEditorValidating(DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e) {
			base.OnEditorValidating(e);
			// Only edits made in the filter column reach ChangeFilter. The value is passed through
			// GetString first.
			if (dataGridView.FocusedColumn == filterColumn)
				ChangeFilter(GetString(e.Value));
		}

		private void InitializeFilterColumns() {
			filterTextColumn = new DataColumn();
			filterOperationColumn = new DataColumn();
			filterColumn = new GridColumn();
			dataTable.Columns.AddRange(new DataColumn[] { filterTextColumn, filterOperationColumn });
			filterTextColumn.DataType = typeof(string);
			filterOperationColumn.DataType = typeof(object);
			dataGridView.Columns.AddRange(new GridColumn[] { filterColumn });
			filterColumn.Name = "gcFilter"; //don't localize
			filterColumn.Visible = true;
			// Visible index 3 places the filter column fourth among the grid's visible columns.
			filterColumn.VisibleIndex = 3;
			filterColumn.Width = 120;
			filterColumn.OptionsColumn.AllowMove = false;
			filterTextColumn.ColumnName = "Where"; //don't localize
		}

		private void InitializeFilterResources() {
			filterTextColumn.ColumnName = QueryBuilderRes.UpdateEditor_colFilterText_ColumnName;
		}
	}
}

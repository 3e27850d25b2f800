/*
 * Adds a filter column to the update query editor grid. Each row gets the filter that the update
 * statement extracts for that row's value pair. The filter operation goes in one data column and
 * its display text in another. When the visible filter cell is edited, the new text is passed to
 * ChangeFilter. Columns are created first, then localized, and only then bound to the grid.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Globalization;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using DevExpress.XtraGrid.Columns;

namespace QueryBuilderFilterColumns
{
	internal class FilterColumnEditor : dWwjE0bZ2YR3SJy6Nvb.QueryEditorBase
	{
		private DataColumn filterTextColumn;
		private DataColumn filterOperationColumn; // Filter operation
		private GridColumn filterGridColumn;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilterColumnEditor(Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder) : base(queryBuilder, EditorType.Update)
		{
			InitializeComponent();

			LocalizeComponent();

			filterOperationColumn.ColumnName = FilterMultiOperationColumnName;
			// The grid is bound here, after LocalizeComponent has renamed the text column; binding
			// any earlier would use the old name.
			filterGridColumn.FieldName = filterTextColumn.ColumnName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetExtraColumns(ValuesPairExpression expression, DataRow row)
		{
			base.SetExtraColumns(expression, row);

			FilterInfo filter = ((UpdateStatement)Statement).ExtractFilter(expression);

			if (filter != null)
			{
				row[filterOperationColumn] = filter.Operation;

				if (filter.Operation is MultiOperation)
				{
					// For multi operations the constant is shown too: operator text X and
					// generated constant Y give "X Y", formatted with the invariant culture.
					row[filterTextColumn] = string.Format(CultureInfo.InvariantCulture, "{0} {1}", filter.OperatorText, Generate(filter.Constant));
				}
				else
				{
					row[filterTextColumn] = filter.OperatorText;
				}
			}
			else
			{
				// With no filter, both cells are cleared so the row shows nothing from an earlier
				// filter.
				row[filterOperationColumn] = null;
				row[filterTextColumn] = string.Empty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
		{
			base.OnEditorValidating(e);

			// Only edits in the filter column change the statement's filter.
			if (dataGridView.FocusedColumn == filterGridColumn)
			{
				ChangeFilter(GridEditor.GetString(e.Value));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			filterTextColumn = new DataColumn();
			filterOperationColumn = new DataColumn();
			filterGridColumn = new GridColumn();

			#region Prepared Code
			
			dataTable.Columns.AddRange(new DataColumn[] {
				filterTextColumn,
				filterOperationColumn});

			filterTextColumn.DataType = typeof(String);
			filterOperationColumn.DataType = typeof(Object);

			dataGridView.Columns.AddRange(new GridColumn[] {
				filterGridColumn});

			//
			// colFilter
			//
			filterGridColumn.Name = "gcFilter";
			filterGridColumn.Visible = true;
			filterGridColumn.VisibleIndex = 3;
			filterGridColumn.Width = 120;
			filterGridColumn.OptionsColumn.AllowMove = false;
			//
			// colFilterText
			//
			filterTextColumn.ColumnName = "Filter";
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LocalizeComponent()
		{
			filterTextColumn.ColumnName = QueryBuilderRes.UpdateEditor_colFilterText_ColumnName;
		}
	}
}

/*
 * Adds a filter column to the inherited insert editor grid for UPDATE statements. SetExtraColumns
 * reads each row's filter through ExtractFilter and stores the operation object along with its
 * display text. Edits to the filter cell reach ChangeFilter during validation. The constructor
 * must call InitializeComponent first, because everything after it uses the columns that call
 * creates.
 */
using System.Data;
using System.Globalization;
using Devart.SytaTor.LanguageService.StatementExpressions;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// Represents Editor interface for formation of Update expression.
  /// </summary>
  internal class UpdateEditor : InsertEditor
  {
    private DataColumn colFilterText;
    private DataColumn colFilterOperation;
    private GridColumn gcFilter;

    public UpdateEditor(QueryBuilderControl queryBuilder)
      : base(queryBuilder, EditorType.Update)
    {
      InitializeComponent();
      LocalizeComponent();

      // The grid column binds by the localized name, so this line must follow LocalizeComponent.
      colFilterOperation.ColumnName = FilterMultiOperationColumnName;
      gcFilter.FieldName = colFilterText.ColumnName;
    }

    protected override void SetExtraColumns(ValuesPairExpression selectedColumn, DataRow row)
    {
      base.SetExtraColumns(selectedColumn, row);

      FilterInfo filterInfo = ((UpdateStatement)Statement).ExtractFilter(selectedColumn);
      if(filterInfo != null)
      {
        row[colFilterOperation] = filterInfo.Operation;
        // A multi operation shows the operator text, a space and the generated constant, formatted
        // with the invariant culture; any other operation shows only the operator text.
        if(filterInfo.Operation is MultiOperation)
        {
          row[colFilterText] = string.Format(CultureInfo.InvariantCulture, "{0} {1}", filterInfo.OperatorText,
            Generate(filterInfo.Constant));
        }
        else
        {
          row[colFilterText] = filterInfo.OperatorText;
        }
      }
      else
      {
        // With no filter, both cells are cleared.
        row[colFilterOperation] = null;
        row[colFilterText] = string.Empty;
      }
    }

    protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
    {
      base.OnEditorValidating(e);
      // Only edits in the filter column change the statement's filter.
      if(dataGridView.FocusedColumn == gcFilter)
      {
        ChangeFilter(GetString(e.Value));
      }
    }

    /// <summary>
    /// Adds the two data columns to the inherited table, and the filter column to the inherited
    /// grid at visible index 3; LocalizeComponent later replaces the name "Where".
    /// </summary>
    private void InitializeComponent()
    {
      colFilterText = new DataColumn();
      colFilterOperation = new DataColumn();
      gcFilter = new GridColumn();
      // 
      // dataTable
      // 
      dataTable.Columns.AddRange(new DataColumn[] { colFilterText, colFilterOperation });
      // 
      // colFilterText
      // 
      colFilterText.DataType = typeof(string);
      // 
      // colFilterOperation
      // 
      colFilterOperation.DataType = typeof(object);
      // 
      // dataGridView
      // 
      dataGridView.Columns.AddRange(new GridColumn[] { gcFilter });
      // 
      // gcFilter
      // 
      gcFilter.Name = "gcFilter";
      gcFilter.Visible = true;
      gcFilter.VisibleIndex = 3;
      gcFilter.Width = 120;
      gcFilter.OptionsColumn.AllowMove = false;
      // 
      // colFilterText
      // 
      colFilterText.ColumnName = "Where";
    }

    private void LocalizeComponent()
    {
      colFilterText.ColumnName = QueryBuilderRes.UpdateEditor_colFilterText_ColumnName;
    }
  }
}

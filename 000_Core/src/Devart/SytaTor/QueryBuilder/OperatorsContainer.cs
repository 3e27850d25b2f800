using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The operand editor's operators: one grid row with a cell for each operator; a double-click
    /// on a cell raises OperatorClicked with that operator.
    /// </summary>
    public class OperatorsContainer : GridControl
    {
        private readonly GridView view;

        public event EventHandler<OperatorClickedEventArgs> OperatorClicked;

        public OperatorsContainer()
        {
            view = new GridView();
            view.OptionsView.ShowColumnHeaders = false;
            view.OptionsBehavior.Editable = false;
            view.DoubleClick += OnViewDoubleClick;
            MainView = view;
        }

        public void SetDataSource(IList<string> operators)
        {
            DataTable table = new DataTable();
            foreach (string op in operators)
                table.Columns.Add();
            DataRow row = table.NewRow();
            for (int i = 0; i < operators.Count; i++)
                row[i] = operators[i];
            table.Rows.Add(row);
            DataSource = table;
            view.PopulateColumns();
        }

        private void OnViewDoubleClick(object sender, EventArgs e)
        {
            GridHitInfo hit = view.CalcHitInfo(PointToClient(MousePosition));
            if (hit.InRowCell && OperatorClicked != null)
                OperatorClicked(this, new OperatorClickedEventArgs(view.GetDataRow(hit.RowHandle)[hit.Column.AbsoluteIndex]));
        }
    }
}

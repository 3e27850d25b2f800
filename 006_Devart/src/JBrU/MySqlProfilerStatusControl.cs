/*
 * Shows MySQL status variables in a grid, fills in each variable's description from a resource
 * lookup, and compares several status results by their value column. The constructor hooks a
 * display-text handler onto VariablesView. That handler reads the StatusGlobal column from the
 * grid's bound DataTable, so every bound table must carry that column.
 */
namespace JBrU;

using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using Devart.SytaTor.MySql;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.SytaTor.QueryProfiler.MySql;
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using IContainer = Devart.Shell.IIocContainer;
using IProfilerElementView = Devart.SytaTor.QueryProfiler.IProfilerElementView; // the query profiler part's, not 002's of the same name in Devart.SytaTor
using SqlProfilerStatusControl = Devart.SytaTor.QueryProfiler.SqlProfilerStatusControl;
using SqlProfiler = Devart.SytaTor.QueryProfiler.SqlProfiler; // the query profiler part's, which merges results for comparison

internal class MySqlProfilerStatusControl: SqlProfilerStatusControl, IProfilerElementView, IClipboardUser
{	
	public MySqlProfilerStatusControl()
	{
		VariablesView.CustomColumnDisplayText += OnVariablesCustomColumnDisplayText;
	}
	
	protected override void SetVarsInfo(DataTable table)
	{
		foreach (DataRow row in table.Rows)
		{
			string name = row[0].ToString();
            // The variable name in the first column is the resource key; a name with no entry gets
            // null as its description.
            string s = MySqlStatusVariablesSR.ResourceManager.GetString(name, MySqlStatusVariablesSR.Culture);
            row["DescriptionField"] = s;
		}
	}

    protected override DataTable CompareResults(IList<IQueryProfilerElement> elements)
    {
        IList<DataTable> tables = new List<DataTable>();
        for (int i = 0; i < elements.Count; i++)
        {
            tables.Add((DataTable)elements[i].Data);
        }
        // Only the value column is compared, with no tolerance: values are Equal only when
        // Object.Equals holds.
        IList<string> columns = ["value"];
        return SqlProfiler.MergeTablesForComparison(tables, columns, 0,
            (key, x, y) => Object.Equals(x, y) ? ProfilerDifference.Equal : ProfilerDifference.Different);
    }

	private void OnVariablesCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
	{
		// A negative ListSourceRowIndex has no data-source row, so there is no StatusGlobal to
		// read.
		if (e.Column.FieldName == "variable_name" && e.ListSourceRowIndex >= 0)
		{
			string v = e.Value.ToString();
			bool globalRequired = MySqlQueryProfiler.ActualValueStatusVariables.Contains(v);
			bool statusGlobal = (bool)((DataTable)VariablesView.GridControl.DataSource!).Rows[e.ListSourceRowIndex]["StatusGlobal"];
			// A name in ActualValueStatusVariables gets the actual-global or actual suffix
			// depending on StatusGlobal; any other name gets the global suffix only when
			// StatusGlobal is true.
			if (globalRequired)
			{
				if (statusGlobal)
				{
					v = v + " " + DbStringsRes.VariablesActualGlobal;
				}
				else
				{
					v = v + " " + DbStringsRes.VariablesActual;
				}
			}
			else if (statusGlobal)
			{
				v = v + " " + DbStringsRes.VariablesGlobal;
			}
			e.DisplayText = v;
		}
	}
}

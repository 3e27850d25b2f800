/*
 * Shows MySQL status variables in the profiler status control. Each row gets a localized
 * description, and names in the grid get suffixes that mark global and listed variables. Compared
 * profiler results are merged into one table on the "value" column. The constructor hooks the
 * grid's display-text event, so the suffixes apply to every row the view shows.
 */
using Devart.SytaTor;
using Devart.SytaTor.MySql;
using Devart.SytaTor.QueryProfiler;
using DevExpress.XtraGrid.Views.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;

namespace Tk1e
{
  internal class MySqlProfilerStatusControl : SqlProfilerStatusControl
  {
    private System.ComponentModel.Container components;

    public MySqlProfilerStatusControl()
    {
      ((ColumnView) this.VariablesView).CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(this.OnVariablesCustomColumnDisplayText);
    }

    /// <summary>
    /// The first column's text is the resource key, and a name missing from the resources leaves
    /// the description null.
    /// </summary>
    protected override void SetVarsInfo(DataTable variables)
    {
      foreach (DataRow row in (InternalDataCollectionBase) variables.Rows)
      {
        string str1 = row[0].ToString();
        ResourceManager resourceManager = MySqlStatusVariablesSR.ResourceManager;
        string name = str1;
        var Culture = MySqlStatusVariablesSR.Culture;
        string description = resourceManager.GetString(name, Culture);
        row["DescriptionField"] = (object) description;
      }
    }

    protected override DataTable CompareResults(
      IList<IQueryProfilerElement> queryProfilerElements)
    {
      IList<DataTable> tables = (IList<DataTable>) new List<DataTable>();
      for (int index = 0; index < queryProfilerElements.Count; ++index)
        tables.Add((DataTable) queryProfilerElements[index].Data);
      // Only "value" is compared, and two nulls count as equal. Any difference is flagged
      // LeftPropAddedRightPropAdded.
      return SqlProfiler.MergeTablesForComparison(tables, (IList<string>) new List<string>(){"value"}, 0, (RowComparisonDelegate) ((key, x, y) =>
      {
        return !object.Equals(x, y) ? ProfilerDifference.LeftPropAddedRightPropAdded : ProfilerDifference.Unchanged;
      }));
    }

    private void OnVariablesCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
      // Only variable_name cells of rows backed by the data source are rewritten.
      if (!(e.Column.FieldName == "variable_name") || e.ListSourceRowIndex < 0)
        return;
      string text = e.Value.ToString();
      bool flag1 = Ukt7.lktz().Contains(text);
      // StatusGlobal is read from the DataTable by source row index, not by visible row position.
      bool isGlobal = (bool) ((DataTable) ((BaseView) this.VariablesView).GridControl.DataSource).Rows[e.ListSourceRowIndex]["StatusGlobal"];
      // For example, a listed name with StatusGlobal true gets VariablesActualGlobal, and an
      // unlisted local one keeps its plain text.
      if (flag1)
      {
        if (isGlobal)
          text = text + " " + DbStringsRes.VariablesActualGlobal;
        else
          text = text + " " + DbStringsRes.VariablesActual;
      }
      else if (isGlobal)
        text = text + " " + DbStringsRes.VariablesGlobal;
      e.DisplayText = text;
    }
  }
}

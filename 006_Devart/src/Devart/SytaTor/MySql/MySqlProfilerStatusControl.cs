/*
 * Shows MySQL status variables. Each row gets a description from the status variable resources,
 * and comparisons match the value column by plain equality. The variable name column gets a suffix
 * that tells whether the value is global, actual, or both.
 */
using System;
using System.Data;

using Devart.SytaTor.QueryProfiler;
using DevExpress.XtraGrid.Views.Base;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
	internal class MySqlProfilerStatusControl : SqlProfilerStatusControl, IProfilerElementView, IClipboardUser
	{
		private System.ComponentModel.Container components;

		public MySqlProfilerStatusControl () : base()
		{
			base.VariablesView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(VariablesView_CustomColumnDisplayText);
		}

		#region SqlProfilerStatusControl Members
		protected override void SetVarsInfo(DataTable table)
		{
			foreach (DataRow variableRow in table.Rows)
			{
				string variableName = variableRow[0].ToString();
				// GetString returns null for a variable with no resource entry, which leaves its
				// description empty.
				string description = MySqlStatusVariablesSR.ResourceManager.GetString(variableName, MySqlStatusVariablesSR.Culture);
				variableRow["DescriptionField"] = description;
			}
		}

		protected override DataTable CompareResults(System.Collections.Generic.IList<IQueryProfilerElement> elements)
		{
			System.Collections.Generic.IList<DataTable> tables = new System.Collections.Generic.List<DataTable>();
			for (int i = 0; i < elements.Count; i++)
			{
				tables.Add((DataTable)elements[i].Data);
			}

			System.Collections.Generic.IList<string> columns = new System.Collections.Generic.List<string> { "value" };
			// Status values are compared only by object equality, so any difference is marked
			// ValueNotFound rather than greater or less.
			return SqlProfiler.MergeTablesForComparison(tables, columns, 0,
				(key, x, y) => { return object.Equals(x, y) ? ProfilerDifference.EqualRecords : ProfilerDifference.ValueNotFound; });
		}

		#endregion
		#region VariablesView members
		private void VariablesView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			if (e.Column.FieldName == "variable_name")
			{
				// Rows with a negative list source index keep their default text.
				if (e.ListSourceRowIndex >= 0)
				{
					string text = e.Value.ToString();
					bool isSupported = MySqlStatusMartices.GlobalSupport.Contains(text);
					// StatusGlobal must hold a bool; the history serializer registers that column
					// as bool when loading.
					bool status = (bool)((DataTable)base.VariablesView.GridControl.DataSource).Rows[e.ListSourceRowIndex]["StatusGlobal"];
					// Names in GlobalSupport get the actual-global or the actual suffix depending
					// on the flag; other names get the global suffix only when the flag is set.
					if (isSupported)
					{
						if (status)
						{
							text += " " + DbStringsRes.VariablesActualGlobal;
						}
						else {
							text += " " + DbStringsRes.VariablesActual;
						}
					}
					else
					{
						if (status)
						{
							text += " " + DbStringsRes.VariablesGlobal;
						}
					}
					e.DisplayText = text;
				}
			}
		}
		#endregion
	}
}

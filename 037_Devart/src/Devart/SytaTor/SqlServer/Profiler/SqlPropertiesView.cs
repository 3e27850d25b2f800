/*
 * Shows SQL profiler properties in a grid whose second column uses an auto-height memo editor, so
 * multi-line values expand their rows. The table comes either from statement data or from a
 * DataTable attached to the element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor;


namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class SqlPropertiesView : ProfilerPropertiesControl
	{
		/// <summary>
		/// Created once in the constructor and reassigned to the second column after every ShowInfo
		/// call.
		/// </summary>
		private RepositoryItemMemoEdit memoEdit;
		public SqlPropertiesView(SqlProfilerControl profilerControl, IDictionary<string, string> propertyDescriptions)
			: base(profilerControl, propertyDescriptions, "SqlProfiler")
		{
			memoEdit = new RepositoryItemMemoEdit();
			memoEdit.AutoHeight = true;
			this.components.Add(memoEdit);
			dgPropertiesView.OptionsView.RowAutoHeight = true;
		}
		public ProfilerElement SelectedProfilerResult
		{
			get
			{
				// Null when no column has focus or when the focused column's Tag is not a profiler
				// element.
				if (dgPropertiesView.FocusedColumn != null)
					return dgPropertiesView.FocusedColumn.Tag as ProfilerElement;
				else
					return null;
			}
		}
		
		public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			base.ShowInfo(profilerResult, element, headerText);
			if (dgPropertiesView.Columns.Count > 0)
			{
				// Clears any sort on the first column so rows keep the order of the property
				// table.
				dgPropertiesView.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.None;
				dgPropertiesView.Columns[1].ColumnEdit = memoEdit;
			}

		}

		protected override DataTable GetPropertyTable(ProfilerElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Data == null)
			{
				throw new InvalidOperationException("The Data of the element is null.");
			}
			
			// Statement data supplies its own property table. Otherwise the data must already be a
			// DataTable, and any other type throws.
			StmtData xmlEventTree = element.Data as StmtData;
			if (xmlEventTree == null)
			{
				DataTable dataTable = element.Data as DataTable;
				if (dataTable == null)
				{
					throw new InvalidOperationException("Unexpected type of data in the profiler element.");
				}
				return dataTable;
			}
			else 
			{
				return xmlEventTree.PropertyTable;
			}
		}		
	}
}

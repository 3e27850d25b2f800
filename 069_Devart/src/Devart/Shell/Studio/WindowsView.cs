/*
 * Binds a grid to a WindowsViewModel's window list and shows only the Name and Path columns,
 * read-only. Save and Close Window(s) clicks, and multi-row selection changes, are forwarded to
 * the view model. The Enabled state of the Save, Close Window(s) and Activate buttons follows
 * view-model properties through data binding, and Window returns the view model's selected window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

using Devart.Shell.Common;

namespace Devart.Shell.Studio
{
	partial class WindowsView : ViewBase
	{
		public WindowsView()
		{
			InitializeControls();
			LocalizeControls();
			// InitView must run after InitializeControls because it configures the grid and
			// buttons created there.
			InitView();
		}

		public IWindow Window
		{
			get { return viewModel.SelectedWindow; }
		}

		void InitView()
		{
			viewModel = new WindowsViewModel();
			gcMain.DataSource = viewModel.Windows;

			// The columns come from the data source bound just above. All of them are hidden and
			// made read-only, then Name and Path are shown again, so any other property of the
			// items stays hidden.
			foreach (GridColumn column in gvMain.Columns)
			{
				column.OptionsColumn.AllowFocus = false;
				column.OptionsColumn.ReadOnly = true;
				column.Visible = false;
			}

			GridColumn colName = gvMain.Columns["Name"];
			colName.Caption = ShellRes.OpenWindowView_columnName_Caption;
			colName.VisibleIndex = 0;
			colName.Visible = true;

			GridColumn colPath = gvMain.Columns["Path"];
			colPath.Caption = ShellRes.OpenWindowView_columnPath_Caption;
			colPath.VisibleIndex = 1;
			colPath.Visible = true;

			// Each binding reads the named view-model property by its exact name, so a name that
			// does not match fails only at run time.
			btnSave.DataBindings.Add("Enabled", viewModel, "SaveEnabled");
			btnCloseWindow.DataBindings.Add("Enabled", viewModel, "CloseWinodwsEnabled");
			btnActivate.DataBindings.Add("Enabled", viewModel, "ActivateEnabled");
		}

		void OnSaveClick(object sender, EventArgs e)
		{
			viewModel.Save();
		}

		void OnCloseWindowClick(object sender, EventArgs e)
		{
			viewModel.CloseWindows();
		}

		void OnRowSelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			// Every selected row index is mapped to its WindowItem, so a multi-row selection
			// reaches the view model as one sequence.
			viewModel.SelectionChanged(gvMain.GetSelectedRows().Select(GetWindowItem));
		}

		#region Fields

		WindowsViewModel viewModel;
		#endregion
	}
}

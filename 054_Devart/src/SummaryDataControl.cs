using System;
using System.Windows.Forms;
using System.Data;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor;
using OperationAbortedException = Devart.Shell.OperationAbortedException;

/// <summary>
/// User Interface for the SummaryDataControl Control
/// </summary>
internal class SummaryDataControl : Control, ISummaryPanel, ITextSearchProvider
{
	/// <summary>
	/// The editor instance must implement Control, ToolWindowControlWithToolbar, ICommandTarget and
	/// ITextSearchProvider, because the constructor and members cast it to each of these.
	/// </summary>
	private IDataTableEditor dataTableEditor = ServiceManager.GetService<IDataViewService>().CreateDataTableEditor(true, ServiceManager.Options.GetOptionGroup("ObjectViewer"), true);

	/// <summary>
	/// Initializes a new instance of the <see cref="SummaryDataControl"/> class.
	/// </summary>
	public SummaryDataControl(ICommandTarget cmdTarget) {
		Name = "SummaryDataControl";
		Control control = (Control)dataTableEditor;
		control.Dock = DockStyle.Fill;
		Controls.Add(control);
		// Whenever the editor's controls change, Refresh and StopRefresh are re-queried so the
		// toolbar state follows IsRefreshing.
		ToolWindowControlWithToolbar editor = (ToolWindowControlWithToolbar)dataTableEditor;
		editor.ControlsUpdated += new EventHandler(delegate(object sender, EventArgs args) {
				ServiceManager.Commands.UpdateCommand("Refresh", "Standard", null);
				ServiceManager.Commands.UpdateCommand("StopRefresh", "Standard", null);
		});
	}

	#region ISummaryPanel Members

	public void ClearContents() {
		dataTableEditor.Clear();
	}

	/// <summary>
	/// Null summary info or a null Data table leaves the grid showing whatever it had; call
	/// ClearContents to blank it. objectNameToSelect is ignored.
	/// </summary>
	public void DisplayContents(ISummaryInfo summaryInfo, string objectNameToSelect) {
		if (summaryInfo != null) {
			DataTable curTable = summaryInfo.Data;
			if (curTable != null) {
                dataTableEditor.ViewData(curTable);
			}
		}
	}

	/// <summary>
	/// CheckChanges throws OperationAbortedException when the pending-changes check is cancelled;
	/// that means "don't update yet", so it becomes false instead of propagating.
	/// </summary>
	public bool ReadyForUpdate() {
		try {
			dataTableEditor.CheckChanges();
			return true;
		} catch (OperationAbortedException) {
			return false;
		}
	}

	public void Print() {
		// When the Standard.Print command isn't registered, printing does nothing.
		ICommand command = ServiceManager.Commands.FindCommand("Print", "Standard");
		if (command != null) {
			(dataTableEditor as ICommandTarget).InvokeCommand(command, null);
		}
	}

	public void StartRefresh() {
		dataTableEditor.StartRefreshData();
	}

	public void StopRefresh() {
		dataTableEditor.StopRefreshData();
	}

	public bool IsRefreshing {
		get {
			return dataTableEditor.IsRefreshing;
		}
	}

	#endregion

	#region ITextSearchProvider Members

	/// <summary>
	/// All search members forward to the editor, so the grid itself is the search target.
	/// </summary>
	public int ItemCount {
		get {
			return ((ITextSearchProvider)dataTableEditor).ItemCount;
		}
	}

	public ITextSearchProvider NextTarget {
		get {
			return ((ITextSearchProvider)dataTableEditor).NextTarget;
		}
	}

	public ITextSearchProvider SearchTarget {
		get {
			return ((ITextSearchProvider)dataTableEditor).SearchTarget;
		}
	}

	public ITextSearchProvider GetSearchTargetByName(string targetName) {
		return dataTableEditor.GetSearchTargetByName(targetName);
	}

	public void SetSearchFilter(string filter) {
		dataTableEditor.SetSearchFilter(filter);
	}

	#endregion
}

/*
 * Shows each database file of a restore in a grid and lets the user choose where each one is
 * restored. LoadStateInternal fills the grid from Settings.DatabaseFiles, using each file's saved
 * RestoreAs or a path under the default folder for its type. While the relocate group is checked,
 * the data and log folder editors rewrite the Restore As cell of matching rows; unchecking moves
 * rows back under the default folders. Changes to the Restore As column are written back to the
 * matching DatabaseFileInfo, both from the table's ColumnChanged handler and directly from the
 * update routines.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor.Data;
using sytaTor.SqlServer.DatabaseManagement.RestoreDatabase;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Wizards.SqlServer
{
	/// <summary>
	/// Restore database files page
	/// </summary>
	internal partial class FilesRestorePage : RestoreBaseWizardPage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FilesRestorePage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			InitializeStrings();

			// Column names are assigned only here, after the designer has built the table; the
			// grid columns and all row indexing rely on these names.
			InitializeColumns();
		}

		#region Validation

		protected override bool CanContinue
		{
			get
			{
				// Folder validation runs only while relocation is checked, so empty folder editors
				// never block the wizard when relocation is off.
				return base.CanContinue && (!gbRelocateDatabase.Checked || vpFilesPath.Validate());
			}
			set
			{
				base.CanContinue = value;
			}
		}

		#endregion

		#region Columns

		/// <summary>
		/// Each constant is both a DataColumn name and the key of the grid column created from it.
		/// </summary>
		const string LogicalFileColumn = "LogicalFileColumn";
		const string FileTypeColumn = "FileTypeColumn";
		const string OrigFileNameColumn = "OrigFileNameColumn";
		const string RestoreAsColumn = "RestoreAsColumn";

		private void InitializeColumns()
		{
			this.clLogicalFileName.ColumnName = LogicalFileColumn;
			this.clFileType.ColumnName = FileTypeColumn;
			this.clOrigFileName.ColumnName = OrigFileNameColumn;
			this.clRestoreAs.ColumnName = RestoreAsColumn;

			// PopulateColumns builds one grid column per table column; all are made read-only
			// below, then only Restore As is re-enabled with an always-visible browse button.
			this.gvMainView.PopulateColumns(gridTable);
			foreach (GridColumn col in this.gvMainView.Columns)
			{
				col.OptionsColumn.AllowEdit = false;
				col.OptionsColumn.AllowMove = false;
				col.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
				col.OptionsColumn.AllowSize = true;
				col.OptionsColumn.AllowFocus = true;
			}

			this.gcFiles.RepositoryItems.Add(riRestorAsEdit);
			this.gvMainView.Columns[RestoreAsColumn].OptionsColumn.AllowEdit = true;
			this.gvMainView.Columns[RestoreAsColumn].ColumnEdit = riRestorAsEdit;
			this.gvMainView.Columns[RestoreAsColumn].ShowButtonMode = ShowButtonModeEnum.ShowAlways;
		}

		private void LoadGrid()
		{
			// Cleared first so a reload does not duplicate rows; a null file list leaves the grid
			// empty.
			this.gridTable.Rows.Clear();

			if (Settings.DatabaseFiles != null)
			{
				foreach (DatabaseFileInfo item in Settings.DatabaseFiles)
				{
					DataRow row = this.gridTable.NewRow();

					row[LogicalFileColumn] = item.LogicalFileName;
					// The type is stored as display text, not as the enum; ParseType turns it back
					// by comparing texts.
					row[FileTypeColumn] = GetTypeText(item.FileType);
					row[OrigFileNameColumn] = item.OriginalFileName;
					// A saved RestoreAs wins; otherwise, if the default folder for the type is
					// C:\Data, an original D:\old\sales.mdf becomes C:\Data\sales.mdf.
					row[RestoreAsColumn] = item.RestoreAs ??
											CreateDefaultPath(item);

					this.gridTable.Rows.Add(row);
				}
			}

			if (this.gridTable.Rows.Count > 0)
				this.gvMainView.BestFitColumns();

		}

		private string CreateDefaultPath(DatabaseFileInfo file)
		{
			return Path.Combine(GetDefaultFolder(file.FileType),
								Path.GetFileName(file.OriginalFileName));
		}

		private string GetDefaultFolder(string type)
		{
			// Converts the grid's type text back to the enum before asking for the type's default
			// folder.
			return GetDefaultFolder(this.ParseType(type));
		}

		#endregion

		private void UpdateDefultPaths()
		{
			SqlRestoreWizard wizard = (SqlRestoreWizard)Wizard;
			// Assigning the editors raises their EditValueChanged handlers, which rewrite rows
			// when relocation is checked.
			this.edDataFileFolder.EditValue = DefaultDataFolder;
			this.edLogFileFolder.EditValue = DefaultLogFolder;
		}

		private bool CheckFileType(object typeString, DatabaseFileType databaseFileType)
		{
			return CheckFileType((string)typeString, databaseFileType);
		}

		private bool CheckFileType(string typeString, DatabaseFileType databaseFileType)
		{
			// Any text that matches no known type's text makes ParseType return Unknown.
			return typeString == GetTypeText(databaseFileType);
		}

		/// <summary>
		/// Returns the first row the predicate accepts, or null when none does.
		/// </summary>
		private DataRow GetFirst(Func<DataRow, bool> predicate)
		{
			foreach (DataRow row in gridTable.Rows)
			{
				if (predicate(row))
					return row;
			}

			return null;
		}

		#region DatabaseFileType support

		private object GetTypeText(DatabaseFileType databaseFileType)
		{
			switch (databaseFileType)
			{
				case DatabaseFileType.DataFile:
					return MsSqlSR.FilesRestorePage_DatabaseFileType_Data;
				case DatabaseFileType.LogFile:
					return MsSqlSR.FilesRestorePage_DatabaseFileType_Log;
				case DatabaseFileType.FullTextCatalog:
					return MsSqlSR.FilesRestorePage_DatabaseFileType_FullText;
				case DatabaseFileType.FileStream:
					return MsSqlSR.FilesRestorePage_DatabaseFileType_FileStream;
				case DatabaseFileType.Unknown:
				// Unknown and any enum value not listed share the same glossary text.
				default:
					return GlossaryRes.Unknown;
			}
		}

		private DatabaseFileType ParseType(string fileType)
		{
			foreach (DatabaseFileType value in Enum.GetValues(typeof(DatabaseFileType)))
			{
				if (CheckFileType(fileType, value))
					return value;
			}

			return DatabaseFileType.Unknown;
		}

		#endregion

		private FolderBrowserForm GetSelecFolderDialog(string defaultPath, string text, string headerText)
		{
			IDataConnectionSupport connectionSupport = this.ConnectionSupport;

			// The caption is a format string whose placeholder receives the connection's text.
			return new FolderBrowserForm(new SqlFolderBrowserProvider(connectionSupport), defaultPath)
			{
				MaximizeBox = true,
				Multiselect = false,
				Filter = GlossaryRes.AnyFileFilter,
				Text = String.Format(text, connectionSupport.DataConnection.Text),
				HeaderText = headerText
			};
		}


		private void ForeachGridRows(Action<DataRow> action)
		{
			// A null action does nothing.
			if (action != null)
			{
				foreach (DataRow row in gridTable.Rows)
				{
					action(row);
				}
			}
		}

		private void gbRelocateDatabase_CheckedChanged(object sender, EventArgs e)
		{
			UpdatePaths(this.gbRelocateDatabase.Checked);
		}

		#region Updating RestoreAs column

		private void UpdatePaths(bool withRelocate)
		{
			if (withRelocate)
			{
				UpdateDataPath();
				UpdateLogPath();
			}
			else
			{
				// Warning icons are cleared because the folder editors no longer take part in
				// validation.
				this.vpFilesPath.RemoveControlError(this.edDataFileFolder);
				this.vpFilesPath.RemoveControlError(this.edLogFileFolder);

				ForeachGridRows((row) =>
				{
					// Keeps only the file name and moves it under the type's default folder, e.g.
					// E:\New\sales_log.ldf on a log row becomes the default log folder plus
					// sales_log.ldf.
					row[RestoreAsColumn] = Path.Combine(GetDefaultFolder((string)row[FileTypeColumn]),
						Path.GetFileName((string)row[RestoreAsColumn]));

					this.SetRestoreAsSetting(row);
				});
			}

			UpdateButtons();
		}

		private void UpdateLogPath()
		{
			ForeachGridRows((row) =>
			{
				// Only log rows take the log folder; UpdateDataPath handles every other type,
				// including full-text, FileStream and Unknown.
				if (CheckFileType(row[FileTypeColumn], DatabaseFileType.LogFile))
				{
					// Falls back to the original file name when Restore As is null.
					row[RestoreAsColumn] = Path.Combine((string)this.edLogFileFolder.EditValue,
						Path.GetFileName((string)row[RestoreAsColumn] ?? (string)row[OrigFileNameColumn]));

					this.SetRestoreAsSetting(row);
				}
			});
		}

		private void UpdateDataPath()
		{
			ForeachGridRows((row) =>
			{
				if (!CheckFileType(row[FileTypeColumn], DatabaseFileType.LogFile))
				{
					row[RestoreAsColumn] = Path.Combine((string)this.edDataFileFolder.EditValue,
						Path.GetFileName((string)row[RestoreAsColumn] ?? (string)row[OrigFileNameColumn]));

					this.SetRestoreAsSetting(row);
				}
			});
		}

		private void SetRestoreAsSetting(DataRow row)
		{
			// Rows are matched to settings by original file name; the first match is updated.
			DatabaseFileInfo info = Settings.DatabaseFiles.Find(
				(info_) => info_.OriginalFileName == (string)row[OrigFileNameColumn]);

			if (info != null)
			{
				string path = (string)row[RestoreAsColumn];
				// An empty path is saved as null, so the next LoadGrid builds a default path
				// again.
				info.RestoreAs = String.IsNullOrEmpty(path) ? null : path;
			}
		}

		private void edLogFileFolder_EditValueChanged(object sender, EventArgs e)
		{
			// Folder edits rewrite rows only while relocating; the buttons are refreshed either
			// way.
			if (this.gbRelocateDatabase.Checked)
				UpdateLogPath();

			UpdateButtons();
		}

		private void edDataFileFolder_EditValueChanged(object sender, EventArgs e)
		{
			if (this.gbRelocateDatabase.Checked)
				UpdateDataPath();

			UpdateButtons();
		}

		private void gridTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// Reacts to any change of the Restore As cell, whether typed by the user or set in
			// code.
			if (e.Column.ColumnName == RestoreAsColumn)
				SetRestoreAsSetting(e.Row);
		}

		#endregion

		#region Editing RestoreAs column

		private void riRestorAsEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// The dialog opens at the folder of the cell's current path, with its file name
			// preselected.
			string path = ((ButtonEdit)sender).Text;
			string dir = Path.GetDirectoryName(path);


			FolderBrowserForm folderDialog = GetSelecFolderDialog(dir, MsSqlSR.FilesRestorePage_BrowseFile_Caption,
				MsSqlSR.FilesRestorePage_BrowseFiles_Header);
			folderDialog.ShowFiles = true;
			folderDialog.AllowCreate = true;
			folderDialog.SelectedFile = Path.GetFileName(path);

			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				string file = folderDialog.SelectedFile;
				// A relative selection is joined to the folder chosen in the dialog before it is
				// written back.
				if (!Path.IsPathRooted(file))
				{
					file = Path.Combine(folderDialog.SelectedPath, file);
				}
				((ButtonEdit)sender).EditValue = file;
			}
			// Disposed whether or not the dialog was confirmed.
			folderDialog.Dispose();
		}

		#endregion

		private void edDataFileFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			ShowSelectDirDialog((ButtonEdit)sender);
		}

		private void edLogFileFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			ShowSelectDirDialog((ButtonEdit)sender);
		}

		private void ShowSelectDirDialog(ButtonEdit editor)
		{
			string path = editor.EditValue as string;


			FolderBrowserForm folderDialog = GetSelecFolderDialog(path,
				MsSqlSR.FilesRestorePage_BrowseFolder_Caption, MsSqlSR.FilesRestorePage_BrowseFolder_Header);

			// The editor keeps its old value when the dialog is cancelled.
			if (folderDialog.ShowDialog() == DialogResult.OK)
				editor.EditValue = folderDialog.SelectedPath;
			folderDialog.Dispose();
		}

		#region State management

		protected override void LoadStateInternal(bool reload)
		{
			LoadGrid();

			// On reload the editors are reset to the default folders; otherwise, if relocation is
			// checked, the current folders are applied again over the freshly loaded rows.
			if (reload)
			{
				UpdateDefultPaths();
			}
			else if (this.gbRelocateDatabase.Checked)
				UpdatePaths(true);
		}

		#endregion

	}
}

/*
 * Connects the shell commands of the find-object results popup to the results control. Initialize
 * registers Delete, ClearAll and NavigateToSource with their handlers, and adds an update-only
 * handler for SubObjectEdit. Each click handler forwards to the control, and each update handler
 * sets the command's visibility and enabled state from the control's Can... checks. The only state
 * kept here is the navigate command's own text and tooltip, captured once so its caption can
 * switch between data mode and the default.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	class FindObjectResultsPopupProvider : PopupProvider
	{
		FindObjectResultsControl resultsControl;
		/// <summary>
		/// Set once the navigate command's first text and tooltip are captured and never reset, so
		/// later data-mode captions can't overwrite the saved defaults.
		/// </summary>
		bool navigateDefaultsSaved;
		string navigateDefaultText;
		string navigateDefaultToolTip;

		public FindObjectResultsPopupProvider(FindObjectResultsControl resultsControl)
			: base(typeof(FindObjectResultsControl), string.Empty, string.Empty)
		{
			this.resultsControl = resultsControl;
		}

		protected override void Initialize(string cmdPrefix, string commandGroup)
		{
			RegisterCommandInfo("Delete", "Standard", 2520, CommandBarControlType.Button);
			RegisterCommandHandlers("Delete", "Standard", Delete_Invoke, Delete_Update);

			RegisterCommandInfo("ClearAll", "Standard", 2620, CommandBarControlType.Button);
			RegisterCommandHandlers("ClearAll", "Standard", ClearAll_Click, ClearAll_Update);

			RegisterCommandInfo("NavigateToSource", "SytaTor", 2510, CommandBarControlType.Button);
			RegisterCommandHandlers("NavigateToSource", "SytaTor", NavigateToSource_Click, NavigateToSource_Update);

			// SubObjectEdit gets no invoke handler, only an update that hides it in this popup.
			RegisterCommandHandlers("SubObjectEdit", "SytaTor", null, SubObjectEdit_Update);
		}

		private void Delete_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// The instance is cast with as, so a selection that is not an IList<IDbObject> reaches
			// CanDeleteObjects as null.
			command.Visible = command.Enabled = resultsControl.CanDeleteObjects(instance as IList<IDbObject>);
		}

		private void Delete_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			resultsControl.DeleteObjects(instance as IList<IDbObject>);
		}

		private void ClearAll_Click(ICommand command, ref CommandStatus status, object instance)
		{
			resultsControl.Clear();
		}

		private void ClearAll_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = resultsControl.CanClearAll();
			// ClearAll stays visible even when disabled, unlike Delete and NavigateToSource, which
			// are hidden together with being disabled.
			command.Visible = true;
		}

		private void NavigateToSource_Click(ICommand command, ref CommandStatus status, object instance)
		{
			resultsControl.NavigateToSource();
		}

		private void NavigateToSource_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = command.Visible = resultsControl.CanNavigateToSource() ;

			// The caption is only changed while enabled; a hidden command keeps whatever text it
			// last had.
			if (command.Enabled)
			{
				// The defaults are captured before any data-mode swap, so switching back out of
				// data mode restores the command's own text rather than the data caption.
				if (!navigateDefaultsSaved)
				{
					navigateDefaultText = command.Text;
					navigateDefaultToolTip = command.ToolTip;
					navigateDefaultsSaved = true;
				}
				if (resultsControl.SearchMode == ObjectSearchMode.Data)
				{
					command.Text = CommonServicesSR.NavigateToDataCmdText;
					command.ToolTip = CommonServicesSR.NavigateToDataCmdToolTip;
				}
				else
				{
					command.Text = navigateDefaultText;
					command.ToolTip = navigateDefaultToolTip;
				}
			}
		}

		private void SubObjectEdit_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = false;
		}

	}
}

/*
 * Binds the numbered RecentFileN commands of the Standard group to entries of a
 * RecentFilesService. The constructor finds the commands, records each one's index in a table, and
 * registers open and status handlers. On every update the status handler shows, labels or hides
 * each item from the service's current list. The open handler hands the indexed path back to the
 * service.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// The handler of the Recent Files menu command.
	/// </summary>
	internal class RecentFilesMenuHandler
	{
		#region Fields

		Hashtable ht;
		RecentFilesService rfs;

		#endregion Fields

		#region Constructor

		public RecentFilesMenuHandler(RecentFilesService recentFilesService, Devart.Shell.Common.CommandTargetHelper commandTargetHelper)
		{
			this.rfs = recentFilesService;

			// In the DataCompare IDE no handlers are registered and the table stays null.
			if (ServiceManager.Shell.IdeType != IdeType.DataCompare)
			{
				ICommandService cs = ServiceManager.Commands;
				this.ht = new Hashtable();

				// Probes RecentFile0, RecentFile1 and so on until FindCommand returns null, so the
				// number of items is set by how many such commands exist.
				for (int i = 0; ; ++i)
				{
					ICommand cmd = cs.FindCommand("RecentFile" + i, "Standard");

					if (cmd == null)
						break;

					commandTargetHelper.RegisterCommandHandlers(cmd.Name, cmd.Group, new CommandHandler(OpenFile), new CommandHandler(UpdateMruItem_StatusInfo));
					this.ht.Add(cmd, i);
				}

				commandTargetHelper.RegisterCommandHandlers("RecentFilesMenu", "Standard", null,
					new CommandHandler(UpdateMainMruMenu_StatusInfo));
			}
		}

		#endregion Constructor

		#region Private method

		void UpdateMainMruMenu_StatusInfo(ICommand command, ref CommandStatus status, object commandTarget)
		{
			command.Enabled = rfs.Count > 0;
		}

		void UpdateMruItem_StatusInfo(ICommand command, ref CommandStatus status, object commandTarget)
		{
			int index = (int)this.ht[command];

			// Only the first min(Count, DisplayCount) entries are shown. With 25 stored paths and
			// DisplayCount 10, indexes 0 to 9 are visible, while 10 and up are hidden but left
			// enabled.
			if (index >= Math.Min(rfs.Count, rfs.DisplayCount))
			{
				command.Enabled = true;
				command.Visible = false;
				return;
			}

			string path = rfs[index];

			command.Enabled = true;
			command.Visible = true;
			command.ToolTip = path;
			// Index 2 gives a label starting "&3 ", where the ampersand makes the digit the menu
			// mnemonic.
			command.Text = string.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1, Devart.Shell.Common.Utils.FileUtils.GetShortPath(Devart.Shell.Common.Utils.FileUtils.DuplicateMnemonicChar(path)));
		}

		void OpenFile(ICommand command, ref CommandStatus status, object commandTarget)
		{
			int index = (int)this.ht[command];
			string path = rfs[index];
			rfs.OpenRecentFile(path, null);
		}

		#endregion Private method
	}
}

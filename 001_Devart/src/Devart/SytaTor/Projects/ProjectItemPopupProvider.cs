/*
 * Provides the base popup commands for project hierarchy items: Open and Exclude. Each is
 * registered with a menu position and a pair of handlers, one setting enabled and visible state
 * and one running the command. Subclasses override Initialize to add their own commands, with
 * positions offset from SpecificMenuPosition.
 */
using System;
using System.Collections;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	public class ProjectItemPopupProvider : PopupProvider
	{

		#region Public Constructors

		public ProjectItemPopupProvider(Type objectType, string commandGroup, string commandPrefix)
			: base(objectType, commandGroup, commandPrefix)
		{
			
		}

		#endregion Public Constructors

		#region Protected Constants

		/// <summary>
		/// Base for item-specific menu positions: Open sits at 310, Exclude at 320, and the
		/// connection item command at 330.
		/// </summary>
		protected const int SpecificMenuPosition = 300;

		#endregion Protected Constants

		#region Protected Methods

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			RegisterCommandInfo("ProjectItemOpen", "Project", ProjectItemPopupProvider.SpecificMenuPosition + 10, CommandBarControlType.Button);
			RegisterCommandHandlers("ProjectItemOpen", "Project", 
				new CommandHandler(OpenCommand_Exec), new CommandHandler(OpenCommand_UpdateCommand));
			RegisterCommandInfo("Exclude", "Project", ProjectItemPopupProvider.SpecificMenuPosition + 20, CommandBarControlType.Button);
			RegisterCommandHandlers("Exclude", "Project", 
				new CommandHandler(ExcludeCommand_Exec), new CommandHandler(ExcludeCommand_UpdateCommand));
		}

		#endregion Protected Methods

		#region Handlers

		private void OpenCommand_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			// For a multiple selection the handler only reports CommandStatus.Ok and leaves
			// Enabled and Visible unchanged.
			if (instance is IList)
			{
				status = CommandStatus.Ok;
				return;
			}
			// Open is enabled for object items, or for find/replace file items whose file exists,
			// and it is hidden whenever it is disabled.
			bool enabled = instance is ObjectItem;
			if (!enabled)
			{
				Devart.SytaTor.UI.FindReplace.FileItem item = instance as Devart.SytaTor.UI.FindReplace.FileItem;
				enabled = item != null && item.Exists;
			}
			command.Enabled = enabled;
			command.Visible = enabled;
		}

		private void OpenCommand_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			INode openable = instance as INode;
			// Status becomes Ok when the instance is not a node or OnDoubleClick returns false;
			// otherwise it is left as received.
			if (openable == null || !openable.OnDoubleClick())
				status = CommandStatus.Ok;
		}

		private void ExcludeCommand_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			if (!(instance is IProjectItem))
			{
				status = CommandStatus.Ok;
				return;
			}
			// Exclude is offered only while the project update manager is not busy.
			command.Enabled = !((IProjectUpdateManager)ServiceManager.GetService(typeof(IProjectUpdateManager))).IsBusy;
			command.Visible = command.Enabled;
		}

		private void ExcludeCommand_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			// Only ProjectFile items are excluded; other project items pass through with no
			// effect.
			ProjectFile projectFile = instance as ProjectFile;
			if (projectFile != null)
				projectFile.Exclude();
		}

		#endregion Handlers

	}
}

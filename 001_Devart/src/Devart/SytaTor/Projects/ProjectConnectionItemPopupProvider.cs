/*
 * Adds a Find in DB Explorer command to the popup of project connection items, placed at menu
 * position 330 (SpecificMenuPosition 300 plus 30). When run, it searches the connections held by
 * the data connection service for the object linked to the item, selects it in the explorer
 * hierarchy and activates the explorer window.
 */
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	public class ProjectConnectionItemPopupProvider : ProjectItemPopupProvider
	{
		#region Constructors

		public ProjectConnectionItemPopupProvider(string commandGroup, string commandPrefix): base(typeof(ConnectionItem), commandGroup, commandPrefix)
		{
		}

		#endregion Constructors

		#region Methods

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			RegisterCommandInfo("FindInDbExplorer", "SytaTor", 
				ProjectItemPopupProvider.SpecificMenuPosition + 30, CommandBarControlType.Button);
			RegisterCommandHandlers("FindInDbExplorer", 
				"SytaTor", new CommandHandler(this.FindInDbExplorer_Exec), 
				new CommandHandler(this.FindInDbExplorer_UpdateCommand));
		}

		#endregion Methods

		#region Handlers

		private void FindInDbExplorer_UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = instance is ConnectionItem;
			command.Visible = command.Enabled;
		}

		private void FindInDbExplorer_Exec(ICommand command, ref CommandStatus status, object instance)
		{
			ConnectionItem item = instance as ConnectionItem;
			// The match is by reference with NodeObject, and the loop returns on the first hit, so
			// reaching the error below means no registered connection is that object.
			foreach (IDataConnection connection in ServiceManager.GetService<IDataConnectionService>())
				if (connection == item.NodeObject)
				{
					IExplorerService explorerService = ServiceManager.GetService<IExplorerService>();
					explorerService.HierarchyWindow.SelectNode(connection, true);
					explorerService.Window.Activate();
					return;
				}
			ServiceManager.Messages.ShowError(null, SR.InvalidConnectionLink);
		}

		#endregion Handlers
	}
}

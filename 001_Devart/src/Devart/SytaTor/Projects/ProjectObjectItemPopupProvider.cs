/*
 * Extends the popup of project object items with the commands of the database object each item
 * wraps. GetPopupCommands appends the wrapped object's provider commands, filtered by
 * IsCommandInfoValid, to the base list. UpdateCommand and InvokeCommand run the base handling and
 * then the command-bar handling against the wrapped database objects, returning Cancel if either
 * step cancels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	public class ProjectObjectItemPopupProvider : PopupProvider
	{
		#region Constructors

		public ProjectObjectItemPopupProvider(Type objectType, string commandGroup, string commandPrefix)
			: base(objectType, commandGroup, commandPrefix)
		{

		}

		#endregion Constructors

		#region Overrides

		public override IList<CommandInfo> GetPopupCommands(object objectItem, ICommand command)
		{
			// The as cast gives null when the base returns another list type; the wrapped object's
			// commands are then returned alone.
			List<CommandInfo> result = base.GetPopupCommands(objectItem, command) as List<CommandInfo>;
			try
			{
				IDbObject dbObject = (objectItem as ObjectItem).GetDBObject();
				IPopupProvider popupProvider = ServiceManager.CommandBars.GetPopupProvider(dbObject.GetType());
				if (popupProvider != null)
				{
					IList<CommandInfo> commands = popupProvider.GetPopupCommands(dbObject, command);
					if (commands != null && commands.Count > 0)
					{
						// Removing in place and stepping i back keeps the following element from
						// being skipped. For example, removing index 2 moves element 3 to index 2,
						// which is checked next.
						for (int i = 0; i < commands.Count; i++)
							if (!this.IsCommandInfoValid(commands[i], objectItem, command))
							{
								commands.RemoveAt(i);
								i--;
							}
						if (result != null)
							result.AddRange(commands);
						else
							return commands;
					}
				}
			}
			catch (MessageException ex)
			{
				// A MessageException is traced, and the base commands gathered before it are
				// returned.
				ServiceManager.TraceException(this, ex);
			}
			return result;
		}

		public override CommandStatus UpdateCommand(ICommand command, object instance)
		{
			CommandStatus status = base.UpdateCommand(command, instance);
			// Sub-object updates run only while a popup menu is visible and the base did not
			// cancel.
			if (status != CommandStatus.Cancel && ServiceManager.CommandBars.PopupMenuVisible)
			{
				List<IDbObject> systemObjects = this.GetObjectsList(instance);
				if (systemObjects != null)
				{
					CommandStatus subStatus = ServiceManager.CommandBars.UpdateCommand(command, systemObjects, null);
					if (subStatus == CommandStatus.Cancel)
						return subStatus;
				}
			}
			return status;
		}

		public override CommandStatus InvokeCommand(ICommand command, object instance)
		{
			CommandStatus status = base.InvokeCommand(command, instance);
			if (status != CommandStatus.Cancel)
			{
				List<IDbObject> systemObjects = this.GetObjectsList(instance);
				if (systemObjects != null)
				{
					CommandStatus subStatus = ServiceManager.CommandBars.InvokeCommand(command, systemObjects, null);
					if (subStatus == CommandStatus.Cancel)
						return subStatus;
				}
			}
			return status;
		}

		protected override bool IsCommandInfoValid(CommandInfo info, object objectItem, ICommand command)
		{
			// AddToProject from the wrapped object's provider is never offered here.
			if (info.Command.Name == "AddToProject")
				return false;
			return base.IsCommandInfoValid(info, objectItem, command);
		}

		#endregion Overrides

		#region Private methods

		/// <summary>
		/// Returns the wrapped objects for a single ObjectItem or for a list made only of
		/// ObjectItems. Any other element, or an empty list, yields null, and the command-bar step
		/// is then skipped.
		/// </summary>
		private List<IDbObject> GetObjectsList(object instance)
		{
			List<IDbObject> result = null;
			System.Collections.IList items = instance as System.Collections.IList;
			if (items == null)
			{
				ObjectItem objectItem = instance as ObjectItem;
				if (objectItem != null)
				{
					result = new List<IDbObject>();
					result.Add(objectItem.GetDBObject());
				}
			}
			else
			{
				foreach (object item in items)
				{
					ObjectItem objectItem = item as ObjectItem;
					if (objectItem != null)
					{
						if (result == null)
						{
							result = new List<IDbObject>();
						}
						result.Add(objectItem.GetDBObject());
					}
					else
					{
						result = null;
						break;
					}
				}
			}
			return result;
		}

		#endregion Private methods
	}
}

/*
 * Holds the named set of commands for one module in a Hashtable keyed by command name, created on
 * first use, and disposes the commands along with the group.
 */
using System.Collections;

namespace Devart.Shell
{
	#region CommandGroup
	internal sealed class CommandGroup : System.IDisposable
	{
		private string name;
		private System.Guid moduleId;
		private Hashtable commands;

		public CommandGroup(string name, System.Guid moduleId)
		{
			this.name = name;
			this.moduleId = moduleId;
		}

		public string Name
		{
			get { return this.name; }
		}

		public System.Guid ModuleId
		{
			get { return this.moduleId; }
		}

		public Hashtable Commands
		{
			get
			{
				if (this.commands == null)
					this.commands = new Hashtable();
				return this.commands;
			}
		}

		public void AddCommand(ICommand command)
		{
			// Hashtable.Add throws on a duplicate or null command name.
			this.Commands.Add(command.Name, command);
		}

		public ICommand FindCommand(string commandName)
		{
			return this.Commands[commandName] as ICommand;
		}
		public void Dispose()
		{
			if (this.commands != null)
			{
				// Each stored value is cast to Command here, so the group expects to hold only
				// Command instances.
				foreach (Command command in this.commands.Values)
				{
					command.Dispose();
				}
				this.commands.Clear();
			}
		}
	}
	#endregion
}

/*
 * Holds commands under a name and a Guid, keyed in a Hashtable by each command's Name. The table
 * is created on first access, and Dispose releases and empties it.
 */
using System;
using System.Collections;
using Devart.Shell;

namespace sX34
{
	sealed class CommandContainer: IDisposable
	{
		private string name;
		private Guid id;
		private System.Collections.Hashtable commands;

		public CommandContainer( string name, Guid container )
		{
			this.name = name;
			this.id = container;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public Guid ID
		{
			get
			{
				return id;
			}
		}

		public System.Collections.Hashtable Commands
		{
			get
			{
				if(commands == null)
				{
					commands = new System.Collections.Hashtable();
				}

				return commands;
			}
		}

		public void AddCommand( ICommand command )
		{
			// Hashtable.Add throws ArgumentException when another command with the same name is
			// already stored.
			this.Commands.Add( command.Name, command );
		}

		public ICommand GetCommand( string name )
		{
			// Returns null for an unknown name.
			return this.Commands[ name ] as ICommand;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if( commands != null )
			{
				// Each value is cast to Command before it is disposed. The table is then cleared,
				// so a second Dispose has nothing to dispose.
				foreach( Command command in commands.Values )
				{
					command.Dispose();
				}

				commands.Clear();
			}
		}

		#endregion
	}
}

/*
 * Holds a named set of command-line commands keyed by CommandLineCommands, each with a command
 * line and a verify string. AreEquivalent compares two such sets by name and by each command's
 * text, so a caller can tell whether a config really changed.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
	public class CommandLineCommand
	{
		public string CommandLine { get; set; }
		public string Verify { get; set; }
	}
	
	public class CommandLineConfig
	{
		public CommandLineConfig()
		{
			this.Commands = new Dictionary<CommandLineCommands, CommandLineCommand>();
		}

		public string Name
		{
			get;
			set;
		}
		public string Priority
		{
			get;set;
		}
		public IDictionary<CommandLineCommands, CommandLineCommand> Commands
		{
			get;
			private set;
		}
		/// <summary>
		/// Priority is not compared. The count check and the key lookup in the loop together make
		/// the key sets equal, because dictionary keys cannot repeat.
		/// </summary>
		public static bool AreEquivalent(CommandLineConfig a, CommandLineConfig b)
		{
			if (a.Name != b.Name)
				return false;
		
			if (a.Commands.Count != b.Commands.Count)
				return false;
		
			foreach (CommandLineCommands command in a.Commands.Keys)
			{
				if (!b.Commands.ContainsKey(command) ||
					b.Commands[command].CommandLine != a.Commands[command].CommandLine ||
					b.Commands[command].Verify != a.Commands[command].Verify)
				{
					return false;
				}
			}

			return true;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

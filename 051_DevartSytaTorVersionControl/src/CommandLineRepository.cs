using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>
	/// Represents the CommandLine-specific command.
	/// </summary>
	public class CommandLineCommand
	{
		/// <summary>
		/// Gets or sets the command line pattern.
		/// </summary>
		public string CommandLine { get; set; }

		/// <summary>
		/// Gets or sets the verification command line pattern.
		/// </summary>
		public string Verify { get; set; }
	}

	/// <summary>
	/// Represents the CommandLine custom VCS configuration.
	/// </summary>
	public class CommandLineConfig
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineConfig"/> class.
		/// </summary>
		public CommandLineConfig()
		{
			Commands = new Dictionary<CommandLineCommands, CommandLineCommand>();
		}

		/// <summary>
		/// Gets the config name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets the priority.
		/// </summary>
		public string Priority { get; set; }

		/// <summary>
		/// Gets the supported commands and command lines.
		/// </summary>
		public IDictionary<CommandLineCommands, CommandLineCommand> Commands { get; private set; }

		/// <summary>
		/// Determines whether the two given CommandLine configurations are equivalent.
		/// </summary>
		/// <param name="a">Config A.</param>
		/// <param name="b">Config B.</param>
		public static bool AreEquivalent(CommandLineConfig a, CommandLineConfig b)
		{
			if (a.Name != b.Name)
			{
				return false;
			}
			// The count check and per-key lookup together require the same set of commands, with
			// equal CommandLine and Verify strings.
			if (a.Commands.Count != b.Commands.Count)
			{
				return false;
			}
			foreach (CommandLineCommands command in a.Commands.Keys)
			{
				// Priority is not compared, so configs that differ only in Priority count as
				// equivalent.
				if (!b.Commands.ContainsKey(command) ||
					b.Commands[command].CommandLine != a.Commands[command].CommandLine ||
					b.Commands[command].Verify != a.Commands[command].Verify)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Converts the object to its <see cref="String"/> representation.
		/// </summary>
		/// <returns>A <see cref="String"/> that represents the current object.</returns>
		public override string ToString()
		{
			return Name;
		}
	}

	
	/// <summary>
	/// Contains CommandLine repsitory information.
	/// </summary>
	public class CommandLineRepositoryInfo : RepositoryInfoBase
	{
		private CommandLineConfig config;
		private string configText;

		/// <summary>
		/// Gets the version control type of the repository.
		/// </summary>
		/// <value>CommandLine version control type.</value>
		public override VersionControlType VersionControl
		{
			get { return VersionControlType.CommandLine; }
		}

		/// <summary>
		/// Returns the config text.
		/// </summary>
		public string ConfigText
		{
			get { return configText; }
			set
			{
				// Only a real change of text clears the cached config, so setting the same text
				// again keeps the parsed object.
				if (configText != value)
				{
					configText = value;
					config = null;
				}
			}
		}

		/// <summary>
		/// Returns the config object.
		/// </summary>
		public CommandLineConfig Config
		{
			get
			{
				if (config == null)
				{
					// Null or empty text gives null and caches nothing, so the check repeats on
					// each read.
					if (String.IsNullOrEmpty(configText))
					{
						return null;
					}
					// A parse failure propagates to the caller and leaves the cache null, so the
					// next read parses the text again.
					config = CommandLineConfigSerializationModel.DeserializeConfig(new StringReader(configText));
				}
				return config;
			}
		}

		/// <summary>
		/// Converts the object to its <see cref="String"/> representation.
		/// </summary>
		/// <returns>A <see cref="String"/> that represents the current object.</returns>
		public override string ToString()
		{
			CommandLineConfig currentConfig = Config;
			// A missing config adds an empty value after "ConfigName=".
			return base.ToString() + "ConfigName=" + (currentConfig != null ? currentConfig.Name : null) + ";";
		}
	}
}

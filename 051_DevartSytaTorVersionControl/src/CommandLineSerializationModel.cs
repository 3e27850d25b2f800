/*
 * XML persistence for command-line VCS settings. A CommandLineConfig is turned into
 * CommandLineConfigSerializationModel, with its command dictionary flattened into an array of
 * named entries, and XmlSerializer writes it out. DeserializeConfig reverses this through
 * CopyToConfig. The repository-info model carries only the raw config text, which
 * CommandLineRepositoryInfo parses lazily when asked.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	public class CommandLineCommandSerializationModel
	{
		[XmlAttribute]
		public string Name { get; set; }
		public string CommandLine { get; set; }
		public string Verify { get; set; }
	}

	[Serializable]
	[XmlRoot("CommandLineConfig")]
	public class CommandLineConfigSerializationModel
	{
		public CommandLineConfigSerializationModel()
		{
		}

		public CommandLineConfigSerializationModel(CommandLineConfig config)
		{
			Name = config.Name;
			// The array is sized to the dictionary count and filled in key enumeration order
			// through i.
			Commands = new CommandLineCommandSerializationModel[config.Commands.Count];
			int i = 0;
			foreach (CommandLineCommands item in config.Commands.Keys)
			{
				// The enum value is stored by name so that CopyToConfig can turn it back with
				// Enum.Parse.
				Commands[i++] = new CommandLineCommandSerializationModel()
				{
					Name = item.ToString(),
					CommandLine = config.Commands[item].CommandLine,
					Verify = config.Commands[item].Verify
				};
			}
		}

		public string Name { get; set; }

		[XmlArray("Commands")]
		[XmlArrayItem("Command")]
		public CommandLineCommandSerializationModel[] Commands { get; set; }

		public static CommandLineConfig DeserializeConfig(TextReader reader)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CommandLineConfigSerializationModel));
			CommandLineConfigSerializationModel model = (CommandLineConfigSerializationModel)serializer.Deserialize(reader);
			CommandLineConfig config = new CommandLineConfig();
			model.CopyToConfig(config);
			return config;
		}

		public static string SerializeConfig(CommandLineConfig config)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CommandLineConfigSerializationModel));
			StringBuilder sb = new StringBuilder();
			serializer.Serialize(new StringWriter(sb), new CommandLineConfigSerializationModel(config));
			return sb.ToString();
		}

		public virtual void CopyToConfig(CommandLineConfig config)
		{
			config.Name = Name;
			// Clearing first makes the config hold only the model's commands; a null Commands
			// array leaves it empty.
			config.Commands.Clear();
			foreach (CommandLineCommandSerializationModel command in Commands ?? new CommandLineCommandSerializationModel[0])
			{
				// Enum.Parse here is case-sensitive and throws ArgumentException for an unknown
				// name; a repeated name overwrites the earlier entry, so the last one wins.
				config.Commands[(CommandLineCommands)Enum.Parse(typeof(CommandLineCommands), command.Name)] = new CommandLineCommand()
				{
					CommandLine = command.CommandLine,
					Verify = command.Verify
				};
			}
		}
	}

	[Serializable]
	public class CommandLineRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		public CommandLineRepositoryInfoSerializationModel()
		{
		}

		public CommandLineRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			Guard.CheckObjectType(typeof(CommandLineRepositoryInfo), repositoryInfo);
			CommandLineRepositoryInfo cmdRepositoryInfo = (CommandLineRepositoryInfo)repositoryInfo;
			ConfigText = cmdRepositoryInfo.ConfigText;
		}

		public string ConfigText { get; set; }

		/// <summary>
		/// The value is fixed by the type, so it is kept out of the XML.
		/// </summary>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			get { return VersionControlType.CommandLine; }
		}

		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			// The base copies the shared fields first. Setting ConfigText discards any cached
			// parsed config when the text changes.
			base.CopyToRepositoryInfo(repositoryInfo);
			((CommandLineRepositoryInfo)repositoryInfo).ConfigText = ConfigText;
		}
	}
}

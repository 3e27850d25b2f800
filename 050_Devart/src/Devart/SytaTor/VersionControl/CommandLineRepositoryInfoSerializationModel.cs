/*
 * Maps command-line configs and repository settings to and from XML through XmlSerializer. A
 * CommandLineConfig becomes a model whose commands form an array of named entries, because
 * XmlSerializer cannot write a dictionary; DeserializeConfig reverses this through CopyToConfig.
 * The XML has a CommandLineConfig root, a Name element and a Commands list of Command elements,
 * each with a Name attribute and CommandLine and Verify elements. The repository model stores only
 * ConfigText and leaves parsing to CommandLineRepositoryInfo.
 */
using System;
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	public class CommandLineCommandSerializationModel
	{
		[XmlAttribute()]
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
			this.Name = config.Name;
			// The array is sized to the command count up front and filled in key order. Each key
			// is written by its enum name, which CopyToConfig turns back into the enum.
			this.Commands = new CommandLineCommandSerializationModel[config.Commands.Count];
			int i = 0;

			foreach (CommandLineCommands command in config.Commands.Keys)
			{
				this.Commands[i++] = new CommandLineCommandSerializationModel()
							{Name = command.ToString(), CommandLine = config.Commands[command].CommandLine, Verify = config.Commands[command].Verify};
			}
		}

		public string Name { get; set; }

		[XmlArray("Commands")]
		[XmlArrayItem("Command")]
		public CommandLineCommandSerializationModel[] Commands { get; set; }

		public static CommandLineConfig DeserializeConfig(System.IO.TextReader reader)
		{
			System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(CommandLineConfigSerializationModel));
			
			CommandLineConfigSerializationModel model = (CommandLineConfigSerializationModel)xs.Deserialize(reader);
			CommandLineConfig config = new CommandLineConfig();
			model.CopyToConfig(config);
			return config;
		}

		public static string SerializeConfig(CommandLineConfig config)
		{
			System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(CommandLineConfigSerializationModel));
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			xs.Serialize(new System.IO.StringWriter(builder), new CommandLineConfigSerializationModel(config));
			return builder.ToString();
		}

		public virtual void CopyToConfig(CommandLineConfig config)
		{
			config.Name = this.Name;
			// Clearing first means the target ends up with exactly the commands in this model, not
			// a merge with commands it held before.
			config.Commands.Clear();
			// A repeated command name overwrites the earlier entry, so the last one wins. An
			// unknown name fails in ToEnum, and XML without a Commands element gives no commands.
			foreach (CommandLineCommandSerializationModel model in this.Commands ?? new CommandLineCommandSerializationModel[0])
			{
				config.Commands[model.Name.ToEnum<CommandLineCommands>(false)] = new CommandLineCommand() { CommandLine = model.CommandLine, Verify = model.Verify};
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
			CommandLineRepositoryInfo clri = (CommandLineRepositoryInfo)repositoryInfo;
			this.ConfigText = clri.ConfigText;
		}
		public string ConfigText { get; set; }

		/// <summary>
		/// The type is fixed by the class, so it is left out of the XML.
		/// </summary>
		[XmlIgnore()]
		public override VersionControlType VersionControl
		{
			get { return VersionControlType.CommandLine; }
		}

		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			// Base fields are copied first. Setting ConfigText then drops any config parsed from
			// older text.
			base.CopyToRepositoryInfo(repositoryInfo);
			((CommandLineRepositoryInfo)repositoryInfo).ConfigText = this.ConfigText;
		}
	}
}

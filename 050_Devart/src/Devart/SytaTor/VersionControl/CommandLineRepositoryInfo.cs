/*
 * Repository settings for the command-line version control, kept as raw config text. Config parses
 * that text on first read and caches the result until ConfigText changes.
 */
using System.Xml.Serialization;
using System.IO;

namespace Devart.SytaTor.VersionControl
{
	public class CommandLineRepositoryInfo : RepositoryInfoBase
	{
		public CommandLineRepositoryInfo()
		{
		}

		public override VersionControlType VersionControl
		{
			get { return VersionControlType.CommandLine; }
		}
		
		
		private CommandLineConfig config;
		private string configText;

		public string ConfigText 
		{ 
			get { return this.configText; }
			set
			{
				// Only a real change drops the cached config, so setting the same text keeps the
				// parsed object.
				if (this.configText != value)
				{
					this.configText = value;
					this.config = null;
				}
			}	
		}


		public CommandLineConfig Config
		{
			get
			{
				if (this.config == null)
				{
					// Empty text gives null and caches nothing, so each read tries again until
					// text is set.
					if (string.IsNullOrEmpty(this.ConfigText))
					{
						return null;
					}
					this.config = CommandLineConfigSerializationModel.DeserializeConfig(new System.IO.StringReader(this.ConfigText));
				}
				return this.config;
			}
		}

		public override string ToString()
		{
			return base.ToString() + 
				"ConfigName=" + this.Config.Name + ";" +
				"ConfigText" + this.ConfigText;
		}
	}
}

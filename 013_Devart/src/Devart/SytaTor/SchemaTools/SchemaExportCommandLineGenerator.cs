/*
 * Builds command-line text for schema export. The main "backup" argument is written as a bare
 * attribute, and the project file is written as a file attribute whose value comes from
 * SchemaExportCommandLineParameters; other attributes go to the connectable base generator.
 */
using System.Text;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	public class SchemaExportCommandLineGenerator : ConnectableCommandLineGenerator
	{
		public SchemaExportCommandLineGenerator(IIocContainer container, ConnectableCommandLineParameters parameters)
			: base(container, parameters)
		{
		}

		public virtual string MainArgument
		{
			get { return "backup"; }
		}

		protected override void AppendAttributeText(StringBuilder sb, string attributeName)
		{
			if (attributeName == MainArgument)
			{
				// The main argument is written with no value and returns early, so the base
				// handling never sees it.
				AppendFormatedAttributeText(sb, attributeName, null, false, false, false);
				return;
			}
			else if (attributeName == "projectfile")
			{
				// The project file is written in file form, and execution then continues to the
				// base call as well.
				AppendFileAttributeText(sb, attributeName);
			}
			base.AppendAttributeText(sb, attributeName);
		}

		protected override string GetFileAttributeValue(string optionName)
		{
			// The cast throws InvalidCastException if the generator was built with other
			// connectable parameters.
			SchemaExportCommandLineParameters parameters = (SchemaExportCommandLineParameters)Parameters;
			if (optionName == "projectfile")
			{
				return parameters.ProjectFile;
			}
			return base.GetFileAttributeValue(optionName);
		}
	}
}

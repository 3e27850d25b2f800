/*
 * Builds command-line text for schema import: the "restore" attribute is written bare, with no
 * value, and every other attribute is left to the execute base generator.
 */
using System.Text;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	public class SchemaImportCommandLineGenerator : ExecuteCommandLineGenerator
	{
		public SchemaImportCommandLineGenerator(IIocContainer container, ExecuteCommandLineParameters parameters)
			: base(container, parameters)
		{
		}

		protected override void AppendAttributeText(StringBuilder sb, string attributeName)
		{
			if (attributeName == "restore")
			{
				AppendFormatedAttributeText(sb, attributeName, null, false, false, false);
			}
			else
			{
				base.AppendAttributeText(sb, attributeName);
			}
		}
	}
}

/*
 * Produces the restore command line for the settings editor. GetCmdText puts "restore" first, then
 * adds the key of every entry in AttributesToEnabledStatus whose value is true, in that
 * collection's order. The list goes to the SchemaImportCommandLineGenerator resolved in the
 * constructor.
 */
using Devart.SytaTor;
using Devart.Shell;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.SchemaTools
{
	public class SchemaImportCmdEditorModel : ExecuteCmdEditorModel
	{
		private ExecuteCommandLineGenerator commandLineGenerator;

		public SchemaImportCmdEditorModel(IIocContainer container, ExecuteCommandLineParameters parameters) : base(container, parameters)
		{
			this.commandLineGenerator = container.Resolve<SchemaImportCommandLineGenerator>(container, parameters);
		}

		public override string GetGeneratorType()
		{
			return "SchemaImport";
		}

		public override string GetCmdText()
		{
			List<string> textElements = new List<string>();
			textElements.Add("restore");
			textElements.AddRange(AttributesToEnabledStatus.Where(el => el.Value).Select(el => el.Key));
			return this.commandLineGenerator.GetCommandLineText(textElements);
		}
	}
}

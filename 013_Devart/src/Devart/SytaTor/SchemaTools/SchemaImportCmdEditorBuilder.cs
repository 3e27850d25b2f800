/*
 * Builds the command-line settings editor for the restore argument. InitializeModel resolves a
 * SchemaImportCmdEditorModel from the container and casts parameters to
 * ExecuteCommandLineParameters, which throws for any other type.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	public class SchemaImportCmdEditorBuilder : ExecuteCmdEditorBuilder
	{
		public override string MainAttributeName => "restore";

		public SchemaImportCmdEditorBuilder(IIocContainer container, ExecuteCommandLineParameters parameters) : base(container, parameters) { }

		protected override void InitializeModel(BaseCommandLineParameters parameters)
		{
			BuilderModel = Container.Resolve<SchemaImportCmdEditorModel>(Container, (ExecuteCommandLineParameters)parameters);
		}
	}
}

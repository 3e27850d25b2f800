/*
 * Builds the command-line editor for the schema export ("backup") command. It declares five
 * attributes, and for each key it supplies a display name, whether the attribute accepts input,
 * how its value is edited and bound to SchemaExportCommandLineParameters, and whether it is
 * enabled. GetAttributeValueModel and GetAttributeEnabledStatus read BuilderModel, which
 * InitializeModel creates, so both depend on that method having run first. Enabled state comes
 * from the current parameter values, and a set project file turns the connection, database and
 * output attributes off.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using ProviderSR = Devart.SytaTor.ProviderSR;
using Devart.SytaTor;
using Devart.Shell;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Devart.SytaTor.SchemaTools
{
	public class SchemaExportCmdEditorBuilder : CmdEditorBuilder
	{
		public SchemaExportCmdEditorBuilder(IIocContainer container, SchemaExportCommandLineParameters parameters)
			: base(container, parameters)
		{
		}

		public override string MainAttributeName
		{
			get { return "backup"; }
		}

		protected override IList<CmdAttributeModel> BuildAttributesModel()
		{
			IList<CmdAttributeModel> result = new List<CmdAttributeModel>();
			// Every key added here has a matching case in GetAttributeName and
			// GetAttributeValueModel, so adding a key needs entries in both switches too.
			result.Add(GetAttributeModel("projectfile", null, false, true));
			result.Add(GetAttributeModel("connection", null, false, true));
			result.Add(GetAttributeModel("database", null, false, true));
			result.Add(GetAttributeModel("password", null, false, true));
			result.Add(GetAttributeModel("outputfile", null, false, true));
			return result;
		}

		protected override AttributeDependencyChecker GetAttributeDependencyCheker(string attributeKey)
		{
			// No attribute has a dependency checker, and null is returned for every key.
			return null;
		}

		protected override bool GetAttributeInputState(string attributeKey)
		{
			// Only the two file attributes report true; every other key, including unknown ones,
			// gets false.
			if (attributeKey == "outputfile" || attributeKey == "projectfile")
			{
				return true;
			}
			return false;
		}

		protected override string GetAttributeName(string attributeKey)
		{
			switch (attributeKey)
			{
				case "connection":
					return ProviderSR.SchemaExportCmdEditorBuilder_Connection;
				case "database":
					return ProviderSR.SchemaExportCmdEditorBuilder_Database;
				case "password":
					return ProviderSR.SchemaExportCmdEditorBuilder_Password;
				case "outputfile":
					return ProviderSR.SchemaExportCmdEditorBuilder_Output;
				case "projectfile":
					return ProviderSR.SchemaExportCmdEditorBuilder_ProjectFile;
				default:
					// Keys not handled here fall back to the base naming.
					return base.GetAttributeName(attributeKey);
			}
		}

		protected override CmdAttributeValueModel GetAttributeValueModel(string attributeKey)
		{
			switch (attributeKey)
			{
				case "connection":
					// Connection and the two file keys use button-edit models whose converters
					// open a dialog, while database and password are plain values bound through a
					// property selector.
					return new CmdAttributeButtonEditValueModel(BuilderModel, new ConnectionAttributeDialogValueConverter());
				case "database":
					return new CmdAttributeValueModel(BuilderModel, new AttributeValueConverter<SchemaExportCommandLineParameters>(p => p.DatabaseName));
				case "password":
					return new CmdAttributeValueModel(BuilderModel, new AttributeValueConverter<SchemaExportCommandLineParameters>(p => p.Password));
				case "outputfile":
					return new CmdAttributeButtonEditValueModel(BuilderModel, new SaveFileDialogValueConverter<SchemaExportCommandLineParameters>(p => p.OutputFile, DbStringsRes.SqlFileFilter));
				case "projectfile":
					return new CmdAttributeButtonEditValueModel(BuilderModel, new OpenFileDialogValueConverter<SchemaExportCommandLineParameters>(p => p.ProjectFile, ProviderSR.GenerateScriptProjectDialogFilter));
				default:
					// An unknown key yields no value model.
					return null;
			}
		}

		protected override void InitializeModel(BaseCommandLineParameters parameters)
		{
			// The cast throws InvalidCastException if parameters is not a
			// SchemaExportCommandLineParameters.
			BuilderModel = new SchemaExportCmdEditorBuilderModel(Container, (SchemaExportCommandLineParameters)parameters);
		}

		protected override bool GetAttributeEnabledStatus(string attributeKey)
		{
			SchemaExportCommandLineParameters parameters = (SchemaExportCommandLineParameters)BuilderModel.Parameters;
			// This holds true when ProjectFile is set. With a project file, connection, database
			// and outputfile break out to return false, and projectfile returns true. With no
			// project file, each of those three is enabled only if its own value is present.
			bool projectFileIsEmpty = !string.IsNullOrEmpty(parameters.ProjectFile);
			switch (attributeKey)
			{
				case "connection":
					if (!projectFileIsEmpty)
					{
						return parameters.Connection != null;
					}
					break;
				case "database":
					if (!projectFileIsEmpty)
					{
						return !string.IsNullOrEmpty(parameters.DatabaseName);
					}
					break;
				case "password":
					// Password ignores the project file and is enabled whenever a password is
					// present.
					return !string.IsNullOrEmpty(parameters.Password);
				case "outputfile":
					if (!projectFileIsEmpty)
					{
						return !string.IsNullOrEmpty(parameters.OutputFile);
					}
					break;
				case "projectfile":
					return projectFileIsEmpty;
				default:
					return base.GetAttributeEnabledStatus(attributeKey);
			}
			// Only the three keys that break when a project file is set reach this line.
			return false;
		}
	}
}

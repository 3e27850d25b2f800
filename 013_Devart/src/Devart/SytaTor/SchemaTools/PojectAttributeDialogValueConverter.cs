/*
 * Binds the ProjectFile value of a SchemaExportCommandLineParameters model to a settings editor
 * field and to an open-file dialog. The dialog uses ProviderSR.GenerateScriptProjectDialogFilter
 * and starts from the current ProjectFile. GetValueFromModel and SetValueToModel read and write
 * that same property. Every method casts model.Parameters, so a model holding any other parameter
 * type throws InvalidCastException.
 */
using System.Windows.Forms;

using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.SchemaTools
{
    public class PojectAttributeDialogValueConverter : IAttributeDialogValueConverter
    {
        #region IAttributeDialogValueConverter Members

        public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
        {
            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            return CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, cmdParameters.ProjectFile, ProviderSR.GenerateScriptProjectDialogFilter);
        }

        #endregion

        #region IAttributeValueConverter Members

        public object GetValueFromModel(CmdEditorBuilderModel model)
        {
            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            return cmdParameters.ProjectFile;
        }

        public void SetValueToModel(CmdEditorBuilderModel model, object value)
        {

            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            // Because of "as", a non-string value is stored as null rather than raising an error.
            cmdParameters.ProjectFile = value as string;
        }

        #endregion
    }
}

/*
 * Binds the InputFile value of an ExecuteCommandLineParameters model to a settings editor field
 * and to an open-file dialog. GetDialogValue starts the dialog from the current InputFile and
 * returns the shared helper's bool result and out value unchanged. GetValueFromModel and
 * SetValueToModel read and write that same property. Every method casts model.Parameters, so a
 * model holding any other parameter type throws InvalidCastException.
 */
using System.Windows.Forms;

using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.SchemaTools
{
    public class InputFileAttributeDialogValueConverter : IAttributeDialogValueConverter
    {
        #region IAttributeDialogValueConverter Members

        public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
        {
            ExecuteCommandLineParameters cmdParameters = (ExecuteCommandLineParameters)model.Parameters;

            // If the "ZipSupport" feature is available, the dialog uses the schema-import filter;
            // otherwise it offers only the SQL file filter.
            string filter = Devart.Shell.ServiceManager.Features.IsAvailable("ZipSupport") ? DbStringsRes.SchemaImportFileFilter : DbStringsRes.SqlFileFilter;
            return CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, cmdParameters.InputFile, filter);
        }

        #endregion

        #region IAttributeValueConverter Members

        public object GetValueFromModel(CmdEditorBuilderModel model)
        {
            ExecuteCommandLineParameters cmdParameters = (ExecuteCommandLineParameters)model.Parameters;
            return cmdParameters.InputFile;
        }

        public void SetValueToModel(CmdEditorBuilderModel model, object value)
        {

            ExecuteCommandLineParameters cmdParameters =  (ExecuteCommandLineParameters) model.Parameters;
            // Because of "as", a non-string value, including null, stores null instead of
            // throwing.
            cmdParameters.InputFile = value as string;
        }

        #endregion
    }
}

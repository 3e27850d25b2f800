/*
 * Binds the OutputFile value of a SchemaExportCommandLineParameters model to a settings editor
 * field and to a save-file dialog limited to the SQL file filter. The dialog starts from the
 * current OutputFile, and the helper's bool result and out value go straight back to the caller.
 * Every method casts model.Parameters, so a model holding any other parameter type throws
 * InvalidCastException.
 */
using System.Windows.Forms;

using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.SchemaTools
{
    public class OutputFileAttributeDialogValueConverter : IAttributeDialogValueConverter
    {
        #region IAttributeDialogValueConverter Members

        public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
        {
            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            return CmdSettingsEditorUtils.GetSaveFileDialogValue(out newValue, cmdParameters.OutputFile, DbStringsRes.SqlFileFilter);
        }

        #endregion

        #region IAttributeValueConverter Members

        public object GetValueFromModel(CmdEditorBuilderModel model)
        {
            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            return cmdParameters.OutputFile;
        }

        public void SetValueToModel(CmdEditorBuilderModel model, object value)
        {

            SchemaExportCommandLineParameters cmdParameters = (SchemaExportCommandLineParameters)model.Parameters;
            // Because of "as", any non-string value is stored as null.
            cmdParameters.OutputFile = value as string;
        }

        #endregion
    }
}

/*
 * Reads and writes ZipPassword on an ExecuteCommandLineParameters model for the settings editor.
 * It implements only IAttributeValueConverter, so it offers no dialog. A model holding another
 * parameter type fails the cast with InvalidCastException.
 */
using System.Windows.Forms;

using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.SchemaTools
{
    public class ZipPasswordAttributeValueConverter : IAttributeValueConverter
    {
        #region IAttributeValueConverter Members

        public object GetValueFromModel(CmdEditorBuilderModel model)
        {
            ExecuteCommandLineParameters cmdParameters = (ExecuteCommandLineParameters)model.Parameters;
            return cmdParameters.ZipPassword;
        }

        public void SetValueToModel(CmdEditorBuilderModel model, object value)
        {

            ExecuteCommandLineParameters cmdParameters = (ExecuteCommandLineParameters)model.Parameters;
            // Because of "as", a non-string value clears the password to null.
            cmdParameters.ZipPassword = value as string;
        }

        #endregion
    }
}

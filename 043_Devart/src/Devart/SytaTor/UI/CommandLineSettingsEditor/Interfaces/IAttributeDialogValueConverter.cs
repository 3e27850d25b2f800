/*
 * Extends the value converter with a dialog step that returns a bool and a new value through an
 * out parameter.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces
{
    public interface IAttributeDialogValueConverter : IAttributeValueConverter
    {
        bool GetDialogValue(out object newValue, CmdEditorBuilderModel model);
    }
}

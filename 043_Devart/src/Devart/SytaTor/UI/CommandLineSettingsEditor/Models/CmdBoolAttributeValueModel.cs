/*
 * Passes the editor model and value converter straight to its base value model, and adds no
 * members of its own.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Models;

public class CmdBoolAttributeValueModel : CmdAttributeValueModel {
    public CmdBoolAttributeValueModel(CmdEditorBuilderModel model, IAttributeValueConverter valueConverter) : base(model, valueConverter) {
    }
}

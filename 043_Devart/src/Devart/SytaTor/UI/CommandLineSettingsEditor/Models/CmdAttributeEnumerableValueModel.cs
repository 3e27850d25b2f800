/*
 * Narrows the base value model's constructor so that only an IAttributeEnumerableValueConverter
 * can be supplied, and adds nothing else.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Models;

public class CmdAttributeEnumerableValueModel : CmdAttributeValueModel {
    public CmdAttributeEnumerableValueModel(CmdEditorBuilderModel model, IAttributeEnumerableValueConverter valueConverter) : base(model, valueConverter) {
    }
}

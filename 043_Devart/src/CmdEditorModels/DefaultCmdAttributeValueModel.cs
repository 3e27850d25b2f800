/*
 * Supplies a concrete internal subclass of the attribute value model that adds no members or
 * behavior.
 */
namespace CmdEditorModels {
    internal class DefaultCmdAttributeValueModel : Devart.SytaTor.UI.CommandLineSettingsEditor.Models.CmdAttributeValueModel {
        /// <summary>
        /// Hands both arguments unchanged to the base constructor, which holds all state.
        /// </summary>
        public DefaultCmdAttributeValueModel(Devart.SytaTor.UI.CommandLineSettingsEditor.CmdEditorBuilderModel builderModel, Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces.IAttributeValueConverter converter) : base(builderModel, converter) {
        }
    }
}

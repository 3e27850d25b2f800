/*
 * Reads an attribute's value from a CmdEditorBuilderModel and writes a value back into it.
 */
namespace Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces
{
	public interface IAttributeValueConverter
	{
		object GetValueFromModel(CmdEditorBuilderModel model);
		void SetValueToModel(CmdEditorBuilderModel model, object value);
	}
}

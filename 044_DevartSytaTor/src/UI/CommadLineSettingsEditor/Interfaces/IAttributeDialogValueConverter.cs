/*
 * Adds a dialog step to attribute value conversion; it returns a flag along with an out value.
 */
namespace Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces
{
	public interface IAttributeDialogValueConverter : IAttributeValueConverter
	{
		bool GetDialogValue(out object newValue, CmdEditorBuilderModel model);
	}
}

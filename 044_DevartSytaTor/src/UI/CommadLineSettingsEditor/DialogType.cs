/*
 * Names the two kinds of file dialog: open and save.
 */
namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
	public enum DialogType
	{
		OpenFileDialog,
		SaveFileDialog
	}
}

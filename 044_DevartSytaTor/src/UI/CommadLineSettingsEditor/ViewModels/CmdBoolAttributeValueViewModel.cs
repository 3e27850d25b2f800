/*
 * Adds nothing to its base; its own type lets the view's value template selector map it to
 * AttributeBoolValueDataTemplate.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class CmdBoolAttributeValueViewModel : CmdAttributeValueViewModel
	{
		public CmdBoolAttributeValueViewModel(CmdEditorBuilderModel model, IAttributeValueConverter valueConverter)
			: base(model, valueConverter)
		{

		}
	}
}

/*
 * Picks between two settable templates. OptionalTemplate goes to a CmdAttributeViewModel whose
 * IsOptional is true; NoOptionalTemplate goes to everything else, including null and items of
 * other types.
 */
using System.Windows;
using System.Windows.Controls;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors
{
	public class CheckEditTemplateSelector : DataTemplateSelector
	{
		public DataTemplate OptionalTemplate { get; set; }
		public DataTemplate NoOptionalTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is CmdAttributeViewModel attribute && attribute.IsOptional)
			{
				return OptionalTemplate;
			}
			return NoOptionalTemplate;
		}
	}
}

/*
 * Looks up the template stored by AddConverter under the item's exact runtime type, with no
 * base-type fallback. Null or unknown items get a fresh, empty DataTemplate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors
{
	public class CmdAttributeValueTemplateSelector : DataTemplateSelector
	{
		Dictionary<Type, DataTemplate> _converterTemplatesSourceDict = new Dictionary<Type, DataTemplate>();
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate result;
			if (item != null && _converterTemplatesSourceDict.TryGetValue(item.GetType(), out result))
			{
				return result;
			}
			return new DataTemplate();
		}
		internal void AddConverter(Type type, DataTemplate template)
		{
			// Registering the same type twice throws ArgumentException, because Dictionary.Add
			// rejects duplicate keys.
			_converterTemplatesSourceDict.Add(type, template);
		}
	}
}

/*
 * Chooses the template registered through AddTamplate for an item's exact runtime type, so
 * subclasses don't match. Null or unregistered items get a new, empty DataTemplate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors
{
	public class CmdAttributeTemplateSelector : DataTemplateSelector
	{
		Dictionary<Type, DataTemplate> _templatesSourceDict = new Dictionary<Type, DataTemplate>();
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate result;
			if (item != null && _templatesSourceDict.TryGetValue(item.GetType(), out result))
			{
				return result;
			}
			return new DataTemplate();
		}
		internal void AddTamplate(Type type, DataTemplate template)
		{
			// Dictionary.Add throws ArgumentException when a template for the same type is already
			// registered.
			_templatesSourceDict.Add(type, template);
		}
	}
}

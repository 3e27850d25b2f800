/*
 * Offers the choices for a list-style attribute: SourceItem pairs a key with a value, and the view
 * model gets the items from its enumerable converter.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class SourceItem
	{
		// Fields
		private object key;
		private object value;
		public object Key { get { return key; } set { key = value; } }
		public object Value { get { return value; } set { this.value = value; } }
	}

	public class CmdAttributeEnumerableValueViewModel : CmdAttributeValueViewModel
	{
		public CmdAttributeEnumerableValueViewModel(CmdEditorBuilderModel model, IAttributeEnumerableValueConverter valueConverter) : base(model, valueConverter)
		{
			
		}
		/// <summary>
		/// Each read asks the converter again, using the current model; nothing is cached here.
		/// </summary>
		public ObservableCollection<SourceItem> ValuesCollection { get { return ((IAttributeEnumerableValueConverter)ValueConverter).GetEnumerableSource(Model); } }
	}
}

/*
 * Adds a method to attribute value conversion that builds an observable collection of SourceItem
 * entries from a CmdEditorBuilderModel.
 */
using System.Collections.ObjectModel;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces
{
	public interface IAttributeEnumerableValueConverter : IAttributeValueConverter 
	{
		ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model);
	}
}

/*
 * Extends the value converter so it can build, from the builder model, an observable collection of
 * source items.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces
{
    public interface IAttributeEnumerableValueConverter : IAttributeValueConverter
    {
        ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model);
    }
}

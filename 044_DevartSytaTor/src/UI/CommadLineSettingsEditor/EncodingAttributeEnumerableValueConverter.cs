/*
 * Supplies the encoding picker: one SourceItem per system encoding, with the Encoding object as
 * Key and text shaped as "DisplayName - Codepage N" as Value. Reading and writing go through the
 * model's parameters, which must implement ISupportEncoding. A value that is not an Encoding is
 * stored as null.
 */
using System.Collections.ObjectModel;
using System.Text;
using Devart.Shell;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class EncodingAttributeEnumerableValueConverter : IAttributeEnumerableValueConverter, IAttributeValueConverter
  {
    public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model)
    {
      ObservableCollection<SourceItem> observableCollection = new ObservableCollection<SourceItem>();
      foreach (EncodingInfo systemEncoding in Devart.Shell.Common.Utils.FileUtils.GetSystemEncodings(true))
        observableCollection.Add(new SourceItem()
        {
          Key = systemEncoding.GetEncoding(),
          Value = string.Format("{0} - Codepage {1}", (object) systemEncoding.DisplayName, (object) systemEncoding.CodePage)
        });
      return observableCollection;
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return (object) ((ISupportEncoding) model.Parameters).Encoding;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((ISupportEncoding) model.Parameters).Encoding = value as Encoding;
    }
  }
}

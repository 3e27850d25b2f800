/*
 * Reads and writes DatabaseName on the model's parameters, which must be
 * ConnectableCommandLineParameters. A non-string value is stored as null.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class DatabaseAttributeValueConverter : IAttributeValueConverter
  {
    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return (object) ((ConnectableCommandLineParameters) model.Parameters).DatabaseName;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((ConnectableCommandLineParameters) model.Parameters).DatabaseName = value as string;
    }
  }
}

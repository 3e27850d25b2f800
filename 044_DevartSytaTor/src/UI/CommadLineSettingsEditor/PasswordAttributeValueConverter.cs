/*
 * Reads and writes Password on the model's parameters, which must be
 * ConnectableCommandLineParameters. A non-string value is stored as null.
 */
using Devart.Shell.Common;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class PasswordAttributeValueConverter : IAttributeValueConverter
  {
    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return (object) ((ConnectableCommandLineParameters) model.Parameters).Password;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((ConnectableCommandLineParameters) model.Parameters).Password = value as string;
    }
  }
}

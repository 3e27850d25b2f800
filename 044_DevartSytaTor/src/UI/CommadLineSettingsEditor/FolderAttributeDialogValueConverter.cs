/*
 * Connects a folder-path attribute to the folder browser. It reads and writes the path through
 * caller-supplied delegates and ignores the model argument, and the current path preselects the
 * browser.
 */
using System;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class FolderAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    private Func<string> _getFolderPathFunc;
    private Action<string> _setFolderPathFunc;

    public FolderAttributeDialogValueConverter(Func<string> getFolderPathFunc, Action<string> setFolderPathFunc)
    {
      this._getFolderPathFunc = getFolderPathFunc;
      this._setFolderPathFunc = setFolderPathFunc;
    }

    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      return CmdSettingsEditorUtils.GetFolderBrowserDialogValue(out newValue, this._getFolderPathFunc());
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return (object) this._getFolderPathFunc();
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      this._setFolderPathFunc((string) value);
    }
  }
}

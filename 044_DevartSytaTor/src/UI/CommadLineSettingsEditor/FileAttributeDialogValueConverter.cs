/*
 * Connects a file-path attribute to an open-file or save-file dialog, chosen by DialogType, with
 * open as the default. It reads and writes the path through caller-supplied delegates and ignores
 * the model argument. The current path seeds the dialog, and the single filter string passes
 * through unchanged.
 */
using System;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class FileAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    private Func<string> _getFilePathFunc;
    private Action<string> _setFilePathFunc;
    private string _filter;
    private DialogType _dialogType;

    public FileAttributeDialogValueConverter(Func<string> getFilePathFunc, Action<string> setFilePathFunc, string filter, DialogType dialogType = DialogType.OpenFileDialog)
    {
      this._dialogType = dialogType;
      this._getFilePathFunc = getFilePathFunc;
      this._setFilePathFunc = setFilePathFunc;
      this._filter = filter;
    }

    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      return this._dialogType != DialogType.OpenFileDialog ? CmdSettingsEditorUtils.GetSaveFileDialogValue(out newValue, this._getFilePathFunc(), (object) this._filter) : CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, this._getFilePathFunc(), (object) this._filter);
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return (object) this._getFilePathFunc();
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      // The hard cast throws if the value is a non-string object; null passes through.
      this._setFilePathFunc((string) value);
    }
  }
}

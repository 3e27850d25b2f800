/*
 * Adapts any getter/setter delegate pair to IAttributeValueConverter, passing the model object
 * straight through, so simple attributes need no dedicated converter class.
 */
using System;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class CommonAttributeValueConverter : IAttributeValueConverter
  {
    /// <summary>
    /// The model arrives typed as object, so each delegate must do its own cast.
    /// </summary>
    private Func<object, object> _getFunction;
    private Action<object, object> _setAction;

    public CommonAttributeValueConverter(Func<object, object> getFunction, Action<object, object> setAction)
    {
      _getFunction = getFunction;
      _setAction = setAction;
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return _getFunction(model);
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      _setAction(model, value);
    }
  }
}

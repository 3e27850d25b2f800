/*
 * Image that sets its IsMouseToolTipOpened dependency property to true while its tooltip is open
 * and back to false when it closes. Styles and bindings can then react to the tooltip's state. The
 * opening and closing handlers are hooked up in the constructor, and the property starts as false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class ExtendedImage : Image
  {
    public static readonly DependencyProperty IsMouseToolTipOpenedProperty = DependencyProperty.Register(nameof (IsMouseToolTipOpened), typeof (bool), typeof (ExtendedImage), new PropertyMetadata((object) false));

    public bool IsMouseToolTipOpened
    {
      get
      {
        return (bool) this.GetValue(ExtendedImage.IsMouseToolTipOpenedProperty);
      }
      set
      {
        this.SetValue(ExtendedImage.IsMouseToolTipOpenedProperty, value);
      }
    }

    public ExtendedImage()
    {
      ToolTipService.AddToolTipOpeningHandler((DependencyObject) this, new ToolTipEventHandler(this.OnToolTipOpening));
      ToolTipService.AddToolTipClosingHandler((DependencyObject) this, new ToolTipEventHandler(this.OnToolTipClosing));
    }

    private void OnToolTipOpening(object sender, ToolTipEventArgs e)
    {
      this.IsMouseToolTipOpened = true;
    }

    private void OnToolTipClosing(object sender, ToolTipEventArgs e)
    {
      this.IsMouseToolTipOpened = false;
    }
  }
}

using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// The content of an alert window: a control that shows the caption, text (with links) and
  /// image, reports clicks on it and follows the visual style.
  /// </summary>
  public interface IAlertLayout
  {
    string Caption { get; set; }

    string Text { get; set; }

    Image Image { get; set; }

    event EventHandler<ClickEventArgs> ItemClick;

    void UpdateVisualStyle(IVisualStyleService vsManager);
  }
}

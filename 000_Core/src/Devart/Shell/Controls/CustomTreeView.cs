using System;
using Crownwood.DotNetMagic.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The studio's tree control (outlines, profiler history, file lists): the Crownwood tree in the studio's look.
  /// Its nodes are drawn by the view controller that CreateDefaultNodeVC makes; it follows the skin of the visual style service.
  /// </summary>
  public class CustomTreeView : TreeControl
  {
    public CustomTreeView()
    {
      ViewController = CreateDefaultNodeVC();
      IVisualStyleService service = ServiceManager.VisualStyle;
      if (service != null)
      {
        service.StyleChanged += OnVisualServiceStyleChanged;
        Disposed += (s, e) => service.StyleChanged -= OnVisualServiceStyleChanged;
        OnVisualServiceStyleChanged(service, EventArgs.Empty);
      }
    }

    protected internal virtual DefaultNodeVC CreateDefaultNodeVC()
    {
      return new SkinDefaultNodeVC();
    }

    /// <summary>Takes the skin's colours for the tree when the visual style changes.</summary>
    protected virtual void OnVisualServiceStyleChanged(object sender, EventArgs e)
    {
      IVisualStyleService service = (IVisualStyleService)sender;
      BackColor = service.GetColor(SkinColors.CommonWindowColor);
      ForeColor = service.GetColor(SkinColors.CommonWindowTextColor);
      InvalidateNodeDrawing();
    }
  }
}

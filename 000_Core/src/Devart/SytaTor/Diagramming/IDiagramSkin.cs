namespace Devart.SytaTor.Diagramming
{
  /// <summary>The skins of a diagram's controls, a service of the diagram's view that its shapes read when they paint.</summary>
  public interface IDiagramSkin
  {
    CheckBoxSkin CheckBoxSkin { get; }

    CollapseButtonSkin CollapseButtonSkin { get; }

    ScrollBarSkin ScrollBarSkin { get; }
  }
}

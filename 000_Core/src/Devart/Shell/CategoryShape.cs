namespace Devart.Shell
{
  /// <summary>The shape a category's mark is drawn with.</summary>
  public enum CategoryShape
  {
    Border = 0,
    Circle,
    Square,
    Rectangle,
    Triangle,
    Diamond,
    Rhombus
  }
}

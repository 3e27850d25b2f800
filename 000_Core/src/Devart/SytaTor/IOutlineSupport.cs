namespace Devart.SytaTor
{
  /// <summary>A view that gives the outline of what it shows (null when it has none).</summary>
  public interface IOutlineSupport
  {
    IOutline Outline { get; }
  }
}

// Stand-in for the DevExpress XtraBars.Docking SplitterPosition: the side of a dock panel its splitter is on.
namespace DevExpress.XtraBars.Docking
{
  public enum SplitterPosition
  {
    Left,
    Top,
    Right,
    Bottom
  }
}

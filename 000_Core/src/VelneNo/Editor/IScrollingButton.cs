using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>A split button beside a scroll bar (077's ImageScrolling puts its images on it).</summary>
  internal interface IScrollingButton
  {
    Button Button { get; }

    bool Vertical { get; }
  }
}

using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// TextToken's start under the name the renderers read (LineEntry.GetPosition).
  /// </summary>
  internal partial class TextToken
  {
    public Point GetPosition()
    {
      return this.GetStart();
    }
  }
}

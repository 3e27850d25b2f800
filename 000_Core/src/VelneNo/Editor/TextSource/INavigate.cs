using System.Drawing;

namespace VelneNo.Editor.TextSource
{
  /// <summary>The caret side of a text source.</summary>
  internal interface INavigate
  {
    Point Position { get; set; }
  }
}

using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The hyperlink style of an editor (LinkBehavior implements it) as the renderer draws links
  /// and LinkBehavior.CopyFrom copies it: whether links are shown, their colour and font style.
  /// </summary>
  internal interface LinkBase
  {
    bool HostEnabled();

    Color LinkColor();

    FontStyle LinkFontStyle();
  }
}

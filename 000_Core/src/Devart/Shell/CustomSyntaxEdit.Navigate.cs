using System.Drawing;
using Devart.Shell.Core.TextEditor;

namespace Devart.Shell
{
  /// <summary>
  /// CustomSyntaxEdit's scroll-bar annotations of its editor's text markers (created when the
  /// edit first subscribes to the markers; EJ0HoOLgsNu is the name its marker handlers call) and
  /// its own Shift+Tab handling (IEditNavigate).
  /// </summary>
  internal partial class CustomSyntaxEdit : IEditNavigate
  {
    private Devart.Shell.UI.Scrolling.SyntaxEditScrollAnnotationManager scrollAnnotationManager;

    internal Devart.Shell.UI.Scrolling.SyntaxEditScrollAnnotationManager EJ0HoOLgsNu()
    {
      if (scrollAnnotationManager == null)
        scrollAnnotationManager = new Devart.Shell.UI.Scrolling.SyntaxEditScrollAnnotationManager(this);
      return scrollAnnotationManager;
    }

    /// <summary>A read-only text takes Shift+Tab without a change, so the selection does not unindent it.</summary>
    bool IEditNavigate.ProcessShiftTab(Point position)
    {
      return Source != null && Source.ReadOnly;
    }
  }
}

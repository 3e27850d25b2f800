using System.Collections.Generic;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// Tracks the suggestion pop-ups that are shown (SuggestionForm, CompletionDropDown): a
  /// registers a pop-up as shown, b takes it off the list, c asks whether the focus is within
  /// a shown pop-up (the one asked for or another one it opened, such as its hint window).
  /// </summary>
  internal static class SuggestionPopupTracker
  {
    private static readonly List<ISuggestionSource> shown = new List<ISuggestionSource>();

    public static void a(ISuggestionSource source)
    {
      if (source != null && !shown.Contains(source))
        shown.Add(source);
    }

    public static void b(ISuggestionSource source)
    {
      shown.Remove(source);
    }

    public static bool c(ISuggestionSource source)
    {
      Control own = source as Control;
      if (own != null && own.ContainsFocus)
        return true;
      foreach (ISuggestionSource other in shown)
      {
        Control control = other as Control;
        if (control != null && control.Visible && control.ContainsFocus)
          return true;
      }
      return false;
    }
  }
}

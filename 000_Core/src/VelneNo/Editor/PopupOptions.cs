using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How a completion popup reacts to keys and the mouse (SuggestionForm.KeyActions):
  /// b Escape cancels, c Return accepts, d a click outside closes (CloseOnClickOutside),
  /// f a click accepts, g a double click accepts, i the popup stays when the caret leaves its
  /// range, k Tab accepts (AutoReplaceWithKeyTab), l Space accepts (AutoReplaceWithKeySpace),
  /// ShowOnTyping a typed delimiter accepts. Defaults.DefaultTokenKinds is the default set.
  /// </summary>
  [Flags]
  public enum PopupOptions
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    d = 0x4,
    CloseOnClickOutside = d,
    e = 0x8,
    f = 0x10,
    g = 0x20,
    h = 0x40,
    ShowOnTyping = h,
    i = 0x80,
    j = 0x100,
    k = 0x200,
    AutoReplaceWithKeyTab = k,
    l = 0x400,
    AutoReplaceWithKeySpace = l
  }
}

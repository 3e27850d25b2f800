using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What an editor prints: 077's Printing.Options/AllowedOptions, the print manager's
  /// GetFlags/SetFlags and GetSecondaryFlags (PrinterHandling), ErrorSettings.LeftStyle/RightStyle.
  /// The letter members are the same bits under the names Defaults.DefaultViewFlags uses
  /// (b | c | d | f | g | h | i | j: all but Selection). 077 sets its own default as
  /// (PrintOptions)(-187), all bits but 186 = Header | Selection | LineNumbers | Footer | WordWrap.
  /// 077's UseHeader and PrintSelection are the printer's Header and Selection.
  /// </summary>
  [Flags]
  public enum PrintOptions
  {
    None = 0,
    UseColors = 0x1,
    b = UseColors,
    Header = 0x2,
    UseHeader = Header,
    c = Header,
    PageNumbers = 0x4,
    d = PageNumbers,
    Selection = 0x8,
    PrintSelection = Selection,
    e = Selection,
    LineNumbers = 0x10,
    f = LineNumbers,
    Footer = 0x20,
    g = Footer,
    UseSyntax = 0x40,
    h = UseSyntax,
    WordWrap = 0x80,
    i = WordWrap,
    DisplayProgress = 0x100,
    j = DisplayProgress
  }
}

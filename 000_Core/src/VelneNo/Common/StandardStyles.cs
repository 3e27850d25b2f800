using System;

namespace VelneNo.Common
{
  /// <summary>
  /// How the editor renders its text (SyntaxEditSettings.Options, Defaults.DefaultViewMode):
  /// Default draws it as the editor is set up; the printing copy of the editor is switched to
  /// Default before it renders a page.
  /// </summary>
  [Flags]
  internal enum StandardStyles
  {
    Default = 0,
    b = 1
  }
}

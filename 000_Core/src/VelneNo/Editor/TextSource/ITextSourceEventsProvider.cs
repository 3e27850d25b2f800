using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The change notifications of a source's lines (077 CodeEditor.CreateEventsProvider hands out
  /// CustomTextStrings.Events): Changed is raised once an edit or an update of the lines ends.
  /// </summary>
  internal interface ITextSourceEventsProvider
  {
    event EventHandler Changed;
  }
}

using System;

namespace Devart.Shell
{
  /// <summary>
  /// The find and replace feature: its parameters, the find/replace and find results tool window
  /// controls, and the event of a change of the target searched in.
  /// </summary>
  public interface IFindReplaceController
  {
    IFindReplaceParameters Parameters { get; }

    event EventHandler ContextChanged;

    IToolWindowControl CreateControl();

    IToolWindowControl CreateResultControl();
  }
}

using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The help keywords of a window or control, with the contexts of its parts. The help service
  /// walks the contexts and their subcontexts and opens the F1 keyword of the one of the highest
  /// priority. A change of keywords, subcontexts or priority makes the context dirty until it is
  /// updated.
  /// </summary>
  public interface IHelpContext
  {
    IList<HelpKeyword> Keywords { get; }

    bool HasSubContexts { get; }

    IList<IHelpContext> SubContexts { get; }

    bool IsDirty { get; set; }

    HelpContextPriority Priority { get; set; }

    /// <summary>
    /// Raises Updated and clears IsDirty.
    /// </summary>
    void Update();

    event EventHandler Updated;
  }
}

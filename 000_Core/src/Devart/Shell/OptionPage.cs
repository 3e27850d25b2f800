using System.Collections.Generic;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  /// <summary>
  /// An options page built in code (022's SuggestionsOptionPage): the page base of the options
  /// dialog, plus the names of the page's controls whose text the options search leaves out.
  /// </summary>
  public class OptionPage : BaseOptionsControl
  {
    /// <summary>The names of the controls whose text the options search skips; none by default.</summary>
    public virtual IEnumerable<string> SearchExclusions
    {
      get { return new string[0]; }
    }
  }
}

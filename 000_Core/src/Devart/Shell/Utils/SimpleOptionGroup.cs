using System.Collections.Generic;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// SimpleOptionGroup under the namespace that the files of the shell's other version name it
  /// by; it is Devart.Shell.Common.OptionGroup.SimpleOptionGroup.
  /// </summary>
  public class SimpleOptionGroup : Devart.Shell.Common.OptionGroup.SimpleOptionGroup
  {
    public SimpleOptionGroup()
    {
    }

    public SimpleOptionGroup(IEnumerable<KeyValuePair<string, object>> options)
      : base(options)
    {
    }
  }
}

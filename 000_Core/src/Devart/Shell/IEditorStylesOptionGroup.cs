using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.Shell
{
  /// <summary>
  /// The editor's "Text" option group seen through its fonts and colours: the styles of the
  /// active theme by element name, the option that stores them, and the editor font.
  /// </summary>
  public interface IEditorStylesOptionGroup : IOptionGroup
  {
    string StylesOptionName { get; }

    IDictionary<string, ColoredElement> ActiveStyles { get; }

    string FontName { get; set; }

    float FontSize { get; set; }
  }
}

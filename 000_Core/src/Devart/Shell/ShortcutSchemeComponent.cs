using System;
using System.IO;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  /// <summary>
  /// A built-in shortcut scheme of an add-on (found by its [ShortcutSchemeAddon] name): its XML is the resource
  /// "name.xml" of the assembly of the scheme's type.
  /// </summary>
  public abstract class ShortcutSchemeComponent : IShortcutSchemeComponent
  {
    private readonly Type schemeType;
    private readonly string name;

    protected ShortcutSchemeComponent(Type schemeType, string name)
    {
      this.schemeType = schemeType;
      this.name = name;
    }

    public string Name
    {
      get { return name; }
    }

    public Stream GetScheme()
    {
      return AssemblyUtils.FindResource(schemeType.Assembly, name + ".xml");
    }
  }
}

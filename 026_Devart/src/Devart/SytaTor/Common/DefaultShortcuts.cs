/*
 * Supplies the Default shortcut scheme by finding the embedded resource Default.xml in this
 * class's own assembly and returning it as a stream.
 */
using System.IO;
using System.Runtime.CompilerServices;

using Devart.Shell;

using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.Common
{
  [ShortcutSchemeAddon("Default")]
  internal class DefaultShortcuts : IShortcutSchemeComponent
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Stream GetScheme()
    {
      return AssemblyUtils.FindResource(this.GetType().Assembly, "Default.xml");
    }
  }
}

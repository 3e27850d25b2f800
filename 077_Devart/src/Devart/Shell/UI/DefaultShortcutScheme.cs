/*
 * Supplies the Default shortcut scheme as a stream over the embedded Default.xml resource found in
 * this class's own assembly.
 */
using System.IO;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.UI
{
    [ShortcutSchemeAddon("Default")]
    sealed class DefaultShortcutScheme : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
        }
    }
}

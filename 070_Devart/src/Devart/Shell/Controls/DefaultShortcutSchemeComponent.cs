/*
 * Supplies the "Default" shortcut scheme by returning the DefaultShortcutScheme.xml resource
 * stream found in this assembly.
 */
using System.IO;

namespace Devart.Shell.Controls
{
    [ShortcutScheme("Default", Name = "ShortcutSchemeDefault", Resource = typeof(ShellSR))]
    internal sealed class DefaultShortcutSchemeComponent : IShortcutSchemeComponent
    {
        public Stream GetScheme()
        {
            return Common.Utils.AssemblyUtils.FindResource(GetType().Assembly, "DefaultShortcutScheme.xml");
        }
    }
}

/*
 * Supplies the "Default" shortcut scheme as a stream over an XML resource embedded in this class's
 * assembly.
 */
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System.IO;

namespace Devart.Shell.Studio
{
    [ShortcutScheme("Default", Name = "ShortcutSchemeDefault", Resource = typeof(ShellSR))]
    internal sealed class DefaultShortcutSchemeComponent : IShortcutSchemeComponent
    {
        public Stream GetScheme() 
        {
            // The lookup searches only this class's own assembly, so the XML must be embedded
            // there.
            return AssemblyUtils.FindResource(this.GetType().Assembly, "DefaultShortcutScheme.xml");
        }
    }
}

/*
 * Returns the default shortcut scheme as an XML stream, looked up by name among resources of this
 * class's own assembly.
 */
using System.Windows.Forms;

using System.Reflection;
using System.IO;

namespace Devart.Shell
{
    [Devart.Shell.ShortcutScheme("Default", Name = "ShortcutSchemeDefault", Resource = typeof(Devart.Shell.ShellSR))]
    internal sealed class DefaultShortcutScheme : IShortcutSchemeComponent
    {
        public System.IO.Stream GetScheme()
        {
            // The result is whatever FindResource returns for that name.
            return Devart.Shell.Common.Utils.AssemblyUtils.FindResource(this.GetType().Assembly, "DefaultShortcutScheme.xml");
        }
    }
}

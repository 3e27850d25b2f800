/*
 * Supplies the default shortcut scheme, which its attribute tags with the key "Default" and a
 * display name taken from ShellSR.
 */
using System.ComponentModel.Composition;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio.Shortcuts {
	[ShortcutScheme("Default", Name = "ShortcutSchemeDefault", Resource = typeof(ShellSR))]
	internal sealed class DefaultShortcutScheme : IShortcutSchemeComponent {
		public Stream GetScheme() {
			// Looks up the scheme's XML resource in the assembly that holds this class.
			return AssemblyUtils.FindResource(assembly: GetType().Assembly, resourceName: "DefaultShortcutScheme.xml");
		}
	}
}

/*
 * Supplies the default shortcut scheme for the SourceControl feature from the embedded
 * "Default.xml" resource.
 */
using System.IO;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SourceControl
{
	[ShortcutSchemeAddon("Default", Feature = "SourceControl")]
	internal class DefaultShortcuts : IShortcutSchemeComponent
	{
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
		}
	}
}

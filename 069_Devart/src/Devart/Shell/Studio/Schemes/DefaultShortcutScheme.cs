/*
 * Supplies the "Default" shortcut scheme as a stream read from an XML resource embedded in this
 * class's assembly.
 */
namespace Devart.Shell.Studio.Schemes
{
	using System.Windows.Forms;
	using Devart.Shell;
	using Devart.Shell.Common.Utils;

	/// <summary>
	/// GetScheme searches only this type's own assembly, so DefaultShortcutScheme.xml must be
	/// embedded there.
	/// </summary>
	[ShortcutScheme("Default", Name = "ShortcutSchemeDefault", Resource = typeof(ShellSR))]
	internal sealed class DefaultShortcutScheme : IShortcutSchemeComponent
	{

		// Methods

		public System.IO.Stream GetScheme() =>
			AssemblyUtils.FindResource(this.GetType().Assembly, "DefaultShortcutScheme.xml");
	}
}

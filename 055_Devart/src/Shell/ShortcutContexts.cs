/*
 * Adds the Data Generator shortcut context, whose value "DataGeneration" differs from other keys.
 */
namespace Devart.Shell {
	internal static partial class ShortcutContexts {
		public const string DataGeneratorShortcut = "DataGeneration";
	}
}

/*
 * Identifies whether a themed colour is a background or a foreground colour.
 */
namespace Microsoft.VisualStudio.Shell.Interop {
	public enum __THEMEDCOLORTYPE {
		TCT_Background = 0,
		TCT_Foreground = 1
	}
}

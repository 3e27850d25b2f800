using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Common
{
	/// <summary>
	/// The clipboard's format registry (054's data object converter names its own format); off Windows Windows Forms keeps the list.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "RegisterClipboardFormat", CharSet = CharSet.Auto)]
		private static extern int NativeRegisterClipboardFormat(string format);

		public static int RegisterClipboardFormat(string format)
		{
			return OnWindows ? NativeRegisterClipboardFormat(format) : DataFormats.GetFormat(format).Id;
		}
	}
}

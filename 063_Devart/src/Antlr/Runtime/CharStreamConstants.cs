/*
 * Holds the end-of-input marker, -1, for character streams, visible to COM.
 */
namespace Antlr.Runtime
{
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	public enum CharStreamConstants
	{
		EOF = -1
	}
}

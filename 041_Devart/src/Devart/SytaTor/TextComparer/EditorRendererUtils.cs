/*
 * Supplies the embedded merge-button image strip and each button's index within it.
 */
using System.IO;
using System.Reflection;

namespace Devart.SytaTor.TextComparer
{
	public static class EditorRendererUtils
	{
		public const int MergeButtonWidth = 14;
		public const int MergeButtonHeight = 11;

		public static Stream GetMergeBitmapsStream()
		{
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(
				"Devart.SytaTor.TextComparer.Common.Images.TextCompareMerge.png");
		}

		public static int GetMergeBitmapIndex(SyncMode syncMode, MergeButtonState buttonState, bool isSource)
		{
			// Clearing ReadOnlyTarget lets read-only variants reuse the same images. Each mode
			// owns six slots, with source buttons at offset 0 and target buttons at offset 3. For
			// example, mode value 1, state 2 and a target button give 1*6+2+3 = 11.
			syncMode &= ~SyncMode.ReadOnlyTarget;
			int index = (int)syncMode * 6 + (int)buttonState;
			if (!isSource)
			{
				index += 3;
			}
			return index;
		}
	}
}

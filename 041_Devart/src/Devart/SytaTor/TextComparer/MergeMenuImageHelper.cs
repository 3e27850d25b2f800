/*
 * Loads the merge menu image strip once, when the class is first used, and maps each merge action
 * type to its image index in that strip.
 */
using System.Drawing;
using System.Reflection;
using Devart.IoC;

namespace Devart.SytaTor.TextComparer
{
	public static class MergeMenuImageHelper
	{
		// Fields...
		private static readonly Image _mergeMenuImages = Image.FromStream(Assembly.GetExecutingAssembly()  .GetManifestResourceStream("Devart.SytaTor.TextComparer.Common.Images.TextCompareMergeMenu.png"));

		// Properties
		public static Image MergeMenuImages
		{
			get
			{
				return _mergeMenuImages;
			}
		}

		// Methods...
		public static int GetMergeMenuImageIndex(IAction action)
		{
			// Replace, insert-after and insert-before actions each take a pair of slots, with the
			// right-hand action on the even index. All three remove actions share image 6, and any
			// other action gets -1.
			if (action is MergeReplaceToLeftAction)
			{
				return 1;
			}
			if (action is MergeReplaceToRightAction)
			{
				return 0;
			}
			if (action is MergeInsertAfterToLeftAction)
			{
				return 3;
			}
			if (action is MergeInsertAfterToRightAction)
			{
				return 2;
			}
			if (action is MergeInsertBeforeToLeftAction)
			{
				return 5;
			}
			if (action is MergeInsertBeforeToRightAction)
			{
				return 4;
			}
			if (action is MergeRemoveCurrentBlockAction)
			{
				return 6;
			}
			if (action is MergeRemoveCurrentBlockToLeftAction)
			{
				return 6;
			}
			if (action is MergeRemoveCurrentBlockToRightAction)
			{
				return 6;
			}
			return -1;
		}
	}
}

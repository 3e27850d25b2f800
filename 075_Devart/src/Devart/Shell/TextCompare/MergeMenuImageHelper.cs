/*
 * Holds the image strip for merge menu commands and maps each merge action to its image index in
 * that strip. The strip is read once from an embedded resource when the class is first used.
 */
using System.Reflection;
using System.Drawing;
using Devart.IoC;

namespace Devart.Shell.TextCompare {
    public static class MergeMenuImageHelper {
        readonly static Image mergeMenuImages = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Images.TextCompareMergeMenu.png"));

        public static Image MergeMenuImages {
            get {
                return mergeMenuImages;
            }
        }
        
        /// <summary>
        /// The type checks run in order and the first match wins. All three remove actions share
        /// index 6, and any other action returns -1, meaning no image.
        /// </summary>
        public static int GetMergeMenuImageIndex(IAction action) {
            if (action is MergeReplaceToLeftAction) return 1;
            if (action is MergeReplaceToRightAction) return 0;

            if (action is MergeInsertAfterToLeftAction) return 3;
            if (action is MergeInsertAfterToRightAction) return 2;
            
            if (action is MergeInsertBeforeToLeftAction) return 5;
            if (action is MergeInsertBeforeToRightAction) return 4;

            if (action is MergeRemoveCurrentBlockAction) return 6;
            if (action is MergeRemoveCurrentBlockToLeftAction) return 6;
            if (action is MergeRemoveCurrentBlockToRightAction) return 6;

            return -1;
        }
    }
}

/*
 * Maps each merge action type to a position in one shared menu image strip. The strip is loaded
 * once from a resource embedded in the executing assembly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
    public static class MergeMenuImageHelper
    {
        public static Image MergeMenuImages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mergeMenuImages;
            }
        }

        /// <summary>
        /// Tests the action's type in a fixed order, so the first matching check decides the index.
        /// Each replace or insert kind has its own right/left pair of indexes. All three remove
        /// actions share index 6, and any other action returns -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetMergeMenuImageIndex(IAction action)
        {
            if (action is MergeReplaceToLeftAction)
                return 1;
            if (action is MergeReplaceToRightAction) 
                return 0;
            if (action is MergeInsertAfterToLeftAction) 
                return 3;
            if (action is MergeInsertAfterToRightAction) 
                return 2;
            if (action is MergeInsertBeforeToLeftAction) 
                return 5;
            if (action is MergeInsertBeforeToRightAction) 
                return 4;
            if (action is MergeRemoveCurrentBlockAction) 
                return 6;
            if (action is MergeRemoveCurrentBlockToLeftAction) 
                return 6;
            if (action is MergeRemoveCurrentBlockToRightAction)
                return 6;

            return -1;
        }

        /// <summary>
        /// Loaded once, when the class is first used, from the named manifest resource stream.
        /// </summary>
        private static readonly Image mergeMenuImages = System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Images.TextCompareMergeMenu.png"));
    }
}

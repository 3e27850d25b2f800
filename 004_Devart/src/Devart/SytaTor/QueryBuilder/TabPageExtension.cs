/*
 * Enables or disables a tab page's editor by setting Enabled on its first child control.
 */
using System.Runtime.CompilerServices;
using DevExpress.XtraTab;

namespace Devart.SytaTor.QueryBuilder
{
    internal static class TabPageExtension
    {
        /// <summary>
        /// The page's first control must be a StatementEditor, or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEnabled(this XtraTabPage tabPage, bool enabled)
        {
            ((StatementEditor)tabPage.Controls[0]).Enabled = enabled;
        }
    }
}

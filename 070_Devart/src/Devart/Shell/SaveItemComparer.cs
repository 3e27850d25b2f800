/*
 * Orders save items alphabetically by display name, ignoring case, so documents and projects sort
 * together.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
    internal sealed class SaveItemComparer : IComparer<SaveItem>
    {
        public int Compare(SaveItem a, SaveItem b)
        {
            return string.Compare(a.ToString(), b.ToString(), true);
        }
    }
}

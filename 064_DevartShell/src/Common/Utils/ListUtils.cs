/*
 * Adds a FindIndex extension to any IList<T> that returns the position of the first element
 * satisfying a predicate, or -1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common.Utils
{
    public static class ListUtils
    {
        /*
         *	find index via lambda
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindIndex<T>(this IList<T> list, Predicate<T> predicate)
        {
            int result = -1;
            // A null list or null predicate returns -1 instead of throwing.
            if (list != null && predicate != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (predicate(list[i]))
                    {
                        result = i;
                        break;
                    }
                }
            }
            return result;
        }
    }
}

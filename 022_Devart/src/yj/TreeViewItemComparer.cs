/*
 * Orders INode objects by Text, ignoring case, for both generic and non-generic sorting.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;

namespace yj
{
    internal class TreeViewItemComparer : IComparer<INode>, IComparer
    {
        public int Compare(INode first, INode second)
        {
            string firstText = null, secondText = null;
            if (first != null)
            {
                firstText = first.Text;
            }
            if (second != null)
            {
                secondText = second.Text;
            }
            if (firstText != null && secondText != null)
            {
                return string.Compare(firstText, secondText, true);
            }
            // A null node or null text on either side counts as equal.
            return 0;
        }

        public int Compare(object first, object second)
        {
            // A non-node object becomes null through as, so it compares equal.
            return Compare(first as INode, second as INode);
        }
    }
}

/*
 * Orders snippet tree nodes case-insensitively by display text and, on ties, by snippet file path;
 * the object overload serves non-generic callers.
 */
namespace FoDi
{
    #region Using Directives
    using System.Collections;
    using System.Collections.Generic;

    using Devart.Shell;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Compares code snippet nodes by display text and file path.
    /// </summary>
    internal class CodeSnippetNodeComparer : IComparer<INode>, IComparer
    {
        public CodeSnippetNodeComparer()
        {
        }

        public virtual int Compare(INode x, INode y)
        {
            string xText = null;
            string yText = null;
            if (x != null)
                xText = x.DisplayText;
            if (y != null)
                yText = y.DisplayText;

            int result = 0;
            // A null node or null text leaves result at 0, and a null node also skips the path
            // check, so such pairs compare as equal.
            if (xText != null && yText != null)
                result = string.Compare(xText, yText, true);

            // Equal names, such as two snippets both titled "Select", are told apart by their file
            // paths, also case-insensitively; nodes that do not hold a CodeSnippet stay equal.
            if (result == 0 && x != null && y != null)
            {
                CodeSnippet xSnippet = x.NodeObject as CodeSnippet;
                CodeSnippet ySnippet = y.NodeObject as CodeSnippet;
                if (xSnippet != null && ySnippet != null)
                    result = string.Compare(xSnippet.FilePath, ySnippet.FilePath, true);
            }
            return result;
        }

        public int Compare(object x, object y)
        {
            // Arguments that are not INode become null and compare as equal.
            return Compare(x as INode, y as INode);
        }
    }
}

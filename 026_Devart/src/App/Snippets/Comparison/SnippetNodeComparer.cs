/*
 * Orders tree nodes by their text, ignoring case, and breaks ties between two code snippets by
 * comparing their file paths, also ignoring case; the non-generic overload lets the same ordering
 * serve untyped list sorts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;

namespace App.Snippets.Comparison
{
  internal class SnippetNodeComparer : IComparer<INode>, IComparer
  {
    public int Compare(INode node1, INode node2)
    {
      string text1 = null;
      string text2 = null;

      if (node1 != null)
        text1 = node1.Text;

      if (node2 != null)
        text2 = node2.Text;

      int result = 0;
      if (text1 != null && text2 != null)
        result = string.Compare(text1, text2, true);

      // The result also stays 0 when either text is null, so the file-path check decides those
      // cases.
      if (result == 0)
      {
        CodeSnippet snippet1 = node1.NodeObject as CodeSnippet;
        CodeSnippet snippet2 = node2.NodeObject as CodeSnippet;
        if (snippet1 != null && snippet2 != null)
          result = string.Compare(snippet1.FilePath, snippet2.FilePath, true);
      }

      return result;
    }

    public int Compare(object x, object y)
    {
      return Compare(x as INode, y as INode);
    }
  }
}

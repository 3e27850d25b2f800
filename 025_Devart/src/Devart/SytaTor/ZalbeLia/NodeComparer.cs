/*
 * Orders snippet tree nodes by their text, ignoring case, and breaks ties by the file paths of
 * their CodeSnippet objects, also ignoring case. The non-generic overload casts with as, so
 * arguments that are not INode are treated as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell.Common.Utils;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	#region NodeComparer

	/// <summary>
	/// Node comparer. Compares nodes by text and object, that can be getted by 'NodeObject' property.
	/// </summary>
	internal class NodeComparer : IComparer<INode>, IComparer
	{
		public int Compare(INode x, INode y)
		{
			String text1 = null;
			String text2 = null;
			if (x != null)
				text1 = x.Text;
			if (y != null)
				text2 = y.Text;

			int result = 0;
			// If either text is null the result stays 0 and the tie-break decides; "For" and "for"
			// also give 0.
			if (text1 != null && text2 != null)
				result = string.Compare(text1, text2, true);

			if (result == 0)
			{
				CodeSnippet snippet1 = x != null ? x.NodeObject as CodeSnippet : null;
				CodeSnippet snippet2 = y != null ? y.NodeObject as CodeSnippet : null;

				// If either node has no CodeSnippet, equal texts leave the nodes equal.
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
	#endregion
}

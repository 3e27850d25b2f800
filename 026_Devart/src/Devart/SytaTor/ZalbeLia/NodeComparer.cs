/*
 * Orders tree nodes by their text, ignoring case, and breaks ties by the snippet file path, also
 * ignoring case.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections;
	using System.Collections.Generic;
	using Devart.Shell;

	using Devart.Shell.Forms;
	using System.Windows.Forms;

	internal class NodeComparer:IComparer<INode>, IComparer
	{
		#region implementation
		public int Compare(INode x, INode y)
		{
			string xString = null;
			string yString = null;
			if (x != null)
			{
				xString = x.Text;
			}
			if (y != null)
			{
				yString = y.Text;
			}
			
			int result = 0;
			
			if(xString != null && yString != null) 
			{
				result = string.Compare(xString, yString,true);
			}

			// Equal texts, or a null text on either side, fall through to the file path
			// comparison; nodes that aren't snippets stay equal.
			if (result == 0)
			{
				CodeSnippet csX = x.NodeObject as CodeSnippet;
				CodeSnippet csY = y.NodeObject as CodeSnippet;
				if (csX != null && csY != null)
				{
					result = string.Compare(csX.FilePath, csY.FilePath,true);
										
				}
			}
			return result;
		}
		
		/// <summary>
		/// Non-generic overload; arguments that aren't INode become null.
		/// </summary>
		public int Compare(object x, object y)
		{
			return Compare(x as INode, y as INode);
		}
		#endregion
	}
}

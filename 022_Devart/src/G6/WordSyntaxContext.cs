/*
 * A syntax context for a single word: the base constructor receives the end point and a one-item
 * list holding the word, and then Start is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
namespace G6
{
	internal class WordSyntaxContext : SyntaxContext
	{
		public WordSyntaxContext(string word, Point start, Point end) : base(end, new List<string>
		{
			word
		})
		{
			base.Start = start;
		}
	}
}

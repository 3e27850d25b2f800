/*
 * Builds a syntax context with one search criterion, the given text with the default modifier;
 * commit goes to the base and Start is then set to position.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace FoDi
{
	internal class EmptyContext : SyntaxContext
	{
		public EmptyContext(string text, Point position, Point commit)
			: base(new List<CriteriaInfo>() { new CriteriaInfo(text, default(MemberModifier)) }, commit)
		{
			Start = position;
		}
	}
}

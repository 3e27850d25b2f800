/*
 * Creates a syntax context from a single criterion made of the full name with the default member
 * modifier. The end point goes to the base, and the start is set afterward.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace SyntaxContexts
{
	internal class NamedSyntaxContext : SyntaxContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NamedSyntaxContext(string fullName, Point start, Point end):
			base(new List<CriteriaInfo> { new CriteriaInfo(fullName, default(MemberModifier)) },
			end)
		{
			Start = start;
		}
	}
}

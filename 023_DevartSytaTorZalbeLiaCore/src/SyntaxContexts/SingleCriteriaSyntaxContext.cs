/*
 * A syntax context made from one criterion with the given id and no modifier. The end point goes
 * to the base constructor, and Start is set afterwards.
 */
using Devart.Shell;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
	internal class SingleCriteriaSyntaxContext : SyntaxContext
	{
		
		public SingleCriteriaSyntaxContext(string id, Point start, Point end) : base(new List<CriteriaInfo>
		{
			new CriteriaInfo(id, MemberModifier.None, null)
		}, end)
		{
			base.Start = start;
		}
	}
}

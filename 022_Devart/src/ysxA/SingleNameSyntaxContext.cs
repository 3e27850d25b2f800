/*
 * Syntax context for a single name. It has one criteria entry built from the name and 0, ends at
 * end, and then has its Start set to start.
 */
using Antlr.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace ysxA
{
	internal class SingleNameSyntaxContext : SyntaxContext
	{
		public SingleNameSyntaxContext(string name, Point start, Point end)
			: base(new List<CriteriaInfo>
			{
				new CriteriaInfo(name, 0)
			}, end)
		{
			Start = start;
		}
	}
}

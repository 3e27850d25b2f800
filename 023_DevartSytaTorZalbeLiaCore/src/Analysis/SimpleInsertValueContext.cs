/*
 * Wraps one literal value as a single search criterion with the default modifier and no raw text.
 * The span starts at the given start point, and the caret position goes to the base context.
 */
using Devart.Shell;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class SimpleInsertValueContext : SyntaxContext
	{
		public                        SimpleInsertValueContext(string value, Point start, Point position) : base(new System.Collections.Generic.List<CriteriaInfo>
		{
			new CriteriaInfo(value, default(MemberModifier), null)
		}, position)
		{
			this.Start  = start;
		}
	}
}

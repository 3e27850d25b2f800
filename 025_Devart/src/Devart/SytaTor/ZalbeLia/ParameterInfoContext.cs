/*
 * Parameter-hint context: the tokens of the called name become search criteria, each with the
 * accessor that follows it, and the context records which parameter the caret is in. The span
 * comes from contextStart and contextEnd, while DisplayStart is the start of the first name token,
 * so tokens must hold at least one entry. Clone uses the private constructor, and CopyTo then
 * copies the parameter index after the base fields.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	public class ParameterInfoContext : SyntaxContext, IParameterInfoContext
	{
		private int parameterIndex;

		private ParameterInfoContext()
			:base(null, System.Drawing.Point.Empty)
		{}

		public ParameterInfoContext(IList<Tuple<IToken, MemberModifier>> tokens, System.Drawing.Point contextStart, System.Drawing.Point contextEnd, System.Drawing.Point detectPosition, int parameterIndex, ISchemaObjectNameConverter nameConverter)
			:base(null, detectPosition)
		{
			Start = contextStart;
			End = contextEnd;
			this.parameterIndex = parameterIndex;
			DisplayStart = tokens[0].Item1.Start;
			foreach (var value in tokens)
			{
				SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(value.Item1.Text), value.Item2));
			}
		}

		public int CurrentParameterIndex
		{
			get { return parameterIndex; }
		}

		protected override void CopyTo(SyntaxContext syntaxContext)
		{
			base.CopyTo(syntaxContext);
			((ParameterInfoContext) syntaxContext).parameterIndex = parameterIndex;
		}

		public override object Clone()
		{
			var result = new ParameterInfoContext();
			CopyTo(result);
			return result;
		}

	}
}

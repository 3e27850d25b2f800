/*
 * Decides whether an identifier chain allows an Alias smart tag. It requires the state to have a
 * filter and end in an asterisk. It then turns every token except the last into an unquoted search
 * criterion and moves Start to the first token. Otherwise AllowedType stays 0.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag.SyntaxContexts
{
	internal class AllowedSmartTagContext : SyntaxContext, ISmartTagContext
	{
		public AllowedSmartTagContext(ComplexIdentifierStateBase state, Point extent, SqlSyntaxSchema syntax, ISchemaObjectNameConverter nameConverter)
			: base(null, extent)
		{
			DetectSmartTagContext(state, syntax, nameConverter);
		}

		public int AllowedType { get; private set; }

		private void DetectSmartTagContext(ComplexIdentifierStateBase state, SqlSyntaxSchema syntax, ISchemaObjectNameConverter nameConverter)
		{
			var tokens = state.Tokens;

			if (state.IsFilterExists && syntax.IsAsterisk(state.LastToken))
			{
				AllowedType = SmartTagTypes.Alias;

				// The bound skips the final token, so for tokens a, b and an asterisk, only a and
				// b become criteria.
				for (int i = 0; i < tokens.Count - 1; i++)
				{
					SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2));
				}

				Start = tokens[0].Item1.Start;
			}
		}
	}
}

/*
 * Builds a quick-info context from a look-ahead identifier scan. Initialize classifies the prompt
 * from the token at the filter index and the last token, and takes the display span from the
 * filter token. It then turns each scanned name token into a search criterion. When no filter
 * exists, the context keeps its defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	class QuickInfoSyntaxContext : SyntaxContext, IQuickInfoContext
	{
		public QuickInfoSyntaxContext(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point relativePoint) : base((List<CriteriaInfo>)null, relativePoint)
		{
			Initialize(state, syntaxSchema, nameConverter);
		}

		void Initialize(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
		{
			if (!state.IsFilterExists)
				return;

			var tokens = state.Tokens;
			var projectionLength = tokens.Count;
			int index = state.FilterIndex;

			IToken beginToken = tokens[index].Item1;
			IToken lastToken = state.LastToken;
			// A keyword at the filter position decides the type on its own. A trailing asterisk is
			// dropped from the projection and gives Simple when it is the filter token itself,
			// MemberList when other parts remain, and Empty otherwise.
			if (syntaxSchema.IsKeyword(beginToken.RealType))
				Type = GetKeywordPromptType(syntaxSchema, beginToken.RealType);
			else if (lastToken != null && syntaxSchema.IsAsterisk(lastToken))
			{
				projectionLength--;
				Type = (beginToken == lastToken) ? QuickInfoPromptType.Simple :
					(projectionLength > 0) ? QuickInfoPromptType.MemberList : QuickInfoPromptType.Empty;
			}
			else
				Type = QuickInfoPromptType.MemberList;

			Start = DisplayStart = beginToken.Start;
			End = beginToken.End;
			ActiveNamePartIndex = state.FilterIndex;
			PossibleFunction = state.PossibleFunction;

			foreach (var tuple in tokens.Take(projectionLength))
			{
				string identifier;
				string qualifier = null;
				var fcToken = tuple.Item1 as FunctionCallOperatorToken;
				var sqlToken = beginToken as SqlToken;
				// Function-call tokens take their qualifier from the filter token's text source
				// over the call's span, and keep their own text as the identifier.
				if (fcToken != null && sqlToken != null)
				{
					qualifier = sqlToken.TextSource.GetTextFragment(fcToken.Start, fcToken.End);
					identifier = fcToken.Text;
				}
				else
				{
					identifier = nameConverter.ClearQuotes(tuple.Item1.Text);
					// Tokens of type 23 also lose their last character after quotes are cleared.
					if (tuple.Item1.Type == 23)
						identifier = identifier.Substring(0, identifier.Length - 1);
				}

				SearchCriteria.Add(new CriteriaInfo(identifier, tuple.Item2, qualifier));
			}
		}

		QuickInfoPromptType GetKeywordPromptType(SqlSyntaxSchema schema, int id)
		{
			// Token ids 52, 47 and 48, function keywords, and keywords with function syntax get
			// NamedMember; any other keyword gets Empty.
			if (id == 52 || id == 47 || id == 48
				|| schema.IsFunction(id, true) || schema.GetTokenCategories(id, null).HasFlag(TokenCategory.KeywordWithFunctionSyntax))
				return QuickInfoPromptType.NamedMember;

			return QuickInfoPromptType.Empty;
		}

		public int ActiveNamePartIndex { get; private set; }

		public bool PossibleFunction { get; private set; }

		public QuickInfoPromptType Type { get; private set; }
	}
}

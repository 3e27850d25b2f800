/*
 * Builds a quick-info context from a look-ahead complex-identifier scan. It chooses a prompt type
 * from the token at the filter index, sets the context span to that token, and turns the scanned
 * name parts into search criteria. All of this is done once in the constructor, and the properties
 * only expose the result.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class LookAheadQuickInfoContext : SyntaxContext, IQuickInfoContext, ISyntaxContext
	{
		private bool                      possibleFunction          = false;

		private int                       activeNamePartIndex;

		private QuickInfoPromptType       type;

		public                            LookAheadQuickInfoContext(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point position) : base(null, position)
		{
			this.ParseTokens(state, syntaxSchema, nameConverter);
		}

		private void                      ParseTokens(LookAheadComplexIdentifierState state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
		{
			// Without a filter, Type keeps its default value, no span is set and no criteria are
			// added.
			if (!state.IsFilterExists)
			{
				return;
			}
			IReadOnlyList<Tuple<IToken, MemberModifier>> tokens = state.Tokens;
			int num  = tokens.Count;
			int filterIndex  = state.FilterIndex;
			IToken item  = tokens[filterIndex].Item1;
			IToken lastToken  = state.LastToken;
			// A keyword at the filter takes its prompt type from GetKeywordPromptType, and that
			// check comes before the asterisk check.
			if (syntaxSchema.IsKeyword(item.RealType))
			{
				this.Type  = this.GetKeywordPromptType(syntaxSchema, item.RealType);
			}
			else if (lastToken != null && syntaxSchema.IsAsterisk(lastToken))
			{
				// A trailing asterisk is left out of the criteria. For the parts [t, *] with the
				// filter on t, num drops to 1 and Type becomes TableMemberList. With the filter on
				// the asterisk, Type becomes ParameterTypeInfo. If no other part remains, Type
				// becomes NoPrompt.
				num--;
				this.Type  = ((item == lastToken) ? QuickInfoPromptType.ParameterTypeInfo : ((num > 0) ? QuickInfoPromptType.TableMemberList : QuickInfoPromptType.NoPrompt));
			}
			else
			{
				this.Type  = QuickInfoPromptType.TableMemberList;
			}
			this.DisplayStart                  = (this.Start = item.Start);
			this.End                           = item.End;
			// The active part index is the filter index, counted from the first scanned token.
			this.ActiveNamePartIndex           = state.FilterIndex;
			this.PossibleFunction              = state.PossibleFunction;
			foreach (Tuple<IToken, MemberModifier> tuple in tokens.Take(num))
			{
				string text  = null;
				string text2;
				FunctionCallOperatorToken functionCallOperatorToken  = tuple.Item1 as FunctionCallOperatorToken;
				// A function-call operator part takes its raw source text from the filter token's
				// text source, between the operator's own start and end. Any other part, or any
				// part when the filter token is not a SqlToken, uses its text with the quotes
				// cleared.
				SqlToken sqlToken  = (functionCallOperatorToken != null) ? item as SqlToken : null;
				if (sqlToken != null)
				{
					text  = sqlToken.TextSource.GetTextFragment(functionCallOperatorToken.Start, functionCallOperatorToken.End);
					text2  = functionCallOperatorToken.Text;
				}
				else
				{
					text2  = nameConverter.ClearQuotes(tuple.Item1.Text);
					// Tokens of type 23 lose their last character after the quotes are cleared.
					if (tuple.Item1.Type == 23)
					{
						text2  = text2.Substring(0, text2.Length - 1);
					}
				}
				this.SearchCriteria.Add(new CriteriaInfo(text2, tuple.Item2, text));
			}
		}

		private QuickInfoPromptType       GetKeywordPromptType(SqlSyntaxSchema syntaxSchema, int tokenType)
		{
			// FunctionParamList is returned for token types 52, 47 and 48, for anything the schema
			// lists as a function, and for configuration-option tokens. Every other keyword gets
			// NoPrompt.
			if (tokenType != 52 && tokenType != 47 && tokenType != 48 && !syntaxSchema.IsFunction(tokenType, true) && !syntaxSchema.GetTokenCategories(tokenType, null).HasFlag(TokenCategory.ConfigurationOption))
			{
				return QuickInfoPromptType.NoPrompt;
			}
			return QuickInfoPromptType.FunctionParamList;
		}

		public int                        ActiveNamePartIndex
		{
			get
			{
				return this.activeNamePartIndex;
			}
			private set
			{
				this.activeNamePartIndex  = value;
			}
		}

		public bool                       PossibleFunction
		{
			get
			{
				return this.possibleFunction;
			}
			private set
			{
				this.possibleFunction  = value;
			}
		}

		public QuickInfoPromptType        Type
		{
			get
			{
				return this.type;
			}
			private set
			{
				this.type  = value;
			}
		}
	}
}

/*
 * Quick-info context built from a look-ahead identifier state. The caret part, at FilterIndex,
 * supplies the span and the active part index, and every remaining part becomes a search
 * criterion. Without a caret part, the context keeps its defaults.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	internal class QuickInfoContext : SyntaxContext, IQuickInfoContext
	{
		public QuickInfoContext(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter, Point position)
			:base(null, position)
		{
			InitContext(identifierState, syntaxSchema, nameConverter);
		}

		private void InitContext(LookAheadComplexIdentifierState identifierState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
		{
		  if (!identifierState.IsFilterExists)
			return;

          var tokens = identifierState.Tokens;
          var filter = tokens[identifierState.FilterIndex].Item1;
          var lastToken = identifierState.LastToken;
		  type = QuickInfoPromptType.Table;

		  // A trailing asterisk is removed from the state's own list, which Tokens returns
		  // directly, so it never becomes a criterion. The prompt type is StarAfterDot when the
		  // caret was on the asterisk, Table when other parts remain, and None otherwise.
		  if (lastToken != null && syntaxSchema.IsAsterisk(lastToken))
		  {
			  tokens.RemoveAt(tokens.Count - 1);

			  if (ReferenceEquals(filter, lastToken))
				  type = QuickInfoPromptType.StarAfterDot;
			  else
				  type = tokens.Count > 0 ? QuickInfoPromptType.Table : QuickInfoPromptType.None;
		  }

		  // filter was read before the removal, so the span can still cover the asterisk.
		  DisplayStart = Start = filter.Start;
		  End = filter.End;
		  activePart = identifierState.FilterIndex;
		  PossibleFunction = identifierState.PossibleFunction;
		  foreach (var token in tokens)
		  {
			  var tokenText = nameConverter.ClearQuotes(token.Item1.Text);
              // Type 19 parts lose their last character here, as they do in the highlight state.
              if (token.Item1.Type == 19)
              { 
                  tokenText = tokenText.Substring(0, tokenText.Length - 1);
              }
			  SearchCriteria.Add(new CriteriaInfo(tokenText, token.Item2));
		  }
	  }

		private int activePart;
		private QuickInfoPromptType type;

		public int ActiveNamePartIndex
		{
			get { return activePart; }
		}

		public bool PossibleFunction { get; private set; }


		public QuickInfoPromptType Type
		{
			get { return type; }
		}
	}
}

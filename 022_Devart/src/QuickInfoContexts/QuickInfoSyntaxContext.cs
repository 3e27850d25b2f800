/*
 * Builds a quick-info context from a parsed, possibly dotted, identifier. The constructor passes
 * the identifier, schema and name converter straight to the initializer. The initializer turns the
 * identifier's tokens into unquoted name parts in SearchCriteria. It also sets the text span to
 * the filter token and picks the prompt type from a trailing asterisk.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using LookAheadComplexIdentifierState = Devart.SytaTor.ZalbeLia.LookAheadComplexIdentifierState;

namespace QuickInfoContexts
{
	internal class QuickInfoSyntaxContext : SyntaxContext, IQuickInfoContext
	{
		#region Private fields

		private int activeNamePartIndex;
		private QuickInfoPromptType type;

		#endregion

		#region Constructor

		public QuickInfoSyntaxContext(
			LookAheadComplexIdentifierState identifier, 
			SqlSyntaxSchema syntaxSchema,
			ISchemaObjectNameConverter nameConverter,
			Point location)
			: base(null, location)
		{
			InitializeQuickInfoContext(identifier, syntaxSchema, nameConverter);
		}

		#endregion

		#region Private methods

		void InitializeQuickInfoContext(LookAheadComplexIdentifierState identifier, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
		{
			// Without a filter the context keeps no search criteria, a zero index and the default
			// prompt type.
			if (!identifier.IsFilterExists)
				return;

			IList<IToken> filterTokens = identifier.Tokens;
			IToken filterToken = filterTokens[identifier.FilterIndex];
			IToken lastToken = filterTokens[filterTokens.Count - 1];
			string nameWithoutQuotes;

			type = QuickInfoPromptType.Short;
			// The asterisk is removed before the loop so it never becomes a search name part; if
			// the filter token itself was the asterisk, the full prompt is used.
			if (schema.IsAsterisk(lastToken))
			{
				filterTokens.Remove(lastToken);
				if (filterToken == lastToken)
					type = QuickInfoPromptType.Full;
				else type = filterTokens.Count > 0 ? QuickInfoPromptType.Short : QuickInfoPromptType.Databases;
			}

			// Only the filter token's span is marked, not the whole identifier.
			DisplayStart = Start = filterToken.Start;
			End = filterToken.End;
			activeNamePartIndex = identifier.FilterIndex;

			foreach (IToken token in filterTokens)
			{
				nameWithoutQuotes = nameConverter.ClearQuotes(token.Text);
				// Type 19 tokens lose their final character after quotes are cleared.
				if (token.Type == 19)
					nameWithoutQuotes = nameWithoutQuotes.Substring(0, nameWithoutQuotes.Length - 1);
				SearchCriteria.Add(nameWithoutQuotes);
			}
		}

		#endregion

		#region Properties

		public int ActiveNamePartIndex
		{
			get { return activeNamePartIndex; }
		}

		public QuickInfoPromptType Type
		{
			get { return type; }
		}

		#endregion
	}
}

/*
 * Builds the quick-info context for a qualified name: it picks the name part at the filter index,
 * sets the context span to that token, and turns each name part into a search criterion. A
 * trailing asterisk is dropped and sets the prompt type to Next, Current or None. Clone copies the
 * index, prompt type and function flag into a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace FoDi
{
	internal class QuickInfoContext : SyntaxContext, IQuickInfoContext
	{
		const int NameWithEqualsToken = 22;

		int m_activeNamePartIndex;
		QuickInfoPromptType m_quickInfoKind;
		bool m_possibleFunction;

		public QuickInfoContext(LookAheadComplexIdentifierState state,
			SqlSyntaxSchema schema, ISchemaObjectNameConverter converter, Point caret)
			: base(null, caret)
		{
			InitializeMembers(state, schema, converter);
		}

		public QuickInfoContext() : base(null, new Point())
		{
		}

		private void InitializeMembers(LookAheadComplexIdentifierState state, SqlSyntaxSchema schema,
			ISchemaObjectNameConverter converter)
		{
			// Without a filter or tokens the prompt type keeps its default and no criteria are
			// added.
			if (!state.IsFilterExists || state.Tokens.Count == 0)
				return;

			var tokens = state.Tokens;
			int lastTokenIndex = tokens.Count - 1;
			// Clamps the filter index to the last token. Example: three tokens with FilterIndex 5
			// select token 2.
			int tokenIndex = (state.FilterIndex > lastTokenIndex) ? lastTokenIndex : state.FilterIndex;
			IToken token = tokens[tokenIndex].Item1;
			IToken lastToken = state.LastToken;
			m_quickInfoKind = QuickInfoPromptType.Current;
			
			if (lastToken != null && schema.IsAsterisk(lastToken))
			{
				// Drops the trailing asterisk so it never becomes a search criterion.
				tokens.RemoveAt(lastTokenIndex);

				// Reference comparison: the prompt targets the next part only when the selected
				// token is the asterisk itself.
				if ((object) token == (object) lastToken)
					m_quickInfoKind = QuickInfoPromptType.Next;
				else
					m_quickInfoKind = tokens.Count > 0 ? QuickInfoPromptType.Current : QuickInfoPromptType.None;
			}

			// The span still uses the selected token, even when that token was the removed
			// asterisk.
			DisplayStart = Start = token.Start;
			End = token.End;
			// Stores the unclamped FilterIndex, which can exceed the last token index.
			m_activeNamePartIndex = state.FilterIndex;
			this.PossibleFunction = state.PossibleFunction;
			foreach (Tuple<IToken, MemberModifier> tuple in tokens)
			{
				string name = converter.ClearQuotes(((ICodeToken)tuple.Item1).Text);
                // Tokens of this type lose their last character after quote removal.
                if (((ICodeToken)tuple.Item1).Type == NameWithEqualsToken)
					name = name.Substring(0, name.Length - 1);

				SearchCriteria.Add(new CriteriaInfo(name, tuple.Item2));
			}
		}

		#region Properties

		public int ActiveNamePartIndex { get { return m_activeNamePartIndex; } }
		
		public bool PossibleFunction
		{
			get { return m_possibleFunction; }
			private set { m_possibleFunction = value; }
		}
		
		public QuickInfoPromptType Type { get { return m_quickInfoKind; } }
		
		#endregion

		protected override void CopyTo(SyntaxContext newContext)
		{
			base.CopyTo(newContext);

			QuickInfoContext context = (QuickInfoContext)newContext;
			context.m_activeNamePartIndex = m_activeNamePartIndex;
			context.m_quickInfoKind = m_quickInfoKind;
			context.PossibleFunction = PossibleFunction;
		}

		public override object Clone()
		{
			QuickInfoContext context = new QuickInfoContext();
			CopyTo(context);
			return context;
		}
    }
}

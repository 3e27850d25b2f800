/*
 * Context-detector state that remembers the token under the caret when it is an identifier-like
 * token, a non-reserved keyword, or any token while a nested token manager is active. Update first
 * walks the AdoTokenManager tree by token type, then checks the caret position and the token type.
 * The captured Token and Text are read afterwards, and GetHighlightItems collects highlights from
 * the active manager and all its descendants.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace FoDi
{
	internal class IconState : IContextDetectorState
	{
		/// <summary>
		/// Lexer token type numbers compared against ICodeToken.Type.
		/// </summary>
		private const int IdentifierToken = 15;
		private const int QuotedIdentifierToken = 18;
		private const int VariableToken = 20;
		private const int ParameterToken = 21;
		private const int NameWithEqualsToken = 22;
		private const int OtherIdentifierToken = 27;

		private SqlSyntaxSchema m_schema;
		private AdoTokenManager m_manager;
		/// <summary>
		/// Manager matched by the latest tokens; null until a token type finds an inner manager.
		/// </summary>
		private AdoTokenManager m_activeManager;
		private bool m_quoted;
		private IToken m_pureToken;
		private string m_text;

		public IconState(ISyntaxSchema schema, AdoTokenManager manager)
		{
			// A schema of any other type makes this cast throw.
			m_schema = (SqlSyntaxSchema) schema;
			m_manager = manager;
		}

		#region Properties

		public IToken Token
		{
			get { return m_pureToken; }
			private set { m_pureToken = value; }
		}
		
		public string Text 
		{ 
			get
			{
				return m_text;
			}
			private set
			{
				m_text = value;
			}
		}

		public bool IsQuoted { get { return m_quoted; } }

		#endregion
		#region Methods

		public IList<HighlightItem> GetHighlightItems()
		{
			// Stays null, and is returned as null, when there is no active manager or no
			// highlights anywhere in its subtree.
			List<HighlightItem> items = null;
			
			if (m_activeManager != null)
				AddHighlightItems(ref items, m_activeManager);

			return items;
		}

		/// <summary>
		/// Appends this manager's highlights, then recurses into each child depth first; the list
		/// is created only for the first non-empty set.
		/// </summary>
		private void AddHighlightItems(ref List<HighlightItem> items, 
			AdoTokenManager manager)
		{
			if (manager.Highlights.Count > 0)
			{
				if (items == null)
					items = new List<HighlightItem>();

				items.AddRange(manager.Highlights);
			}

			if (manager.Children == null)
				return;
			
			foreach(AdoTokenManager tokenManager in manager.Children)
				AddHighlightItems(ref items, tokenManager);
		}

	    #endregion

        #region IContextDetectorState Members

        public bool Update(IToken token, RelativePosition position, Devart.SytaTor.LanguageService.SqlSyntaxSchema schema)
        {
            // The manager tree is advanced before the position check, so every token passed in
            // updates it, even ones this state ignores.
            this.UpdateInternal(token);
            
            if (IsAcceptablePosition(position))
            {
                // Also sets m_quoted, which is true only for a quoted identifier.
                if (IsReturnTokenType(((ICodeToken)token).Type, out m_quoted) ||
                    IsKeywordId(token, m_schema) || m_activeManager != null)
                {
                    Token = token;
                    Text = ((ICodeToken)token).Text;
                    // Returns false after capturing; true comes back only for positions that are
                    // neither on the token nor before it.
                    return false;
                }

                if (((ICodeToken)token).Type == NameWithEqualsToken)
                {
                    Token = token;
                    // Drops the final character of the token text before storing it.
                    Text = ((ICodeToken)token).Text.Substring(0, ((ICodeToken)token).Text.Length - 1);
                    return false;
                }
            }
            else if(position == RelativePosition.BeforeToken)
            {
                // Before the token nothing is captured, yet false is still returned.
                return false;
            }
            return true;
        }

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool IsAcceptablePosition(RelativePosition position)
		{
			return position == RelativePosition.OnTokenStart || position == RelativePosition.OnToken || position == RelativePosition.OnTokenEnd;
		}

        private bool IsReturnTokenType(int type, out bool quoted)
        {
            quoted = false;
            switch (type)
            {
                case IdentifierToken:
                case VariableToken:
                case ParameterToken:
                case OtherIdentifierToken:
                    return true;
                case QuotedIdentifierToken:
                    quoted = true;
                    return true;
            }
            return false;
        }

        private bool IsKeywordId(IToken token, SqlSyntaxSchema schema)
		{
			return schema.IsKeyword(((ICodeToken)token).Type) && !schema.IsReserved(((ICodeToken)token).Type);
		}

		/// <summary>
		/// Descends from the active manager into the inner manager for this token type; if none
		/// matches, the search restarts from the root manager, and the active manager ends up null
		/// when neither matches.
		/// </summary>
		private void UpdateInternal(IToken token)
		{
			if (m_manager != null)
			{
				if (m_activeManager != null)
					m_activeManager = m_activeManager.FindInnerManager(((ICodeToken)token).Type);
				
				if (m_activeManager == null)
					m_activeManager = m_manager.FindInnerManager(((ICodeToken)token).Type);
			}
		}

        #endregion
	}
}

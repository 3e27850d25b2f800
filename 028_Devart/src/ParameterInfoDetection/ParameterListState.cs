/*
 * Finds the name of a called routine in a token stream and counts the commas that follow it.
 * Tokens are fed to a MemberAccessState until it blocks on a token or whitespace ends the name,
 * and the name tokens and an anchor point are then saved. RootContextState drives this through
 * Update and UpdateOnWhitespace, and SqlServerParameterInfoContextHelper reads FoundTokens,
 * AnchorPoint and CommaCount.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Antlr.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;

using MemberAccessDetection;

namespace ParameterInfoDetection
{
	internal class ParameterListState : IContextDetectorState
	{
		private bool isNameFound;
		private SqlSyntaxSchema syntaxSchema;
		private MemberAccessState complexIdentifierState;
		/// <summary>
		/// Set only when whitespace ended the name, and cleared after the next token, so only a dot
		/// directly after that whitespace reopens the name.
		/// </summary>
		private bool isWhiteSpaceToken;
		private IList<Tuple<IToken, MemberModifier>> identifierParts;
		private int parameterNumber;
		private Point cutOffsetAfterName;

		public ParameterListState(SqlSyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
			this.identifierParts = new List<Tuple<IToken, MemberModifier>>();
			this.complexIdentifierState = new MemberAccessState(syntaxSchema);
		}

		public IList<Tuple<IToken, MemberModifier>> FoundTokens
		{
			get
			{
				return this.identifierParts;
			}
		}

		public int CommaCount
		{
			get
			{
				return this.parameterNumber;
			}
		}

		public Point AnchorPoint
		{
			get
			{
				return this.cutOffsetAfterName;
			}
		}

		private bool IsTerminalToken(IToken token, RelativePosition tokenPosition)
		{
			// An Outside position or EOF ends the scan; Update then returns false.
			return (tokenPosition == RelativePosition.Outside || ((ICodeToken)token).Type == Token.EOF);
		}

		private void SetNameFound(IToken token, bool isWhitespace)
		{
			// The found name is the list returned by the member-access state's Tokens.
			this.identifierParts = this.complexIdentifierState.Tokens;
			this.cutOffsetAfterName = token.Start;
			// When whitespace ends the name, the anchor is one step right along X from the
			// whitespace start; when a rejected token ends it, the anchor is that token's start.
			if (isWhitespace)
				this.cutOffsetAfterName += new Size(1, 0);
			this.isNameFound = true;
		}

		private void ResetNameFound()
		{
			this.identifierParts = new List<Tuple<IToken, MemberModifier>>();
			this.cutOffsetAfterName = Point.Empty;
			this.isNameFound = false;
		}

		public bool Update(IToken token, RelativePosition tokenPosition, SqlSyntaxSchema syntaxSchema)
		{
			if (this.IsTerminalToken(token, tokenPosition))
			{
				return false;
			}
			// A dot after a whitespace-ended name means the name goes on, as in "dbo .p". The
			// found name is dropped and scanning resumes, while the member-access state keeps its
			// tokens.
			if (this.isWhiteSpaceToken && this.syntaxSchema.IsDot(((ICodeToken)token).Type))
			{
				this.ResetNameFound();
			}
			if (!this.isNameFound)
			{
				// The name ends only when the member-access state rejects the token and reports
				// its start as blocked; any other rejection keeps scanning.
				if (!this.complexIdentifierState.Update(token, tokenPosition, syntaxSchema) 
					&& this.complexIdentifierState.IsStartBlocked)
				{
					this.SetNameFound(token, false);
				}
			}
			else if (this.syntaxSchema.IsComma(((ICodeToken)token).Type))
			{
				// Each comma after the name raises the count, so "p 1, 2," gives 2.
				this.parameterNumber++;
			}
			this.isWhiteSpaceToken = false;
			return true;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition tokenPosition)
		{
			// Terminal whitespace and whitespace after the position of interest are ignored.
			if (this.IsTerminalToken(token, tokenPosition) || tokenPosition == RelativePosition.After)
				return;

			// Whitespace closes the name only once a name token has been collected and the
			// member-access state is not waiting for an identifier.
			if (!this.isNameFound && !this.complexIdentifierState.WaitForIdentifier
				&& this.complexIdentifierState.Tokens.Count > 0)
			{
				this.SetNameFound(token, true);
				this.isWhiteSpaceToken = true;
			}
		}
	}
}

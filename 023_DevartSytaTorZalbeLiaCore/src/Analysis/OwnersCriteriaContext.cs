/*
 * Builds a context for an owner-qualified asterisk, such as a prefix followed by a trailing "*".
 * When the scan has a filter and ends in an asterisk, every part before it becomes a search
 * criterion with its quotes cleared, and the span starts at the first part. Otherwise the context
 * keeps AllowedType 0 and adds no criteria.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class OwnersCriteriaContext : SyntaxContext, ISmartTagContext, ISyntaxContext
	{
		private int                     allowedType;

		public                          OwnersCriteriaContext(ComplexIdentifierStateBase state, Point position, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter) : base(null, position)
		{
			this.ParseTokens(state, syntaxSchema, nameConverter);
		}

		public int                      AllowedType
		{
			get
			{
				return this.allowedType;
			}
			private set
			{
				this.allowedType = value;
			}
		}

		private void                    ParseTokens(ComplexIdentifierStateBase state, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
		{
			IReadOnlyList<Tuple<IToken, MemberModifier>> tokens  = state.Tokens;
			if (state.IsFilterExists && syntaxSchema.IsAsterisk(state.LastToken))
			{
				// The asterisk itself is not added as a criterion.
				this.AllowedType  = 1;
				for (int i  = 0; i < tokens.Count - 1; i++)
				{
					this.SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2, null));
				}
				// Only Start is set; End is left to the base context.
				this.Start  = tokens[0].Item1.Start;
			}
		}
	}
}

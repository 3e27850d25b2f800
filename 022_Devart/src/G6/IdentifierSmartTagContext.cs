/*
 * Builds a smart-tag context only for a dotted identifier that has a filter and ends in an
 * asterisk; otherwise the context stays empty with AllowedType 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using ComplexIdentifierStateBase = Devart.SytaTor.ZalbeLia.ComplexIdentifierStateBase;
namespace G6
{
	internal class IdentifierSmartTagContext : SyntaxContext, ISmartTagContext, ISyntaxContext, ICloneable
	{
		public IdentifierSmartTagContext(ComplexIdentifierStateBase state, Point position, SqlSyntaxSchema schema, ISchemaObjectNameConverter converter) : base(null, position)
		{
			this.Initialize(state, schema, converter);
		}

		public int AllowedType
		{
			get
			{
				return this.allowedType;
			}
		}

		private void Initialize(ComplexIdentifierStateBase state, SqlSyntaxSchema schema, ISchemaObjectNameConverter converter)
		{
			IList<IToken> tokens = state.Tokens;
			// For parts a, b, *, the criteria become a and b, AllowedType becomes 1, and Start
			// moves to the start of the first part.
			if (state.IsFilterExists && schema.IsAsterisk(tokens[tokens.Count - 1]))
			{
				this.allowedType = 1;
				for (int i = 0; i < tokens.Count - 1; i++)
				{
					base.SearchCriteria.Add(converter.ClearQuotes(tokens[i].Text));
				}
				// The span start is set to the first part, so it covers the whole name including
				// its qualifiers.
				base.Start = tokens[0].Start;
			}
		}

		private int allowedType;
	}
}

/*
 * Smart-tag context that is filled only when the state reports a filter and its last token is an
 * asterisk. In that case AllowedType becomes 1, the parts before the asterisk become search
 * criteria, and the span starts at the first part. Otherwise AllowedType stays 0 and no criteria
 * are added.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia
{
	internal class SmartTagContext : SyntaxContext, ISmartTagContext
	{
		private int state;

		public SmartTagContext(ComplexIdentifierStateBase identifierState, Point position, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
			:base(null, position)
		{
			InitContext(identifierState, syntaxSchema, nameConverter);
		}

		public int AllowedType
		{
			get { return state; }
		}

		private void InitContext(ComplexIdentifierStateBase identifierState, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
		{
			var tokens = identifierState.Tokens;
			if (identifierState.IsFilterExists && syntaxSchema.IsAsterisk(identifierState.LastToken))
			{
				state = 1;
				for (int i = 0; i < tokens.Count - 1; ++i)
				{
					SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2));
				}
				Start = tokens[0].Item1.Start;
			}
		}
	}
}

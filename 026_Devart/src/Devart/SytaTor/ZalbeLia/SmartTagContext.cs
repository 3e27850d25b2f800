/*
 * Builds the smart-tag context, which applies only when a filter exists and the last name part is
 * an asterisk. In that case AllowedType becomes 1, the parts before the asterisk become search
 * criteria (a.b.* gives a and b), and Start moves to the first part. In any other case AllowedType
 * stays 0 and no criteria are added.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
    internal class SmartTagContext : SyntaxContext, ISmartTagContext
    {
        private int allowedType;

        public SmartTagContext(ComplexIdentifierStateBase identifierState, Point position, SqlSyntaxSchema syntaxSchema, ISchemaObjectNameConverter nameConverter)
            : base(null, position)
        {
            ConstructApproximately(identifierState, syntaxSchema, nameConverter);
        }

        public int AllowedType
        {
            get { return allowedType; }
        }

        private void ConstructApproximately(ComplexIdentifierStateBase identifierState, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
        {
            var tokens = identifierState.Tokens;
            if (identifierState.IsFilterExists && schema.IsAsterisk(identifierState.LastToken))
            {
                allowedType = 1;
                for (int i = 0; i < tokens.Count - 1; i++)
                    SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken)tokens[i].Item1).Text), tokens[i].Item2));

                Start = tokens[0].Item1.Start;
            }
        }
    }
}

/*
 * Builds a smart-tag context from the tokens of a dotted identifier. It fills the context only
 * when a filter is active and the identifier ends in an asterisk; otherwise the context stays as
 * the base constructor left it.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
    internal class FullNameSmartTagContext : SyntaxContext, ISmartTagContext
    {
        private int allowedType;

        public FullNameSmartTagContext(ComplexIdentifierStateBase state, Point location, SqlSyntaxSchema schema, 
            ISchemaObjectNameConverter nameConverter) 
            : base(null, location)
        {
            InitializeContextWithGuid(state, schema, nameConverter);
        }

        public int AllowedType
        {
            get { return allowedType; }
            private set { allowedType = value; }
        }

        private void InitializeContextWithGuid(ComplexIdentifierStateBase state, SqlSyntaxSchema schema, ISchemaObjectNameConverter nameConverter)
        {
            var tokens = state.Tokens;
            // If either condition fails, AllowedType keeps its default of 0 and no search criteria
            // are added.
            if (state.IsFilterExists && schema.IsAsterisk(state.LastToken))
            {
                AllowedType = 1;
                // The loop stops before the last token, so the asterisk itself never becomes a
                // criterion. For example, a.b.* yields the criteria a and b, with quotes stripped.
                for (int i = 0; i < tokens.Count - 1; i++)
                {
                    SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2, null));
                }
                // The context is moved to begin at the first token, so it covers the whole dotted
                // name and not only the asterisk.
                Start = tokens[0].Item1.Start;
            }
        }
    }
}

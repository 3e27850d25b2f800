/*
 * Describes a parameter-info prompt for a call. The constructor unquotes each identifier token and
 * adds it to the search criteria with its modifier, and it stores the prompt range and the index
 * of the current parameter. Clone creates an empty instance and fills it through the CopyTo chain,
 * which adds currentParameterIndex to the base fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.DeclarationRepository;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoContext : SyntaxContext, IParameterInfoContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ParameterInfoContext()
            : base(null, Point.Empty)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParameterInfoContext(IList<Tuple<IToken, MemberModifier>> tokens, Point contextStart, Point contextEnd, Point detectPosition, int parameterIndex, ISchemaObjectNameConverter nameConverter)

            : base(null, detectPosition)
        {
            Start = contextStart;
            End = contextEnd;
            currentParameterIndex = parameterIndex;

            // Reads tokens[0], so the list must hold at least one token; an empty list throws.
            DisplayStart = tokens[0].Item1.Start;

            foreach (Tuple<IToken, MemberModifier> item in tokens)
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(item.Item1.Text), item.Item2));
        }

        int currentParameterIndex;
        public int CurrentParameterIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return currentParameterIndex; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyTo(SyntaxContext syntaxContext)
        {
            base.CopyTo(syntaxContext);

            ((ParameterInfoContext)syntaxContext).currentParameterIndex = currentParameterIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Object Clone()
        {
            ParameterInfoContext result = new ParameterInfoContext();
            CopyTo(result);
            return result;
        }
    }
}

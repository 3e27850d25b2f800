/*
 * A syntax context for parameter info, built either from a parsed call-stack item or from the
 * tokens of a call written without parentheses. Both constructors record where the display begins,
 * the argument range and the current parameter index. Both also add one search criterion per name
 * token, with quotes cleared. Only the call-stack constructor fills in the commas, nested call
 * ranges, insert column names and whether the call is an insert or a routine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
    public class ParameterInfoContext : SyntaxContext, ISyntaxContext
    {
        public ParameterInfoContext(CallStackItem item, Point relativePoint, ISchemaObjectNameConverter nameConverter)
            : this(relativePoint)
        {
            var currentState = item.IdentifierState.LastState;

            // The display starts at the first name token; with no tokens it falls back to the
            // default point (0,0).
            DisplayStart = currentState.Tokens.FirstOrDefault()?.Item1.Start ?? default;
            CurrentParameterIndex = item.ParameterIndex;
            HasParameterDefinition = item.HasParameterDefinition;
            // Start is the end of the opening token and End is the start of the closing one, so
            // the range excludes the brackets. A missing token collapses that bound to the caret
            // point.
            End = item.EndToken?.Start ?? relativePoint;
            Start = item.StartToken?.End ?? relativePoint;

            CommaLocations = item.Commas;
            InnerCallStackItemRanges = item.InnerCallStackItemRanges;

            InfoType = item.IsInsert ? ParameterInfoType.InsertValues : ParameterInfoType.RoutineParameters;
            // ColumnNames stays null unless the insert lists at least one column.
            if (item.InsertColumnNames?.Count > 0)
            {
                ColumnNames = item.InsertColumnNames;
            }

            foreach (var t in currentState.Tokens)
            {
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(t.Item1.Text), t.Item2, null));
            }
        }

        /// <summary>
        /// A call without parentheses (EXEC p ...): the routine's name tokens, its arguments from start to end.
        /// </summary>
        public ParameterInfoContext(IReadOnlyList<Tuple<IToken, MemberModifier>> tokens, Point start, Point end, Point relativePoint, int parameterIndex, ISchemaObjectNameConverter nameConverter)
            : this(relativePoint)
        {
            // Requires at least one token; an empty list throws here.
            DisplayStart = tokens[0].Item1.Start;
            Start = start;
            End = end;
            CurrentParameterIndex = parameterIndex;
            foreach (var t in tokens)
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(t.Item1.Text), t.Item2, null));
        }

        /// <summary>
        /// Passes null as the base's first argument and sets nothing else, so the caller fills in
        /// the properties.
        /// </summary>
        protected ParameterInfoContext(Point relativePoint)
            : base(null, relativePoint)
        {
        }

        public int CurrentParameterIndex { get; protected set; }

        public bool HasParameterDefinition { get; protected set; }

        public IList<Point> CommaLocations { get; protected set; }

        public IList<TextSpan> InnerCallStackItemRanges { get; private set; }

        public ParameterInfoType InfoType { get; private set; }

        public IList<string> ColumnNames { get; private set; }
    }
}

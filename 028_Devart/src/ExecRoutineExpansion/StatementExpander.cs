/*
 * Customises routine-call expansion for EXEC statements. It creates ExecRoutineCallDescriptor
 * instances for call spans and attaches a RoutineSearchCodeContext to the inherited search
 * parameters. It resolves a synonym found by the search to the declaration it refers to, and it
 * cuts a routine's body out of its CREATE text by looking up fixed positions in a supplied offset
 * table.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace ExecRoutineExpansion
{
    internal class StatementExpander: Devart.SytaTor.ZalbeLia.StatementExpander
    {
        /// <summary>
        /// Indexes into the mapFromSqlToCodeEditor array read by GetBodyText: one start/end pair
        /// for functions and one for procedures.
        /// </summary>
        private const int FunctionBodyStart = 12;
        private const int FunctionBodyEnd = 13;
        private const int ProcedureBodyStart = 20;
        private const int ProcedureBodyEnd = 21;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatementExpander(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor env, IDbLanguageService service)
            : base(container, host, env, service)
        { }

        protected override string StatementName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "EXEC";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override RoutineCallDescriptor CreateRoutineCallDescriptor(ISchemaObjectNameConverter converter, TextSpan span)
        {
            return new ExecRoutines.ExecRoutineCallDescriptor(converter, span);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor callDescriptor)
        {
            SearchStrategyParameters parameters = base.CreateRoutineSearchParams(callDescriptor);
            parameters.CodeContext = new tYPgljpOwGJlQw98Cv.RoutineSearchCodeContext();
            return parameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> result)
        {
            // Only the first search result is examined; if it is a synonym reference, the
            // declaration it refers to is returned instead of the synonym.
            IDeclarationReference declarationReference = result.Result[0] as IDeclarationReference;
            if (declarationReference == null || declarationReference.Type != DeclarationType.Synonym)
            {
                return base.GetRoutineDeclaration(result);
            }
            return declarationReference.ReferencedDeclaration;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetBodyText(BitSet meta, string createSql, int[] mapFromSqlToCodeEditor) 
        {
            int start = -1, end = -1;
            // Any other declaration type leaves start and end at -1, so the method returns null.
            if (meta == DeclarationType.Function) 
            {
                start = FunctionBodyStart;
                end = FunctionBodyEnd;
            }
            else if (meta == DeclarationType.Procedure) 
            {
                start = ProcedureBodyStart;
                end = ProcedureBodyEnd;
            }
            string result = null;
            if (start > -1 && end > -1) 
            {
                // Example: for a procedure, map entries 20 and 21 give the offsets; if they were
                // 40 and 95, the result is the 55 characters of createSql starting at 40.
                int startOffset = mapFromSqlToCodeEditor[start];
                int endOffset = mapFromSqlToCodeEditor[end];
                result = createSql.Substring(startOffset, endOffset - startOffset);
            }
            return result;
        }
    }
}

using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    /// <summary>
    /// Call-stack state whose stack items follow the SQL Server identifier rules.
    /// </summary>
    internal class SqlServerCallStackState : CallStackState
    {
        #region Constructors

        public SqlServerCallStackState(SqlSyntaxSchema syntaxSchema)
            : base(syntaxSchema)
        {
        }

        #endregion

        #region Methods

#if SQLSERVER_IDENTIFIER_STATE // SqlServerComplexIdentifierState is of 025/026's version (left out); the core's identifier state is used
        protected override ComplexIdentifierState CreateStackItem()
        {
            return new SqlServerComplexIdentifierState(this.syntaxSchema);
        }
#endif

        #endregion
    }

    internal class SqlServerParameterInfoContextHelper : ParameterInfoContextHelper
    {
        #region Constructors

        public SqlServerParameterInfoContextHelper(IIocContainer container)
            : base(container)
        {
        }

        #endregion

        #region Methods

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            return new ParameterInfoDetectorState((SqlSyntaxSchema)syntaxSchema);
        }

        /// <summary>
        /// Procedure calls get their context built here. Everything else goes to the base helper
        /// with the function call stack in place of the detector state.
        /// </summary>
        protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
        {
            ParameterInfoDetectorState paramState = (ParameterInfoDetectorState)state;
            if (paramState.IsProcCall)
            {
                ParameterInfoContext context = null;
                // With no procedure name collected, as right after EXEC, context stays null and
                // cutOffset stays invalid.
                cutOffset = PointExtensions.InvalidPoint;

                ProcedureState procState = paramState.ProcedureState;
                if (procState.Tokens.Count > 0)
                {
                    Point start = paramState.ProcedureState.Start;
                    int paramIndex = paramState.ProcedureState.ParameterIndex;
                    context = new ParameterInfoContext(procState.Tokens, start, relativePoint, relativePoint, paramIndex, this.nameConverter);
                    // The text is cut back to where the context starts displaying.
                    cutOffset = context.DisplayStart;
                }

                return context;
            }
            else
                return base.CreateSyntaxContext(paramState.FunctionState, relativePoint, out cutOffset);
        }

        #endregion
    }
}

/*
 * Builds parameter info contexts from a ParameterInfoState. In execute mode they come from its
 * a945 state; otherwise the call-stack state goes to the base helper. CreateSyntaxContext casts
 * its state back to ParameterInfoState, so it works only with states made by CreateState.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;
    using System.Drawing;

    internal sealed class SqlServerParameterInfoContextHelper : ParameterInfoContextHelper
    {
        public SqlServerParameterInfoContextHelper(IIocContainer container, IZalbeLiaController controller) : base(container, controller)
        {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            return new ParameterInfoState((SqlSyntaxSchema) syntaxSchema);
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point cursorPosition, out Point point, bool forceUpdate = false)
        {
            ParameterInfoState parameterState = (ParameterInfoState) state;
            if (parameterState.IsExecuteMode())
            {
                ParameterInfoContext syntaxContext = null;
                point = PointExtensions.InvalidPoint;
                a945 executeState = parameterState.GetExecuteState();
                // When R947 returns no items, the result is null and point stays InvalidPoint.
                if (executeState.R947().Count > 0)
                {
                    Point start = parameterState.GetExecuteState().l94G();
                    int parameterIndex = parameterState.GetExecuteState().Y94W();
                    // The a945 state supplies the start point and the parameter index, the cursor
                    // fills both position arguments, and point takes the new context's
                    // DisplayStart.
                    syntaxContext = new ParameterInfoContext(executeState.R947(), start, cursorPosition, cursorPosition, parameterIndex, base.nameConverter);
                    point = syntaxContext.DisplayStart;
                }
                return syntaxContext;
            }
            // The base receives the inner call-stack state, not this wrapper.
            return base.CreateSyntaxContext(parameterState.GetCallStackState(), cursorPosition, out point, forceUpdate);
        }
    }
}

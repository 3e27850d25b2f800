/*
 * Creates parameter-info contexts for SQL text. CreateState wraps the syntax schema in a
 * ContextDetectorState, and CreateSyntaxContext expects that same state type back. When the state
 * holds a parameter-info source, it builds the context from that source; otherwise the base
 * detector handles the wrapped base state.
 */
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;

namespace ParameterInfoHelpers
{
	internal sealed class ParameterInfoContextDetector : ParameterInfoContextHelper
	{
		
		public ParameterInfoContextDetector(IIocContainer container, IZalbeLiaController controller)
			: base(container, controller)
		{
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			// The schema must be a SqlSyntaxSchema; any other type makes the cast throw
			// InvalidCastException.
			return new ContextDetectorState((SqlSyntaxSchema)syntaxSchema);
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point location, out Point newLocation, bool debuggerMode)
		{
			var previousSqlState = (ContextDetectorState)state;

			if (previousSqlState.HasParameterInfoSource())
			{
				ParameterInfoContext ctx = null;
				newLocation = PointExtensions.InvalidPoint;
				ParameterInfoSource source = previousSqlState.GetParameterInfoSource();
				// With no items, the method returns null and newLocation stays at the invalid
				// point; there is no fallback to the base detector.
				if (source.GetItems().Count > 0)
				{
					Point start = previousSqlState.GetParameterInfoSource().GetStartLocation();
					int typeIndex = previousSqlState.GetParameterInfoSource().GetTypeIndex();
					ctx = new ParameterInfoContext(source.GetItems(), start, location, location, typeIndex, nameConverter);
					// The caller receives the context's display start rather than the input
					// location.
					newLocation = ctx.DisplayStart;
				}
				return ctx;
			}

			return base.CreateSyntaxContext(previousSqlState.GetBaseState(), location, out newLocation, debuggerMode);
		}
	}
}

/*
 * Builds parameter-info contexts on top of RootContextState. In parameter mode it builds a
 * ParameterInfoContext from the name tokens, anchor point and comma count found by the parameter
 * detector. In every other mode it hands the call-stack state to the base helper.
 */
using System.Drawing;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;

using ContextDetection;
using ParameterInfoDetection;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlServerParameterInfoContextHelper : ParameterInfoContextHelper
	{
		public SqlServerParameterInfoContextHelper(IZalbeLiaController controller, 			ISchemaObjectNameConverter nameConverter) 			: base(controller, nameConverter)
		{
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			// The cast requires a SqlSyntaxSchema; any other schema type throws
			// InvalidCastException.
			return new RootContextState(((SqlSyntaxSchema)(syntaxSchema)));
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService,			out Point cutOffset, bool cutToOffset) 		{
			RootContextState rootState = ((RootContextState)(state));
			if (rootState.IsParameterMode)
			{
				ParameterInfoContext ctx = null;
				cutOffset = PointExtensions.InvalidPoint;

				ParameterListState parameterState = rootState.ParameterState;
				// With no name tokens found, the method returns null and cutOffset stays
				// InvalidPoint.
				if (parameterState.FoundTokens.Count > 0)
				{
					Point anchorPoint = rootState.ParameterState.AnchorPoint;
					int commaCount = rootState.ParameterState.CommaCount;
					ctx = new ParameterInfoContext(parameterState.FoundTokens, anchorPoint, relativePoint, relativePoint, commaCount, this.nameConverter);
					// The cut offset is the start of the context's display range.
					cutOffset = ctx.DisplayStart;
				}
				return ctx;
			}
			return base.CreateSyntaxContext((IContextDetectorState)rootState.CallStack,
				relativePoint, languageService, out cutOffset, cutToOffset);
		}
	}
}

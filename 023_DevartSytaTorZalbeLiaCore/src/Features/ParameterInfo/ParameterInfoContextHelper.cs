/*
 * Detects parameter-info contexts as the detector walks the script. It builds a CallStackState,
 * and when that state's top call-stack item exists, wraps it in a ParameterInfoContext whose
 * DisplayStart becomes the cut offset.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public class ParameterInfoContextHelper : ContextHelperBase
	{
		public ParameterInfoContextHelper(IIocContainer container) : base(container) { }

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema) => new CallStackState((SqlSyntaxSchema)syntaxSchema);

		protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
		{
			cutOffset = PointExtensions.InvalidPoint;
			var item = ((CallStackState)state).Peek;
			if (item != null)
			{
				var context = new ParameterInfoContext(item, relativePoint, nameConverter);
				cutOffset = context.DisplayStart;
				return context;
			}
			return null;
		}

		public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
		{
			// Any non-null new syntax context counts as a change; otherwise the base decision is
			// made with the syntax side passed as null.
			return newSyntax != null || base.IsContextChanged(null, newCode, status);
		}
	}
}

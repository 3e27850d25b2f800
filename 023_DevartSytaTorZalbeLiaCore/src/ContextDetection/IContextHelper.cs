/*
 * Feature-specific strategy for detection. It builds the scanner state and sees each token through
 * CheckContextSuppressed before the state does. At the end it turns the state into a syntax
 * context and cut offset.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public interface IContextHelper
	{
		bool NeedCutTextToPosition { get; }

		bool GetTokenAfterEnd { get; }

		IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);

		ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd, out Point cutOffset);

		bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status);

		void CheckContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition);
	}
}

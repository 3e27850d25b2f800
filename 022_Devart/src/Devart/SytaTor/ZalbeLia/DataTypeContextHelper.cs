using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// The context helper of the data type completion and snippet features: the word that ends at
	/// the caret (a data type or a snippet shortcut being typed) is the one search criterion of its
	/// syntax context, as the snippet and token helpers of the other versions (025's
	/// CodeSnippetContextHelper) build it. No code context is needed.
	/// </summary>
	internal sealed class DataTypeContextHelper : ContextHelperBase
	{
		public DataTypeContextHelper(IIocContainer container, IZalbeLiaController controller, IZalbeLiaWindowHost host)
			: base(container)
		{
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			return new WordTokenDetectorState(syntaxSchema);
		}

		protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
		{
			// With no word at the caret the criterion is null and the span is empty at the caret.
			IToken token = ((WordTokenDetectorState) state).LastToken;
			cutOffset = relativePoint;
			return token == null
				? new SingleCriteriaSyntaxContext(null, relativePoint, relativePoint)
				: new SingleCriteriaSyntaxContext(token.Text, token.Start, token.End);
		}

		/// <summary>
		/// Always reports a change, so the word is read again on every update.
		/// </summary>
		public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
		{
			return true;
		}
	}
}

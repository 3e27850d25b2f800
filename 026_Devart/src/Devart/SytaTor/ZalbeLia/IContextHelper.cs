using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Responds to the context changes analisys.
	/// </summary>
	public interface IContextHelper
	{
		/// <summary>
		/// Gets the flag which indicates whether to cut text to position while building the syntax context. 
		/// </summary>
		bool NeedCutTextToPosition { get; }

		/// <summary>
		/// Gets a value which indicates whether include statement borders in generated syntax context. 
		/// </summary>
		bool IncludeStatementBorders { get; }

		/// <summary>
		/// Tells whether the token after END should be fetched when the syntax context is built.
		/// </summary>
		bool GetTokenAfterEnd { get; }

		/// <summary>
		/// Determines whether full syntax and code context updates is unnecessary.
		/// </summary>
		/// <param name="position">Current cursor position.</param>
		/// <returns>True if check passed and the rest of update should be skipped.</returns>
		bool PreUpdateCheck(Point position);
		
		/// <summary>
		/// Gets an instance of EntireContext class.
		/// </summary>
		/// <param name="position">Current cursor position.</param>
		/// <param name="environment">An instance of the class implementing <see cref="IZalbeLiaEnvironmentDescriptor"/> interface.</param>
		/// <returns>An instance of the class EntireContext</returns>
		EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment);

		/// <summary>
		/// Determines whether syntax context detection is needed.
		/// </summary>
		/// <param name="position">Current cursor position.</param>
		/// <returns>Whether the syntax context detetion is needed.</returns>
		bool NeedDetectSyntaxContext(TextSpan span, Point position);

		/// <summary>
		/// Resets the detector state to the initial one.
		/// </summary>
		/// <param name="syntaxSchema">Sql schema.</param>
		/// <returns>An instance of the class implementing <see cref="IContextDetectorState"/> interface.</returns>
		IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);

		/// <summary>
		/// Generates a syntax context when called from code.
		/// </summary>
		/// <param name="state">IContextDetectorState</param>
		/// <param name="relativePoint">The cursor position.</param>
		/// <param name="afterEnd">The next token after END.</param>
		/// <param name="service">The object implementing the <see cref="IDbLanguageService"/> interface.</param>
		/// <param name="cutOffset">The position offset.</param>
		/// <param name="cutToOffset">Determines if the text should be cut to the offset.</param>
		/// <returns>An instance of the class implementing <see cref="ISyntaxContext"/> interface.</returns>
		ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd,
			IDbLanguageService service, out Point cutOffset, bool cutToOffset);

		/// <summary>
		/// Determines whether completion manager should spawn code context detection.
		/// </summary>
		/// <param name="newSyntax">The new <see cref="ISyntaxContext"/>.</param>
		/// <returns>Whether ResetCodeContext needed.</returns>
		bool NeedDetectCodeContext(ISyntaxContext newSyntax);

		/// <summary>
		/// Compares a new syntax context with a current one.
		/// </summary>
		/// <param name="newSyntax">The new <see cref="ISyntaxContext"/>.</param>
		/// <param name="newCode">The current <see cref="ICodeContext"/>.</param>
		/// <param name="status">Current <see cref="ContextStatus"/>.</param>
		/// <returns>Whether ResetCodeContext needed.</returns>
		bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status);

		/// <summary>
		/// Checks whether the context must be supressed.
		/// </summary>
		/// <param name="token">Current token.</param>
		/// <param name="previous">Previous token.</param>
		/// <param name="caretPosition">Current position pointer.</param>
		void CheckContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition);

		/// <summary>
		/// Verifies if code context need to be resseted.
		/// </summary>
		bool ResetCodeContext(ISyntaxContext newSyntax);
	}
}

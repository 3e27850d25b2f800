/*
 * Sends the tokens of a context scan to one of two detectors, a parameter-list detector or a
 * call-stack detector, both built on the same syntax schema. The first token decides which one is
 * used. Callers read IsParameterMode to see which detector was chosen, then take ParameterState or
 * CallStack for the result.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;

using CallStackDetection;
using ParameterInfoDetection;

namespace ContextDetection
{
	internal class RootContextState : IContextDetectorState
	{
		private const byte UndecidedMode = 0;
		private const byte ParameterMode = 1;
		private const byte CallStackMode = 2;

		private const int ProcedureCallTokenType = 753;
		private const int ProcedureCallAltTokenType = 755;

		/// <summary>
		/// Starts at UndecidedMode and is set only in Update, never reset, so the first token fixes
		/// the mode for the life of this object.
		/// </summary>
		private byte mode;
		private CallStackDetectorState callStackState;
		private ParameterListState parameterState;

		public RootContextState(SqlSyntaxSchema syntaxSchema)
		{
			this.callStackState = new CallStackDetectorState(syntaxSchema);
			this.parameterState = new ParameterListState(syntaxSchema);
		}

		public bool IsParameterMode
		{
			get
			{
				return this.mode == ParameterMode;
			}
		}

		public CallStackState CallStack
		{
			get
			{
				return this.callStackState;
			}
		}

		public ParameterListState ParameterState
		{
			get
			{
				return this.parameterState;
			}
		}

		public bool Update(IToken token, RelativePosition tokenPosition, SqlSyntaxSchema syntaxSchema)
		{
			if (this.mode == UndecidedMode)
			{
				int tokenType = ((ICodeToken)token).Type;
				// The deciding token is consumed here and not passed to the parameter detector; in
				// call-stack mode that same token is forwarded below.
				if (tokenType == ProcedureCallTokenType || tokenType == ProcedureCallAltTokenType)
				{
					this.mode = ParameterMode;
					return true;
				}
				this.mode = CallStackMode;
			}
			if (this.mode != ParameterMode)
				return this.callStackState.Update(token, tokenPosition, syntaxSchema);
			return this.parameterState.Update(token, tokenPosition, syntaxSchema);
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition tokenPosition)
		{
			// Whitespace seen before any token has set the mode goes to the call-stack detector.
			if (this.mode == ParameterMode)
			{
				this.parameterState.UpdateOnWhitespace(token, tokenPosition);
				return;
			}
			this.callStackState.UpdateOnWhitespace(token, tokenPosition);
		}
	}
}

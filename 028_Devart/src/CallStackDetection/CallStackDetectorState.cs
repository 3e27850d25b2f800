/*
 * Call-stack state for context detection whose stack items are TokenAwareIdentifierState instances
 * built on the inherited syntax schema.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;

using CallStackItems;

namespace CallStackDetection
{
	internal class CallStackDetectorState : CallStackState
	{
		public CallStackDetectorState(SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{
		}

		protected override ComplexIdentifierState CreateStackItem()
		{
			return new TokenAwareIdentifierState(this.syntaxSchema);
		}
	}
}

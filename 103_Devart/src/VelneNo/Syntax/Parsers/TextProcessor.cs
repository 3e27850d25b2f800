/*
 * Creates its nodes as SyntaxNode instances built from this parser.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class TextProcessor : ProviderParameter
	{
		public override ParseNode CreateNode()
		{
			return new SyntaxNode(this);
		}
	}
}

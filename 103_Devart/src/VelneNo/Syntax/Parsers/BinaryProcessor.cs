/*
 * Overrides node creation so each node is a SyntaxNode built from this binary parser.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class BinaryProcessor : BinaryParserBase
	{
		public override ParseNode CreateNode()
		{
			return new SyntaxNode(this);
		}
	}
}

/*
 * Walks syntax nodes, skipping nodes whose j() is null, resolving one particular node to the
 * context's c(), and recursing into children for some nodes.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class NodeWalker : ParserBase
	{
		public NodeWalker(bool flag, ParseContext context) : base(flag, context)
			{
		}
		protected override bool ShouldSkip(SyntaxNode node)
			{
			bool result;
			if (!base.ShouldSkip(node))
				{
				// The base skip check runs first, so j() is only consulted for nodes the base
				// keeps.
				result = node.j() == null;
				}
			else
				{
				result = true;
				}
			return result;
		}
		protected override SyntaxNode ResolveNode(ParseContext context, SyntaxNode node)
			{
			SyntaxNode result;
			if (object.ReferenceEquals(node, this.p().c()))
				{
				result = context.c();
				}
			else
				{
				result = base.ResolveNode(context, node);
				}
			return result;
		}
		protected override void Visit(OutputWriter writer, SyntaxNode node, string text, VisitOptions options)
			{
			base.Visit(writer, node, text, options);
			if ((node.l() & NodeFlags.f) != 0)
				{
				this.c(writer, node, text, options);
				}
			// The children of nodes with i() equal to 8 and s() true go back through this
			// override, so the same checks repeat at every level.
			if (node.i() == 8 && node.s())
				{
				foreach (SyntaxNode child in node.p())
					{
					this.Visit(writer, child, text, options);
					}
				}
		}
	}
}

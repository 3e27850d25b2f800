/*
 * Extends the base walker: nodes whose j() is null count as terminal, one specific node resolves
 * to the context's c() instead, and visiting adds a c() pass for f-flagged nodes and recursion
 * into kind-8 children.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class NodeWalker : SyntaxWalkerBase
    {
        public NodeWalker(bool flag, ParseContext context) : base(flag, context)
        {
        }

        protected override bool IsTerminal(SyntaxNode node)
        {
            return base.IsTerminal(node) || node.j() == null;
        }

        protected override SyntaxNode ResolveNode(ParseContext context, SyntaxNode node)
        {
            // Matched by reference; any other node uses base resolution.
            if (object.ReferenceEquals(node, base.p().c()))
            {
                return context.c();
            }
            return base.ResolveNode(context, node);
        }

        protected override void VisitNode(OutputBuilder builder, SyntaxNode node, string text, ParseOptions options)
        {
            base.VisitNode(builder, node, text, options);
            if ((node.l() & NodeFlags.f) != 0)
            {
                this.c(builder, node, text, options);
            }
            // Children go through this override, so nested kind-8 nodes recurse again.
            if (node.i() == 8 && node.s())
            {
                foreach (SyntaxNode child in node.p())
                {
                    this.VisitNode(builder, child, text, options);
                }
            }
        }
    }
}

/*
 * Extends the base parser for walking syntax trees: nodes with no node type count as incomplete,
 * the current rule's value node resolves to the context's value, and visiting adds operator output
 * for comparison nodes and recursion into compound expression operands.
 */
namespace VelneNo.Syntax.Parsers
{
    class ChildNodeWalker : ParserBase
    {
        private const int CompoundExpressionKind = 8;

        public ChildNodeWalker(bool autoConstruction, ParseContext context)
            : base(autoConstruction, context) { }

        protected override bool IsIncomplete(SyntaxNode node)
        {
            return base.IsIncomplete(node) || node.GetNodeType() == null;
        }

        protected override SyntaxNode ResolveTarget(ParseContext context, SyntaxNode target)
        {
            // Reference equality, so only that exact node instance is swapped for the context's
            // value; any other node goes to the base resolution.
            if (object.ReferenceEquals(target, this.GetRule().GetValueNode()))
            {
                return context.Value();
            }
            else
            {
                return base.ResolveTarget(context, target);
            }
        }

        protected override void VisitNode(OutputSink output, SyntaxNode node, string nodeName, VisitOptions options)
        {
            base.VisitNode(output, node, nodeName, options);

            //比較演算子
            if ((node.GetFlags() & NodeFlags.ComparisonOperator) != 0)
            {
                this.VisitOperator(output, node, nodeName, options);
            }

            if (node.GetKind() == CompoundExpressionKind && node.HasChildren())
            {
                // Each operand reuses the parent's nodeName and options, and because this override
                // is called, nested operands get the same comparison and compound handling at any
                // depth.
                foreach (SyntaxNode operandNode in node.GetChildren())
                {
                    this.VisitNode(output, operandNode, nodeName, options);
                }
            }
        }
    }
}

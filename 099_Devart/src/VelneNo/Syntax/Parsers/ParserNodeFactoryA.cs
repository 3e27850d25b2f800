/*
 * Provides a ParserNodeBase subtype whose CreateNode returns a new DefaultParserNode built with
 * this instance.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ParserNodeFactoryA : ParserNodeBase
    {
        public override ParserNode CreateNode() => new DefaultParserNode(this);
        public ParserNodeFactoryA() { }
    }
}

/*
 * Like ParserNodeFactoryA, but derives from ParserLeafBase; each CreateNode call returns a new
 * DefaultParserNode built with this instance.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ParserNodeFactoryB : ParserLeafBase
    {
        public override ParserNode CreateNode() => new DefaultParserNode(this);
        public ParserNodeFactoryB() { }
    }
}

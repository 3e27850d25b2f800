/*
 * CreateNode returns a new TypeFormatter built with this wrapper as its argument.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ParserWrapper : bv
    {
        public override bq CreateNode() => 
            new TypeFormatter(this);
    }
}

/*
 * Abstract query-tree node for row sources such as tables, adding an Alias and a Scoped flag.
 */
using System.Diagnostics;

namespace Devart.Data.Expressions
{
    [DebuggerDisplay("{Type} : {Alias}")]
    abstract class SqlInput : SqlNode
    {
        internal string Alias;
        internal bool Scoped;

        internal SqlInput(SqlNodeType type)
            : base(type)
        {
        }
    }
}

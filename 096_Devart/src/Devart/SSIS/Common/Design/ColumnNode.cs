/*
 * Describes one database column as a design-time tree node. Its data type and nullability show
 * read-only in a property grid, while its schema and parent names stay hidden there.
 */
using Devart.SSIS.Common.Design;
using System;
using System.ComponentModel;
namespace Devart.SSIS.Common.Design {
    internal class ColumnNode : ObjectNode {
        /// <summary>
        /// Nullable stays false, and Schema and Parent stay null, until a caller sets them after
        /// construction.
        /// </summary>
        public ColumnNode(string name,string datatype) {
            Name = name;
            DataType = datatype;
        }
        [Browsable(false)]
        public override ObjectNodeType Type => ObjectNodeType.Column;

        [ReadOnly(true)]
        public string DataType { get; set; }
        [ReadOnly(true)]
        public bool Nullable { get; set; }

        [Browsable(false)]
        public string Schema { get; set; }

        [Browsable(false)]
        public string Parent { get; set; }
    }
}

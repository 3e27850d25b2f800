/*
 * Represents a table as a design-time node that owns a list of column nodes, with its schema shown
 * read-only. AddColumn appends columns in the order it is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.SSIS.Common.Design;
namespace Devart.SSIS.Common.Design {
    internal class TableNode : ObjectNode {
        public TableNode(string name) {
            Name = name;
            // The list starts empty so AddColumn can append at once; duplicates are not checked,
            // so adding one column twice lists it twice.
            Columns = new System.Collections.Generic.List<ColumnNode>();
        }
        [Browsable(false)]
        public override ObjectNodeType Type => ObjectNodeType.Table;

        [ReadOnly(true)]
        public string Schema { get; set; }

        [Browsable(false)]
        public List<ColumnNode> Columns { get; set; }
        public void AddColumn(ColumnNode column) {
            Columns.Add(column);
        }
    }
}

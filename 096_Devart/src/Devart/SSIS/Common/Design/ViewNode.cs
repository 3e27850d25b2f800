/*
 * Represents a view as a design-time node with its schema shown read-only. Like a table node, it
 * collects column nodes in a list.
 */
using Devart.SSIS.Common.Design;
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace Devart.SSIS.Common.Design {
    internal class ViewNode : ObjectNode {
        public ViewNode(string name) {
            Name = name;
            // The list starts empty so AddColumn can append at once; columns keep the order in
            // which they are added.
            Columns = new System.Collections.Generic.List<ColumnNode>();
        }
        [ReadOnly(true)]
        public string Schema { get; set; }
        [Browsable(false)]
        public override ObjectNodeType Type => ObjectNodeType.View;

        [Browsable(false)]
        public List<ColumnNode> Columns { get; set; }

        public void AddColumn(ColumnNode column) {
            Columns.Add(column);
        }
    }
}

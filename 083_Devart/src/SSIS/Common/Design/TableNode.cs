/*
 * Describes a table node that holds its column nodes in insertion order; the schema shows
 * read-only, while the kind and column list are hidden from property grids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
    internal class TableNode : DbNode
    {
        public TableNode(string name)
        {
            this.Name = name;
            // Starting with an empty list lets AddColumn append without a null check; setting
            // Columns to null later would make AddColumn throw.
            this.Columns = new List<ColumnNode>();
        }
        [Browsable(false)]
        public override NodeKind Type { get { return NodeKind.Table; } }

        [ReadOnly(true)]
        public string Schema { get; set; }

        [Browsable(false)]
        public List<ColumnNode> Columns { get; set; }

        /// <summary>
        /// Duplicates are not checked, so the same column can be added twice.
        /// </summary>
        public void AddColumn(ColumnNode column)
        { 
            Columns.Add(column); 
        }           
    }
}

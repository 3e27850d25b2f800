/*
 * Describes one database column as a node; its name and data type come from the constructor, and
 * the property grid shows type and nullability read-only while hiding kind, schema and parent.
 */
using System;

namespace Devart.SSIS.Common.Design
{
    internal class ColumnNode : DbNode
    {
        /// <summary>
        /// Nullable, Schema and Parent are not set here, so they stay false or null until a caller
        /// assigns them.
        /// </summary>
        public ColumnNode(string name, string datatype)
        {
            this.Name = name;
            this.DataType = datatype;
        }

        [System.ComponentModel.Browsable(false)]
        public override NodeKind Type { get { return NodeKind.Column; } }

        [System.ComponentModel.ReadOnly(true)]
        public string DataType { get; set; }
        [System.ComponentModel.ReadOnly(true)]
        public bool Nullable { get; set; }
        [System.ComponentModel.Browsable(false)]
        public string Schema { get; set; }
        [System.ComponentModel.Browsable(false)]
        public string Parent { get; set; }
    }
}

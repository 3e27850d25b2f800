/*
 * Describes one column in the design-time object tree. The loader fills in the name and data type
 * at construction, then sets nullability, the owning table and optionally the schema. Schema and
 * Parent are hidden from the property grid.
 */
#nullable disable

using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  internal class ColumnNode : DbObjectNode
  {
    public ColumnNode(string name, string datatype)
    {
      Name = name;
      DataType = datatype;
    }

    [Browsable(false)]
    public override NodeType Type => NodeType.c;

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

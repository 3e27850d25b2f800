/*
 * Describes a table in the design-time tree. It stores the name and passes a new empty column list
 * to a. Its Type reports NodeType.a.
 */
#nullable disable

using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  internal class TableNode : ColumnContainerNode
  {
    public TableNode(string name)
    {
      Name = name;
      this.a(new List<ColumnNode>());
    }

    [Browsable(false)]
    public override NodeType Type => NodeType.a;
  }
}

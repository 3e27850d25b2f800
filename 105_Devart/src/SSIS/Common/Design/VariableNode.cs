/*
 * Stands for a package variable as a column-like tree node. It holds the variable's name, type
 * code, a system-variable flag and a description. Its node type is always Source, and its own
 * properties are shown read-only in a property grid.
 */
using System;
using Devart.SSIS.Common;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  internal class VariableNode : ColumnNode
  {
    public VariableNode(string name, TypeCode datatype, bool system, string description)
    {
      Name = name;
      DataType = datatype;
      SystemVariable = system;
      Description = description;
    }

    /// <summary>
    /// Hidden from the property grid; a variable is always treated as a source node.
    /// </summary>
    [Browsable(false)]
    public override ColumnType Type
    {
      get
      {
        return ColumnType.Source;
      }
    }

    [ReadOnlyAttribute(true)]
    public TypeCode DataType { get; set; }

    [ReadOnlyAttribute(true)]
    public bool SystemVariable { get; set; }

    [ReadOnlyAttribute(true)]
    public string Description { get; set; }
  }
}

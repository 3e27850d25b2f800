/*
 * Abstract base for design-time tree nodes. Every subclass supplies a Name and must report its
 * NodeType.
 */
#nullable disable

using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  internal abstract class DbObjectNode
  {
    private string name;

    [ReadOnly(true)]
    public string Name
    {
      get => this.name;
      set => this.name = value;
    }

    public abstract NodeType Type { get; }
  }
}

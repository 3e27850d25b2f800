/*
 * Abstract base for designer tree nodes that holds a settable name and leaves the node kind to
 * subclasses.
 */
using System;

namespace Devart.SSIS.Common.Design
{
  internal abstract class DesignNode
  {
    private string name;

    protected DesignNode()
    {}

    [System.ComponentModel.ReadOnly(true)]
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    abstract public NodeType Type{
      get;
    }
  }
}

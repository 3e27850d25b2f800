/*
 * Plain data nodes for the new-item tree: a Node is a category whose Items hold DocumentNode
 * templates carrying the factory, icons, view and name pattern of a creatable file.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.NewItemForm
{
  [System.Diagnostics.DebuggerDisplay("{Name}")]
  internal class Node
  {
    /// <summary>
    /// Items is created here and has a private setter, so it is never null.
    /// </summary>
    public Node()
    {
      this.Items = new List<Node>();
    }

    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int Order { get; set; }

    public IList<Node> Items { get; private set; }
  }

  [System.Diagnostics.DebuggerDisplay("{Name}")]
  internal class DocumentNode : Node
  {
    public Guid FactoryId { get; set; }
    public string IconLarge { get; set; }
    public string IconSmall { get; set; }
    public string InitialView { get; set; }
    public string Pattern { get; set; }
    public string Extension { get; set; }
    public string ResourceAssembly { get; set; }
  }
}

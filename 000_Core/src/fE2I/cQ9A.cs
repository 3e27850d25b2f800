using System;
using System.Collections.Generic;

namespace fE2I
{
  /// <summary>
  /// A node of the user settings tree: a category (no controller) or an option with its
  /// controller, with display name, description, position and child nodes.
  /// </summary>
  internal sealed class cQ9A
  {
    private readonly mQ98 setting;
    private readonly List<cQ9A> children = new List<cQ9A>();

    /// <summary>
    /// A category node.
    /// </summary>
    public cQ9A(string displayName, string description, int position)
      : this((string)null, null, null, displayName, description, position)
    {
    }

    /// <summary>
    /// An option node whose controller is the type.
    /// </summary>
    public cQ9A(Type controller, string option, string[] obsoleteOptions, string displayName, string description, int position)
      : this(controller != null ? controller.AssemblyQualifiedName : null, option, obsoleteOptions, displayName, description, position)
    {
    }

    public cQ9A(string controller, string option, string[] obsoleteOptions, string displayName, string description, int position)
    {
      this.setting = new mQ98(option, controller, obsoleteOptions);
      this.DisplayName = displayName;
      this.Description = description;
      this.Position = position;
    }

    public string DisplayName { get; private set; }

    public string Description { get; private set; }

    public int Position { get; private set; }

    /// <summary>
    /// The settings entry of the node; empty controller for categories.
    /// </summary>
    public mQ98 MQ9F()
    {
      return setting;
    }

    /// <summary>
    /// The child nodes.
    /// </summary>
    public List<cQ9A> zQ9e()
    {
      return children;
    }
  }
}

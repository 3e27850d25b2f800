/*
 * Holds one command descriptor's tree links and settings: a parent set once at construction, a
 * child list the constructors create empty or with one first child, column and alias name arrays,
 * and three flags, each exposed through get and set methods. The parent and the child list have no
 * public setters, but GetChildren returns the live list, so callers add or remove children in
 * place. Nothing here keeps the column and alias arrays the same length or checks either for null.
 * The flags start false and the arrays start null until set.
 */
using System.Collections.Generic;

namespace Devart.Data
{
  internal sealed class CompositeNode : CommandDescriptor
  {
    private CommandDescriptor parent;
    private List<CommandDescriptor> children;
    private string[] columnNames;
    private string[] aliasNames;
    private bool flagOne;
    private bool flagTwo;
    private bool flagThree;

    /// <summary>
    /// After either constructor the child list is never null, so callers can Add without checking.
    /// </summary>
    internal CompositeNode(CommandDescriptor A_0)
    {
      this.SetParent(A_0);
      this.SetChildren(new List<CommandDescriptor>());
    }

    /// <summary>
    /// Chains to the one-argument constructor so the list exists before A_1 is added.
    /// </summary>
    internal CompositeNode(CommandDescriptor A_0, CommandDescriptor A_1)
      : this(A_0)
    {
      this.GetChildren().Add(A_1);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public CommandDescriptor GetParent()
    {
      return this.parent;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetParent(CommandDescriptor A_0)
    {
      this.parent = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public List<CommandDescriptor> GetChildren()
    {
      return this.children;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetChildren(List<CommandDescriptor> A_0)
    {
      this.children = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string[] GetColumnNames()
    {
      return this.columnNames;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetColumnNames(string[] A_0)
    {
      this.columnNames = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string[] GetAliasNames()
    {
      return this.aliasNames;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetAliasNames(string[] A_0)
    {
      this.aliasNames = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetFlagOne()
    {
      return this.flagOne;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFlagOne(bool A_0)
    {
      this.flagOne = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetFlagTwo()
    {
      return this.flagTwo;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFlagTwo(bool A_0)
    {
      this.flagTwo = A_0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetFlagThree()
    {
      return this.flagThree;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFlagThree(bool A_0)
    {
      this.flagThree = A_0;
    }
  }
}

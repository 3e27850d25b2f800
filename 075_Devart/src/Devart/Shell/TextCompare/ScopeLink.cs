using System;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents structure for holding a link between two scopes
  /// </summary>
  public class ScopeLink : IComparable<ScopeLink>
  {
    #region Fields
    private readonly BlockScope scope;
    private readonly BlockScope referencedScope;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructs a <see cref="ScopeLink"/> structure instance
    /// </summary>
    /// <param name="sourceScope"><see cref="BlockScope"/> where you want to move</param>
    /// <param name="targetScope"><see cref="BlockScope"/> you want to move</param>
    public ScopeLink(BlockScope sourceScope, BlockScope targetScope)
    {
      scope = sourceScope;
      referencedScope = targetScope;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the <see cref="BlockScope"/> location
    /// </summary>
    public BlockScope Scope
    {
      get { return scope; }
    }

    /// <summary>
    /// Gets the <see cref="BlockScope"/> referenced location
    /// </summary>
    public BlockScope ReferencedScope
    {
      get { return referencedScope; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets link goes from <see cref="ReferencedScope"/> to <see cref="Scope"/>
    /// </summary>
    /// <returns>New <see cref="ScopeLink"/>, referencing to the current instance</returns>
    public ScopeLink GetReferencedLink()
    {
      // The reverse link swaps the two scopes and leaves this link unchanged.
      return new ScopeLink(referencedScope, scope);
    }

    public int CompareTo(ScopeLink other)
    {
      // A null link sorts before every real link.
      if (other == null)
        return 1;
      int result = scope.StartLine.CompareTo(other.scope.StartLine);
      if (result == 0)
        result = other.scope.EndLine.CompareTo(scope.EndLine);
      return result;
    }
    #endregion
  }
}

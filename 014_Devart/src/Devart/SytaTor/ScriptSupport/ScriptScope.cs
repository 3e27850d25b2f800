/*
 * Models one node in a tree of scopes over a script's text, holding its span, moniker, child
 * scopes and object references. The parent link is fixed at construction, while children are
 * attached separately through AddScope, so callers must keep both directions consistent
 * themselves.
 */
using System.Collections.Generic;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ScriptSupport
{
  public class ScriptScope
  {
#region Fields

    /// <summary>
    /// Null marks a root scope; nothing here checks for it.
    /// </summary>
    private ScriptScope fParentScope;
    private TextSpan fTextSpan;
    private string fMoniker;
    private bool fClosed;

    /// <summary>
    /// Exposed directly by Scopes, so callers may add or remove children without going through
    /// AddScope.
    /// </summary>
    private List<ScriptScope> scopes = new List<ScriptScope>();

    /// <summary>
    /// Starts empty and is filled only by callers through References.
    /// </summary>
    private List<IDbObjectReference> references = new List<IDbObjectReference>();

#endregion Fields

#region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ScriptScope(ScriptScope parent, TextSpan textSpan, string scriptMoniker)
    {
      fMoniker = scriptMoniker;
      fParentScope = parent;
      fTextSpan = textSpan;
    }

#endregion Constructors

#region Properties

    public ScriptScope ParentScope
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return fParentScope;
      }
    }

    public List<ScriptScope> Scopes
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return scopes;
      }
    }

    public string Moniker
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return fMoniker;
      }
    }

    public TextSpan TextSpan
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return fTextSpan;
      }
    }

    /// <summary>
    /// Defaults to false; only outside callers set it, and this class never reads it.
    /// </summary>
    public bool Closed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return fClosed;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        fClosed = value;
      }
    }

    public List<IDbObjectReference> References
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return references;
      }
    }

#endregion Properties

#region Methods

    /// <summary>
    /// Appends without a duplicate check and without setting the child's ParentScope.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void AddScope(ScriptScope scope)
    {
      scopes.Add(scope);
    }

#endregion Methods
  }
}

namespace ZalbeLia.OwnerHiding {
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Devart.SytaTor.DeclarationRepository;
  using Devart.SytaTor.ZalbeLia;
  using Devart.SytaTor;
  using Devart.SytaTor.ZalbeLia.Core.Contexts;
  using Devart.SytaTor.ZalbeLia.Core.Search;

  internal class AliasAwareLocalOwners : Devart.SytaTor.ZalbeLia.Core.LocalOwners {
    private IList<IDeclaration> scopeOwnersToHide;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public AliasAwareLocalOwners(Devart.Shell.IIocContainer container) : base(container) { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private AliasAwareLocalOwners(Devart.SytaTor.ZalbeLia.Core.LocalOwners d)
      : base(d) { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Clone() {
      var c = new AliasAwareLocalOwners(this);
      if (scopeOwnersToHide != null) {
        c.scopeOwnersToHide = new List<IDeclaration>(scopeOwnersToHide);
      }
      return c;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool IsHidden(IDeclaration d) {
      // Membership uses the list's Contains, so a declaration is hidden only if that entry was
      // itself passed to HideOwner; null means nothing was hidden yet.
      return scopeOwnersToHide != null && scopeOwnersToHide.Contains(d);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void UpdateLocalOwnersDependentOnContext(SearchStrategyParameters d) {
      // Schemas are added only inside join conditions and only after at least one character has
      // been typed.
      if (ScopeOwners != null && d.CodeContext is JoinConditionContext && d.EnteredName.Any()) {
        // ToList snapshots the table sources because Add changes the owners while looping.
        foreach (var s in ScopeOwners.Where((e) => DeclarationType.TableSource.Contains(e.Type)).ToList()) {
          var f = s.Parent;
          // Only a parent of Schema type whose name differs from the default schema, ignoring
          // case, is added, and never twice.
          if (f != null && f.Type ==
 DeclarationType.Schema && !f.Name.Equals(d.DefaultOwners.GetCurrentOwner(DeclarationType.Schema), StringComparison.InvariantCultureIgnoreCase)
 && !Contains(f)) {
            Add(f, 0);
          }
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void AddCorrelatedOwner(IDeclaration d) {
      if (!IsEmpty && d.Type == DeclarationType.Alias) {
        foreach (var s in GetAllOwners()) {
          // An alias is hidden only when a different alias declaration already carries the same
          // name, using case-sensitive comparison; the first match is enough.
          if (s.Type == d.Type && s != d && s.Name == d.Name
) {
            HideOwner(d);
            break;
          }
        }
      }
      // The alias is still registered even when hidden, so it stays an owner but is not offered.
      base.AddCorrelatedOwner(d);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HideOwner(IDeclaration d) {
      if (scopeOwnersToHide == null) {
        scopeOwnersToHide = new List<IDeclaration>(1);
      }
      scopeOwnersToHide.Add(d);
    }
  }
}

/*
 * Tracks the local owners used for name lookup and adds two behaviours: hiding duplicate aliases
 * and adding extra schema owners inside join conditions. An alias is recorded as hidden when it is
 * added while the set is not empty and another alias with the same name is already present, and
 * IsHidden then reports it. The hidden alias is still passed on to the base add. In a
 * join-condition context where some name has been entered, the schemas of table sources in scope
 * are added as owners unless they match the current default schema. Clone gives the copy its own
 * list of hidden owners.
 */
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
    /// <summary>
    /// Created lazily by HideOwner; null means nothing is hidden, and both IsHidden and Clone
    /// handle that case.
    /// </summary>
    private IList<IDeclaration> scopeOwnersToHide;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public AliasAwareLocalOwners(Devart.Shell.IIocContainer container) : base(container) { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private AliasAwareLocalOwners(Devart.SytaTor.ZalbeLia.Core.LocalOwners owners)
      : base(owners) { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override object Clone() {
      var copy = new AliasAwareLocalOwners(this);
      if (scopeOwnersToHide != null) {
        copy.scopeOwnersToHide = new List<IDeclaration>(scopeOwnersToHide);
      }
      return copy;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool IsHidden(IDeclaration declaration) {
      return scopeOwnersToHide != null && scopeOwnersToHide.Contains(declaration);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void UpdateLocalOwnersDependentOnContext(SearchStrategyParameters parameters) {
      if (ScopeOwners != null && parameters.CodeContext is JoinConditionContext && parameters.EnteredName.Any()) {
        foreach (var tableSource in ScopeOwners.Where((owner) => DeclarationType.TableSource.Contains(owner.Type)).ToList()) {
          var schema = tableSource.Parent;
          // The schema name is compared with the default schema ignoring case, so with default
          // "sales" a table under "SALES" adds nothing; a schema already present is skipped, so it
          // is not added twice.
          if (schema != null && schema.Type ==
 DeclarationType.Schema && !schema.Name.Equals(parameters.DefaultOwners.GetCurrentOwner(DeclarationType.Schema), StringComparison.InvariantCultureIgnoreCase)
 && !Contains(schema)) {
            Add(schema, 0);
          }
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void AddCorrelatedOwner(IDeclaration owner) {
      if (!IsEmpty && owner.Type == DeclarationType.Alias) {
        foreach (var otherOwner in GetAllOwners()) {
          // The reference check excludes the alias itself, and the names are compared with ==,
          // unlike the case-insensitive schema check above.
          if (otherOwner.Type == owner.Type && otherOwner != owner && otherOwner.Name == owner.Name
) {
            HideOwner(owner);
            break;
          }
        }
      }
      base.AddCorrelatedOwner(owner);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HideOwner(IDeclaration owner) {
      if (scopeOwnersToHide == null) {
        scopeOwnersToHide = new List<IDeclaration>(1);
      }
      scopeOwnersToHide.Add(owner);
    }
  }
}

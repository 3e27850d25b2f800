/*
 * Finds, within a list of scopes, the declaration that corresponds to a given declaration, and
 * queues on-demand loads when the declaration it finds is incomplete. Search tries the scopes in
 * order. Script scopes are searched by the declaration's text span and name. Other scopes are
 * searched by rebuilding the declaration's parent chain, outermost owner first, and matching it
 * level by level through members and resolved references. The first scope that yields a match ends
 * the loop. If members, source text or row count must be loaded, an update is added to the loader
 * and null is returned. LoadSourceText and LoadMembers are virtual hooks for subclasses.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  public class OriginalDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
  {
    /// <summary>
    /// The declaration whose counterpart is sought; its Name, Type, Parent chain and TextSpan
    /// property drive both search paths.
    /// </summary>
    private readonly IDeclaration declaration;
    private readonly SearchStrategyParameters parameters;

    public OriginalDeclarationSearchStrategy(IDeclaration declaration, SearchStrategyParameters parameters)
    {
      this.declaration = declaration;
      this.parameters = parameters;
    }

    /// <summary>
    /// When true, Search also queues or marks the SourceText property of the found declaration.
    /// </summary>
    protected virtual bool LoadSourceText
    {
      get { return true; }
    }

    /// <summary>
    /// Queues an on-demand load for the members selected by the composite's LoadUpMask.
    /// </summary>
    protected virtual void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
    {
      DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo(composite, DeclarationUpdateReason.OnDemand, composite.Members.LoadUpMask);
      loader.AddUpdateInfo(updateInfo);
    }

    private IDeclaration SearchInScript(ScriptScope scope)
    {
      // Without a TextSpan property there is no position to locate the inner scope by, so the
      // method returns null.
      var texSpan = declaration != null && declaration.Properties != null && declaration.Properties.IsPropertySupported("TextSpan")
                      ? declaration.Properties.GetProperty<Devart.Shell.TextSpan>("TextSpan")
                      : null;
      if (texSpan == null)
        return null;

      // The scope enclosing the span start is found, and the first declaration there whose name is
      // exactly equal (case-sensitive) is returned.
      IScope treeScope = TreeBasedDeclarationSearchStrategy.FindScope(scope, texSpan.Start, parameters);
      IList<IDeclaration> declarations = treeScope.GetAllDeclarations();

      foreach (var decl in declarations)
      {
        if (string.Equals(decl.Name, declaration.Name))
          return decl;
      }

      return null;
    }

    private IDeclaration GetDefinition(IDeclaration top, List<IDeclaration> currentNames, int k)
    {
      // Continues matching at the same chain level among the members of top, cast to a composite.
      var composite = top as ICompositeDeclaration;
      return GetDefinition(composite.Members.GetAllMembers(), currentNames, k);
    }

    /// <summary>
    /// Walks the owner chain in currentNames from index k down one level per call; returns the
    /// first item matching the last name, or else the first non-null result from a deeper match.
    /// </summary>
    private IDeclaration GetDefinition(IList<IDeclaration> list, List<IDeclaration> currentNames, int k)
    {
      var currentName = currentNames[k];

      // For a chain element that IsUnreal reports, the name to match is the default current owner
      // for its type rather than its own name.
      var currentOwnerName = DeclarationExtensions.IsUnreal(currentName) ? this.parameters.DefaultOwners.GetCurrentOwner(currentName.Type) : currentName.Name;
      IDeclaration result = null;
      foreach (IDeclaration item in list)
      {
        // A candidate must match both the name (exact, case-sensitive) and the type.
        if (!string.Equals(item.Name, currentOwnerName) || item.Type != currentName.Type)
        {
          continue;
        }

        // At the last chain level the first matching item is the answer; for example, with chain
        // [schema, table, column], k = 2 returns the first matching column.
        if (k == currentNames.Count - 1)
        {
          return item;
        }

        // Each matching sibling is searched one level down until one gives a result.
        result = GetDefinition(item, currentNames, k + 1);
        if (result != null)
        {
          return result;
        }

        var reference = item as IDeclarationReference;
        if (reference != null && reference.State == ReferenceState.Resolved)
        {
          // When members give no match, a resolved reference is followed into its target at the
          // same next level.
          result = GetDefinition(reference.ReferencedDeclaration, currentNames, k + 1);
          if (result != null)
          {
            return result;
          }
        }
      }
      // If items matched but none led to a definition, result is null here.
      return result;
    }

    private IDeclaration MatchDefinition(IScope scope)
    {
      IList<IDeclaration> list = scope.GetAllDeclarations();

      List<IDeclaration> currentNames = new List<IDeclaration>();

      IDeclaration currentDeclaration = this.declaration;
      while (currentDeclaration != null)
      {
        // Parents are collected leaf first, then reversed so that index 0 is the outermost owner;
        // for example, column -> table -> schema becomes [schema, table, column], matched from the
        // scope's top-level declarations.
        currentNames.Add(currentDeclaration);
        currentDeclaration = currentDeclaration.Parent;
      }

      currentNames.Reverse();
      return GetDefinition(list, currentNames, 0);
    }

    public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
    {
      IDeclaration result = null;
      // Only the first scope that produces a match is processed; the loop breaks after it.
      foreach (var scope in scopes)
      {
        ScriptScope sScope = scope as ScriptScope;

        result = sScope != null
                   ? SearchInScript(sScope)
                   : MatchDefinition(scope);

        if (result != null)
        {
          var load = false;

          var cdecl = result as ICompositeDeclaration;
          if (cdecl != null && cdecl.Members.NeedLoadMembers)
          {
            load = true;
            LoadMembers(loader, cdecl);
          }

          if (LoadSourceText)
          {
            var status = result.Properties?.GetPropertyStatus("SourceText");

            if (status == PropertyStatus.RequireOnDemand)
            {
              load = true;
              var updateInfo = ZalbeLiaUtils.GetUpdateInfo(result, DeclarationUpdateReason.OnDemand, "SourceText");
              loader.AddUpdateInfo(updateInfo);
            }
            else if (!load)
            {
              // When nothing else is being loaded, outdated source text is only marked
              // RequireOnDemand, not queued, so the result is still returned.
              if (status == PropertyStatus.OutDated)
              {
                result.Properties.SetPropertyStatus("SourceText", PropertyStatus.RequireOnDemand);
              }
            }
          }

          if (cdecl.CheckPropertyStatus("RowCount", PropertyStatus.RequireOnDemand))
          {
            load = true;

            var updateInfo = ZalbeLiaUtils.GetUpdateInfo(cdecl, DeclarationUpdateReason.OnDemand, "RowCount");

            loader.AddUpdateInfo(updateInfo);
          }


          // Any queued load turns the result into null, even though a match was found, and the
          // remaining scopes are not searched.
          if (load)
            result = null;

          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Results pass through unchanged.
    /// </summary>
    public IDeclaration FilterResults(IDeclaration item)
    {
      return item;
    }
  }
}

/*
 * Resolves a dotted name, such as schema.table.column, into declarations one part at a time. Each
 * part is matched in the current list, and a composite match supplies the member list for the next
 * part. For each input scope, FindScope picks the starting scope. Declarations there and in the
 * following query-statement scopes are searched, and each final-part match goes into one shared
 * result list. When members of a composite are not loaded yet and a loader is given, a load
 * request is queued and that branch ends without a result.
 */
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.Common;
using Wintellect.PowerCollections;
using System;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
  using Algorithms = Wintellect.PowerCollections.Algorithms;

  public class DeclarationByFullNameSearchStrategy : IDeclarationSearchStrategy<IList<IDeclaration>>
  {
    private string[] fullName;
    private BitSet allowedTypes;
    private BitSet ownerTypes;

    public DeclarationByFullNameSearchStrategy(string[] fullName, BitSet allowedTypes, BitSet ownerTypes)
    {
      this.fullName = fullName;
      this.allowedTypes = allowedTypes;
      this.ownerTypes = ownerTypes;
    }

    /// <summary>
    /// Hook for subclasses; the default starts in the given scope.
    /// </summary>
    protected virtual IScope FindScope(IScope scope)
    {
      return scope;
    }

    /// <summary>
    /// Default match ignores case; subclasses may add checks that use the loader.
    /// </summary>
    protected virtual bool CheckDeclaration(IDeclaration declaration, string name, IIncompletesStorage loader)
    {
      return String.Equals(declaration.Name, name, StringComparison.InvariantCultureIgnoreCase);
    }

    #region IDeclarationSearchStrategy<List<IDeclaration>> Members

    public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
    {
      List<IDeclaration> result = new List<IDeclaration>();
      foreach (IScope scope in scopes)
      {
        IScope currentScope = FindScope(scope);
        ProcessDeclarations(currentScope.GetAllDeclarations(), fullName, 0, result, loader);
        // Also searches each following scope for as long as GetNextScope yields a query statement.
        while (true)
        {
          ScriptScope nextScope = ScriptScopeSearchStrategy.GetNextScope(currentScope);
          currentScope = nextScope;
          if (!ScriptScopeSearchStrategy.IsQueryStatement(nextScope))
            break;
          ProcessDeclarations(currentScope.GetAllDeclarations(), fullName, 0, result, loader);
        }
      }
      return result;
    }

    private void ProcessDeclarations(IList<IDeclaration> declarations, string[] fullname, int nameIndex, List<IDeclaration> result, IIncompletesStorage loader)
    {
      if (fullname == null || fullname.Length == 0)
        return;

      String currentName = fullname[nameIndex];
     
      int lastIdentifierIndex = fullname.Length-1;
      // The last part is matched by allowedTypes and any earlier part by ownerTypes.
      BitSet searchPartType = lastIdentifierIndex == nameIndex ? allowedTypes : ownerTypes;
      IDeclaration foundedDeclaration = FindBestDeclaration(declarations, currentName, searchPartType, loader);

      if (foundedDeclaration == null)
        return;

      ICompositeDeclaration ownerDeclaration = null;
      if (lastIdentifierIndex == nameIndex)
        result.Add(foundedDeclaration);
      else if ((ownerDeclaration = foundedDeclaration as ICompositeDeclaration) != null)
      {
        // Members not loaded yet: a load request goes to the loader, and this branch adds nothing
        // for now.
        if (loader != null && ownerDeclaration.Members.NeedLoadMembers)
          loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(ownerDeclaration, DeclarationUpdateReason.LoadNaming, ownerDeclaration.Members.LoadUpMask));
        else
        {
          // Filters members for the next part: for {"a","b","c"}, the members searched for "b" use
          // ownerTypes and those searched for "c" use allowedTypes.
          BitSet currentPartType = lastIdentifierIndex-1 == nameIndex ? allowedTypes : ownerTypes;
          ProcessDeclarations(ownerDeclaration.Members.GetMembersByMask(currentPartType), fullname, nameIndex + 1, result, loader);
        }
      }
    }

    #endregion

    /// <summary>
    /// Returns a declaration of a matching type that passes CheckDeclaration, or null for a null
    /// list or no match. An exact-case match stops the scan; otherwise the last match in the list
    /// wins.
    /// </summary>
    private IDeclaration FindBestDeclaration(IList<IDeclaration> declarations, string name, BitSet searchPartType, IIncompletesStorage loader)
    {
      IDeclaration foundedDeclaration = null;
      if (declarations != null)
      {
        for (int i = 0; i < declarations.Count; i++)
        {
          IDeclaration declaration = declarations[i];
          if (!(declaration.Type & searchPartType).IsZero() && CheckDeclaration(declaration, name, loader))
          {
            foundedDeclaration = declaration;
            if (String.Equals(declaration.Name, name, StringComparison.InvariantCulture))
              break;
          }
        }
      }

      return foundedDeclaration;
    }
  }
}

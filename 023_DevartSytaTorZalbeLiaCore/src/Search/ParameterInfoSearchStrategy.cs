using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  /// <summary>
  /// Parameter info search strategy
  /// </summary>
  public class ParameterInfoSearchStrategy : DeclarationsByNameSearchStrategy
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterInfoSearchStrategy"/> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="parameters">Search strategy parameters.</param>
    public ParameterInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
      : base(container, parameters)
    {
    }

    /// <summary>
    /// Processes the result list and handles the matched declaration.
    /// </summary>
    /// <param name="resultList">The result list.</param>
    /// <param name="match">The match.</param>
    /// <param name="loader">The loader.</param>
    protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
    {
      // A reference is returned as it stands; a composite contributes its members of its own type
      // (overloads), and a stored routine with neither is returned itself.
      IDeclaration declaration = match.Declaration;
      var reference = declaration as IDeclarationReference;
      bool addDeclarationAndContinue = false;
      if (reference != null)
      {
        resultList.Add(reference);
        addDeclarationAndContinue = true;
      }

      if (!addDeclarationAndContinue)
      {
        var composite = declaration as ICompositeDeclaration;
        if (composite != null)
        {
          IList<IDeclaration> options = composite.Members.GetMembersOfType(declaration.Type);
          addDeclarationAndContinue = options != null && options.Count > 0;
          if (addDeclarationAndContinue)
            foreach (var option in options)
            {
              // Loads the members of the matched declaration itself, once per option, so that
              // parameters are available for the hint.
              match.Declaration.LoadMembers(DeclarationType.ObjectLevelMembers, loader);
              resultList.Add(option);
            }
        }
      }

      if (!addDeclarationAndContinue)
      {
        if ((declaration.Type & DeclarationType.StoredRoutine) != Shell.Common.BitSet.Empty)
        {
          match.Declaration.LoadMembers(DeclarationType.ObjectLevelMembers, loader);

          resultList.Add(declaration);
        }
      }
    }
  }
}

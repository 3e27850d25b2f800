/*
 * Turns one name match into parameter-info candidates, checking three cases in order and stopping
 * at the first that applies. A declaration reference is added as it is. A composite declaration
 * adds each of its members whose type equals its own, after loading their object-level members. A
 * stored routine has its members loaded and is added itself. A declaration that fits none of these
 * cases adds nothing.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.Common;

    public class ParameterInfoSearchStrategy : DeclarationsByNameSearchStrategy
    {
        public ParameterInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            bool found = false;
            var declaration = match.Declaration;

            var reference = declaration as IDeclarationReference;
            // The assignment inside the condition sets found, and found blocks the later cases.
            if (found = (reference != null))
                resultList.Add(reference);

            var compositeDeclaration = declaration as ICompositeDeclaration;
            if (!found && compositeDeclaration != null)
            {
                // Only members whose type equals the composite's own type are taken. An empty or
                // null result leaves found false, so a composite that is also a stored routine
                // still reaches the last case.
                var matches = compositeDeclaration.Members.GetMembersOfType(declaration.Type);
                found = matches != null && matches.Count > 0;
                if (found)
                    foreach (var danglingDeclaration in matches)
                    {
                        LoadMembers(danglingDeclaration, DeclarationType.ObjectLevelMembers, loader);
                        resultList.Add(danglingDeclaration);
                    }
            }

            // This is a bitwise test, so a declaration whose type shares any bit with
            // StoredRoutine qualifies.
            if (!found && (declaration.Type & DeclarationType.StoredRoutine) != BitSet.Empty)
            {
                LoadMembers(declaration, DeclarationType.ObjectLevelMembers, loader);
                resultList.Add(declaration);
            }
        }
    }
}

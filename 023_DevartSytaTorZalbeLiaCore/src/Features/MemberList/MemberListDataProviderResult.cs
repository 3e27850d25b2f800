/*
 * Read-only pairing of the declarations for a member list with the local owners found alongside
 * them. Both references are stored as given, with no null checks.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public class MemberListDataProviderResult
    {
        #region CONSTRUCTORS

        public MemberListDataProviderResult(IList<IDeclaration> declarations,
            LocalOwners localOwners)
        {
            Declarations = declarations;
            LocalOwners = localOwners;
        }

        #endregion

        #region PROPERTIES

        public IList<IDeclaration> Declarations { get; }
        public LocalOwners LocalOwners { get; }

        #endregion
    }
}

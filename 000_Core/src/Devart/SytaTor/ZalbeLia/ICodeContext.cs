using System;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// What the code at the caret expects: the kinds of declarations (and of their owners and local owners)
    /// that may stand there, the keywords, and named properties of the context.
    /// </summary>
    public interface ICodeContext : ICloneable
    {
        CodeContexts Id { get; }

        bool IsEmpty { get; }

        BitSet TypeFilter { get; }

        BitSet OwnersTypeFilter { get; }

        BitSet LocalOwnersFilter { get; }

        BitSet LocalOwnersMask { get; }

        IKeywordList Keywords { get; }

        ContextProperties Properties { get; }

        void AddType(BitSet types, BitSet ownerTypes);

        void RemoveTypes(BitSet removeMask);

        bool DeclarationFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters);

        bool MembersFilterPredicate(IDeclaration declaration, ISearchStrategyParameters parameters);

        T GetProperty<T>(string propertyName);
    }
}

using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A read view of a composite declaration's members, by kind.</summary>
    public interface IDeclarationCollectionView
    {
        IList<IDeclaration> GetMembersOfType(BitSet type);

        IEnumerable<(BitSet, IEnumerable<IDeclaration>)> GroupByType(BitSet mask);
    }
}

using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A search of the declaration repository: finds its result (declarations, references, local owners...) in the
    /// given scopes, noting in the incompletes storage what could not be resolved yet.
    /// </summary>
    public interface IDeclarationSearchStrategy<T>
    {
        T Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage);
    }
}

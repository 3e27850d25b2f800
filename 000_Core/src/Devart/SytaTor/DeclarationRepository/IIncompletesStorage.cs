using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// What a search met that the repository has not loaded yet (a table's columns, a property), as update
    /// requests to load before the search is run again.
    /// </summary>
    public interface IIncompletesStorage
    {
        int RepositoryVersion { get; }

        bool IsIncomplete { get; }

        IEnumerable<DeclarationUpdateInfo> UpdateInfos { get; }

        void AddUpdateInfo(DeclarationUpdateInfo updateInfo);

        void CombineIncomplete(IIncompletesStorage other);
    }
}

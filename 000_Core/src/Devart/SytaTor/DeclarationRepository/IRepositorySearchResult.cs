namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A search's result, with what it found not loaded yet and the repository version it was made at.</summary>
    public interface IRepositorySearchResult<T>
    {
        T Result { get; }

        IIncompletesStorage IncompleteInfo { get; }

        int Version { get; }
    }
}

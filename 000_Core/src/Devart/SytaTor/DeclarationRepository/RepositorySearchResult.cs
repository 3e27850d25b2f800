namespace Devart.SytaTor.DeclarationRepository
{
    public class RepositorySearchResult<T> : IRepositorySearchResult<T>
    {
        public RepositorySearchResult(T result, IIncompletesStorage incompleteInfo, int version)
        {
            Result = result;
            IncompleteInfo = incompleteInfo ?? IncompletesStorage.Empty;
            Version = version;
        }

        public T Result { get; private set; }

        public IIncompletesStorage IncompleteInfo { get; private set; }

        public int Version { get; private set; }
    }
}

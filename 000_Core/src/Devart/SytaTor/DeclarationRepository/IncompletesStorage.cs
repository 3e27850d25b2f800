using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The update requests a search collects; one request a declaration and kind of update.</summary>
    public class IncompletesStorage : IIncompletesStorage
    {
        /// <summary>A storage with nothing to load, that takes no requests.</summary>
        public static readonly IIncompletesStorage Empty = new IncompletesStorage(0, true);

        private readonly List<DeclarationUpdateInfo> updateInfos = new List<DeclarationUpdateInfo>();
        private readonly bool readOnly;

        public IncompletesStorage(int repositoryVersion)
            : this(repositoryVersion, false)
        {
        }

        private IncompletesStorage(int repositoryVersion, bool readOnly)
        {
            RepositoryVersion = repositoryVersion;
            this.readOnly = readOnly;
        }

        public int RepositoryVersion { get; private set; }

        public bool IsIncomplete
        {
            get { return updateInfos.Count > 0; }
        }

        public IEnumerable<DeclarationUpdateInfo> UpdateInfos
        {
            get { return updateInfos; }
        }

        public void AddUpdateInfo(DeclarationUpdateInfo updateInfo)
        {
            if (readOnly || updateInfo == null || updateInfo.Declaration == null)
                return;
            lock (updateInfos)
            {
                if (!updateInfos.Any(u => ReferenceEquals(u.Declaration, updateInfo.Declaration) && u.Type == updateInfo.Type && u.Mask == updateInfo.Mask))
                    updateInfos.Add(updateInfo);
            }
        }

        public void CombineIncomplete(IIncompletesStorage other)
        {
            if (other == null || ReferenceEquals(other, this))
                return;
            foreach (DeclarationUpdateInfo updateInfo in other.UpdateInfos.ToList())
                AddUpdateInfo(updateInfo);
        }
    }
}

/*
 * Two static helpers read and write the local folder path stored on a repository object.
 */
using System.Runtime.CompilerServices;
using cgZG3hf7DSxKg8pPsC;
using Devart.SytaTor.VersionControl;

namespace LocalRepositoryFolders
{
    internal class LocalFolderAccess : RepositoryFolderBase
    {
        /// <summary>
        /// NoInlining keeps each helper a distinct method at run time, so callers always reach it
        /// as its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetLocalFolder(RepositoryInfoBase repository)
        {
            return repository.LocalFolder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetLocalFolder(RepositoryInfoBase repository, string localFolder)
        {
            repository.LocalFolder = localFolder;
        }
    }
}

/*
 * Finds a merge tool executable from the GUID of a COM type: TryLocateExecutable passes a static
 * path by reference to a base-class helper, and ExecutablePath returns that shared path, so
 * instances see it only after TryLocateExecutable runs.
 */
using System.Runtime.CompilerServices;

namespace MergeToolDiscovery
{
    internal sealed class MergeToolLocator : InstalledToolLocator
    {
        /// <summary>
        /// Shared by every instance.
        /// </summary>
        static string executablePath;

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeToolLocator()
        {
            ProgramName = "AraxisMerge70";
        }

        #endregion Constructor

        #region SM

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static bool TryLocateExecutable()
        {
            InstalledToolLocator.GetInfoByActivCOM(ref executablePath,
                typeof(Araxis.Merge70.Application2).GUID);
            // Empty or null counts as not found.
            return !string.IsNullOrEmpty(executablePath);
        }

        #endregion SM

        #region Properties

        protected override string ExecutablePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return executablePath; }
        }

        #endregion Properties
    }
}

/*
 * Lets the base tool class locate Araxis Merge: IsInstalled resolves an executable path from the
 * COM class GUID of Application2 and caches it in a static field, which ExecutablePath then
 * returns.
 */
namespace AraxisMergeIntegration
{
    using System.Runtime.CompilerServices;

    internal sealed class AraxisMergeTool : ptkSeiqYJ3jpBIx8K4.ToolRegistryBase
    {
        private static string executablePath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AraxisMergeTool()
        {
            base.K9HiOJLPv = "AraxisMerge70";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsInstalled()
        {
            ptkSeiqYJ3jpBIx8K4.ToolRegistryBase.XKEZnuFpw(ref executablePath, typeof(Araxis.Merge70.Application2).GUID);
            // A null or empty path means not installed.
            return !string.IsNullOrEmpty(executablePath);
        }

        protected override string ExecutablePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Stays null until IsInstalled runs, as nothing else here sets the field.
                return executablePath;
            }
        }
    }
}

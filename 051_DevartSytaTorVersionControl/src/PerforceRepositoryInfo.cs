/*
 * Describes a Perforce repository: server address, credentials, depot, workspace and mapping, on
 * top of the shared name and folders. The constructor creates the credentials object, which
 * callers edit in place because its setter is private. It also starts Mapping as an empty string,
 * while Depot and Workspace start null.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public class PerforceRepositoryInfo : RepositoryInfoBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PerforceRepositoryInfo()
        {
            AuthenticationInfo = new AuthenticationInfo();
            Mapping = string.Empty;
        }

        public string ServerUri { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public AuthenticationInfo AuthenticationInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string Depot { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string Workspace { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string Mapping { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public override VersionControlType VersionControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => VersionControlType.Perforce;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
            => base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0}; {1} Depot={2}; Workspace={3}; Mapping={4}", ServerUri, AuthenticationInfo, Depot, Workspace, Mapping);
    }
}

/*
 * Describes a Git repository: server address, SSH and HTTP credentials, user name, mail and
 * branch, on top of the shared name and folders. The constructor creates both credential objects,
 * so they are never null at first. Their setters are private, so callers edit those objects rather
 * than replace them.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public class GitRepositoryInfo : RepositoryInfoBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GitRepositoryInfo()
        {
            SshInfo = new SshInfo();
            HttpInfo = new HttpAuthenticationInfo();
        }

        public override VersionControlType VersionControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => VersionControlType.Git;
        }

        public string ServerUri { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public SshInfo SshInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public HttpAuthenticationInfo HttpInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string UserName { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string Mail { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string Branch { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
            => base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0}; {1} {2} User name={3}; Mail={4}; Branch={5};", ServerUri, SshInfo, HttpInfo, UserName, Mail, Branch);
    }
}

/*
 * Describes a Vault repository: a Uri server address, a credentials object and a repository name.
 * The constructor creates the credentials object, which callers can edit only in place.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public class VaultRepositoryInfo : RepositoryInfoBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VaultRepositoryInfo()
            => AuthenticationInfo = new AuthenticationInfo();

        public Uri ServerUri { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public AuthenticationInfo AuthenticationInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string Repository { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public override VersionControlType VersionControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => VersionControlType.Vault;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
            => base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0}; {1} Repository={2}", ServerUri,  AuthenticationInfo,Repository);
    }
}

/*
 * Describes a Subversion repository: a Uri server address and a credentials object. The
 * constructor creates the credentials object, and callers can only edit it, not replace it,
 * because its setter is private.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public class SvnRepositoryInfo : RepositoryInfoBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SvnRepositoryInfo()
            => AuthenticationInfo = new AuthenticationInfo();

        public Uri ServerUri { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public AuthenticationInfo AuthenticationInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public override VersionControlType VersionControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => VersionControlType.Subversion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
            => base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0}; {1}", ServerUri, AuthenticationInfo);
    }
}

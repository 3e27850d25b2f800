/*
 * Describes a TFS repository: a Uri server address, credentials and a flag for Windows
 * authentication, which the constructor turns on. The constructor stores a TfsAuthenticationInfo
 * in the general AuthenticationInfo property, and the TfsAuthenticationInfo property casts it back
 * to that type.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public class TfsRepositoryInfo : RepositoryInfoBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TfsRepositoryInfo()
        {
            AuthenticationInfo = new TfsAuthenticationInfo();
            IsWindowsAuthenticationUsed = true;
        }

        public Uri ServerUri { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public AuthenticationInfo AuthenticationInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public TfsAuthenticationInfo TfsAuthenticationInfo => (TfsAuthenticationInfo)AuthenticationInfo;

        public override VersionControlType VersionControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => VersionControlType.Tfs;
        }

        public bool IsWindowsAuthenticationUsed { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
         => base.ToString() + string.Format(CultureInfo.InvariantCulture,
             " Server URI={0}; {1}Is Windows authentication used={2};",
             ServerUri, IsWindowsAuthenticationUsed ? string.Empty : AuthenticationInfo + " ", IsWindowsAuthenticationUsed);
    }
}

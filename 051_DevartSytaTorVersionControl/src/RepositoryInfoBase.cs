/*
 * Shared base for repository settings: subclasses fix the version control type, and all of them
 * share name, remote and local folders, cloning and a text summary. GetAboutInfo returns ToString,
 * so subclass overrides reach it as well.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
    public abstract class RepositoryInfoBase : IRepositoryInfo, ICloneable, ICopyable, IAboutInfo
    {
        public abstract VersionControlType VersionControl { get; }

        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string RemoteFolder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string LocalFolder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Version control system={0}; Name={1}; Remote folder={2}; Local folder={3};", VersionControl, Name, RemoteFolder, LocalFolder);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // Creating the runtime type keeps the clone's subclass, and it needs a public
            // parameterless constructor. That constructor runs first and builds the subclass's own
            // credential objects before CopyTo fills the values in.
            var info = (RepositoryInfoBase)Activator.CreateInstance(GetType());
            CopyTo(info);
            return info;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(object destination)
            => this.MemberwiseCopy(destination);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAboutInfo()
            => ToString();
    }
}

/*
 * Describes a Perforce workspace as a set of settable name and folder values plus a list of view
 * mappings. The list is created empty by the constructor, and because its setter is private,
 * callers can change its contents but not replace it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.VersionControl
{
    public class PerforceWorkspace
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PerforceWorkspace()
        {
            // Starts the list non-null so callers can add mappings right away.
            this.Mappings = new List<PerforceViewMapping>();
        }
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string Depot { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string RemoteFolder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string LocalFolder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public List<PerforceViewMapping> Mappings { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
        {
            // Text form is only Name, which is null until it is set.
            return this.Name;
        }
    }
}

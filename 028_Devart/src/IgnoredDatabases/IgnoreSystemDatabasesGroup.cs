/*
 * Option group for ignored databases whose default list is "tempdb;", set in the constructor and
 * set again each time SetDefaults runs after the base defaults.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace IgnoredDatabases
{
	internal class IgnoreSystemDatabasesGroup: Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.IgnoreDatabasesGroup
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IgnoreSystemDatabasesGroup(IIocContainer container)
            : base(container)
        {
            SetDefaults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetDefaults()
        {
            // The base defaults run first so the assignment below wins over whatever they set.
            base.SetDefaults();
            this.Databases = "tempdb;";
        }
	}
}

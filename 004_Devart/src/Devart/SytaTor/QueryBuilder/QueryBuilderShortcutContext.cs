/*
 * Defines the "QueryBuilder" shortcut context for the QueryBuilder feature using attributes alone,
 * with its name key ContextQueryBuilder paired with the QueryBuilderSR resource type.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Interfaces;

namespace Devart.SytaTor.QueryBuilder
{
	[ShortcutContext(Id = "QueryBuilder", Name = "ContextQueryBuilder", Resource = typeof(QueryBuilderSR), Feature = "QueryBuilder")]
	internal class QueryBuilderShortcutContext : IShortcutContextComponent
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryBuilderShortcutContext()
        {
        }
	}
}

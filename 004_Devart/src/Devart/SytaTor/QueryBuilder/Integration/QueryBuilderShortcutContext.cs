/*
 * Declares the "QueryBuilder" shortcut context, named by "ContextQueryBuilder" with QueryBuilderSR
 * as its resource type; the class has no members.
 */
using Devart.SytaTor;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutContext(Id = "QueryBuilder", Name = "ContextQueryBuilder", Resource = typeof(QueryBuilderSR), Feature = "QueryBuilder")]
	internal class QueryBuilderShortcutContext : IShortcutContextComponent
	{
	}
}

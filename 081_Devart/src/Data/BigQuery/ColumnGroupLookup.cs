/*
 * Looks up BigQuery column groups by name in a case-sensitive schema cache. When the base cache
 * needs a new entry, it creates a BigQueryTable bound to this lookup. GetFreshGroup returns the
 * same cached definition as FindGroup, but first marks it selectable and not updatable, insertable
 * or deletable.
 */
namespace Devart.Data.BigQuery
{
	internal sealed partial class ColumnGroupLookup : SchemaObjectCache
	{
		internal ColumnGroupLookup(CommandExecutor executor, INameMapper dataAdapter, ConnectionSettings settings) : base(dataAdapter)
		{
			this.executor = executor;
			this.settings = settings;
		}

		protected internal override bool IsCaseSensitive()
		{
			return true;
		}

		/// <summary>
		/// Each new definition gets this lookup as its owner.
		/// </summary>
		protected override EntityDefinition CreateDefinition()
		{
			return new BigQueryTable(this);
		}

		internal EntityDefinition FindGroup(string name)
		{
			return (EntityDefinition)GetColumn(name);
		}

		/// <summary>
		/// The flags are set on the cached instance itself, so later FindGroup calls see them too.
		/// </summary>
		internal EntityDefinition GetFreshGroup(string name)
		{
			var result = (EntityDefinition)GetColumn(name);
			result.IsSelectable(true);
			
			result.IsUpdatable(false);
			
			result.IsInsertable(false);
			
			result.IsDeletable(false);

			return result;
		}

		private CommandExecutor executor;
		private ConnectionSettings settings;
	}
}

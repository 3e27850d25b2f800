namespace Devart.Data.BigQuery
{
	/// <summary>
	/// Lookup that creates and finds column groups by name and reports batch support.
	/// </summary>
	internal sealed class ColumnGroupLookup : LookupBase
	{
		internal ColumnGroupLookup(CommandExecutor executor, Devart.Data.g dataAdapter, ConnectionSettings settings) : base(dataAdapter)
		{
			this.executor = executor;
			this.settings = settings;
		}

		protected internal override bool SupportsBatch
		{
			get { return true; }
		}

		protected override ColumnNode2 CreateRow()
		{
			return new t(this);
		}

		internal t FindGroup(string name)
		{
			return (t)c(name);
		}

		/// <summary>
		/// Fetches the named group and sets its four state flags, the first to true and the rest to
		/// false, before returning it.
		/// </summary>
		internal t GetFreshGroup(string name)
		{
			var result = (t)c(name);
			result.a(true);
			
			result.b(false);
			
			result.c(false);
			
			result.d(false);

			return result;
		}

		private CommandExecutor executor;
		private ConnectionSettings settings;
	}
}

namespace Devart.Data.BigQuery
{
	using Devart.Common;
	using Devart.Common.Devart.Data.SqlShim1285591;
	using Devart.Data;
	using System.Data.Common;

	internal class BigQueryProvider : ProviderServicesBase
	{
		/// <summary>
		/// Single shared instance; the private constructor stops any others being made.
		/// </summary>
		public static BigQueryProvider Instance = new BigQueryProvider();

		private BigQueryProvider()
		{
		}

		public override DbProviderFactory GetProviderFactory()
		{
			return BigQueryProviderFactory.Instance;
		}

		internal override SyntaxProvider GetSyntaxProvider()
		{
			return BigQuerySyntax.GetInstance();
		}

		/// <summary>
		/// Settings come from the string alone; the second options argument is not used.
		/// </summary>
		protected override ConnectionOptionsBase CreateConnectionOptions(string A_0, ConnectionOptionsBase A_1)
		{
			return new ConnectionSettings(A_0);
		}

		internal override BigQueryCommandBuilder CreateCommandBuilder(ConnectionInfo A_0)
		{
			// Throws InvalidCastException unless the options were made by CreateConnectionOptions
			// above.
			return new CommandExecutor((ConnectionSettings)A_0);
		}

		/// <summary>
		/// Replaces the base ProviderSchemaReader with the BigQuery schema provider under the same
		/// provider name.
		/// </summary>
		protected override SchemaProviderBase CreateSchemaProvider(ProviderHost A_0)
		{
			return new BigQuerySchemaProvider(this.GetProviderName());
		}

		protected override string GetProviderName()
		{
			return "Big Query";
		}
	}
}

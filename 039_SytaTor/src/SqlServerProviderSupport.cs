/*
 * SQL Server version of AdoNetProviderSupport, created once and returned by GetInstance. It
 * registers the System.Data SqlClient component source, creates SqlParameter objects, and drops
 * the "Transaction Scope Local" key from connection strings before the base conversion.
 */
using Devart.SytaTor;
using Devart.Data.SqlServer;

class SqlServerProviderSupport : AdoNetProviderSupport
{
	private static SqlServerProviderSupport m_instance;

	public static SqlServerProviderSupport GetInstance()
	{
		// The instance is created on the first call and reused afterwards.
		if (m_instance == null)
			m_instance = new SqlServerProviderSupport();
		return m_instance;
	}

	private SqlServerProviderSupport()
	{
		string coreName = "System.Data";
		string kindName = "System.Data.SqlClient.Sql";
		this.AddComponentsSource(coreName, kindName);
	}

	protected override System.Data.IDbDataParameter CreateParameter()
	{
		return new System.Data.SqlClient.SqlParameter();
	}

	public override string ConvertConnectionString(string connectionString)
	{
		SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
		connectionStringBuilder.Remove("Transaction Scope Local");
		return base.ConvertConnectionString(connectionStringBuilder.ConnectionString);
	}
}

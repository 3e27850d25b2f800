/*
 * Singleton ADO.NET provider support for the Devart SQL Server provider. It registers component
 * sources under the Devart.Data.SqlServer prefix, sets the DDEX provider GUID and supplies
 * SqlParameter objects.
 */
using System.Runtime.InteropServices;


[Guid("14299833-9313-4e35-8076-e1c8da43aa41")]
internal class SqlServerDdexProvider : Devart.SytaTor.AdoNetProviderSupport {

  private static SqlServerDdexProvider _instance;

	/// <summary>
	/// Created on the first call without locking and reused afterwards.
	/// </summary>
	public static SqlServerDdexProvider GetInstance()
	{
		if(_instance == null) _instance = new SqlServerDdexProvider();
		return _instance;
	}

  private SqlServerDdexProvider() : base()
  {
    string sPrefix = "Devart.Data.SqlServer";
    string sNamespace = "Devart.Data.SqlServer.Sql";

    AddComponentsSource(sPrefix, sNamespace);
    DdexProvider = new System.Guid("6BFDE15E-3849-4983-807B-144C5D0300D2");
  }

	/// <summary>
	/// Always throws NotImplementedException, so procedure calls cannot be built for this provider.
	/// </summary>
	public override string CreateProcCall(System.Data.IDbCommand command) {
		throw new System.NotImplementedException("Task #28992 (http://tracker.example/issues/28992) Поддержка obleZa for SQL Server.");
	}

  protected override System.Data.IDbDataParameter CreateParameter() {
		return new Devart.Data.SqlServer.SqlParameter();
	}
}

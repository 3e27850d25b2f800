/*
 * Lists host IDEs and Management Studio versions; SqlServerManagementStudio, SqlStudio and Unknown
 * are aliases of ManagementStudio.
 */
namespace Devart.SytaTor.SqlServer.Addin.Shell {
	public enum AddInIde {
		ManagementStudio = 0,
		VisualStudio = 1,
		SqlServerManagementStudio = ManagementStudio,
		SqlStudio = ManagementStudio,
		Unknown = ManagementStudio
	}

	public enum MSSMSVersion {
		None = 0,
		MSSMS2005 = 1,
		MSSMS2005SP2 = 2,
		MSSMS2008 = 3,
		MSSMS2008R2 = 4,
		MSSMS2012 = 5,
		MSSMS2014 = 6
	}
}

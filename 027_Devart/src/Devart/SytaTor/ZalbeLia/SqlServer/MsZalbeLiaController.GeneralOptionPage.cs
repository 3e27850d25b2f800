/*
 * Marks server-change detection as supported on the SQL Server general option page and takes that
 * option's restriction text from MsZalbeLiaSR.
 */
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerGeneralOptionPage : GeneralOptionPage
	{
		public SqlServerGeneralOptionPage(string groupId, bool isStudio) : base(groupId, isStudio) {}

		protected override bool IsDetectServerChangesSupported
		{
			get { return true; }
		}

		protected override string DetectServerChangesRestriction
		{
			get { return MsZalbeLiaSR.DetectServerChangesOptionRestriction; }
		}
	}
}

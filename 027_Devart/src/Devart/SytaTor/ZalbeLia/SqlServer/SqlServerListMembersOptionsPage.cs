/*
 * Registers the standalone SQL Server list-members options page in the Completion category at
 * Order 30, keyed to ZalbeLiaSqlServer. The add-in list-members page derives from this class.
 */
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPage(Id = "ListMembers", Category = "Completion", Name = "ZalbeLiaListMembersPage", Resource = typeof (ZalbeLiaSR), Order = 30, Feature = "ZalbeLiaStandalone")]
  [CompletionOptionPageCategory]
  internal class SqlServerListMembersOptionsPage : ListMembersOptionsPage
  {
    public SqlServerListMembersOptionsPage()
      : base("ZalbeLiaSqlServer")
    {
    }
  }
}

/*
 * Registers the add-in version of the SQL Server list-members options page under the ZalbeLiaAddin
 * feature at Order 2, with all behavior inherited.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPage(Id = "ListMembers", Name = "ZalbeLiaListMembersPage", Resource = typeof (ZalbeLiaSR), Order = 2, Feature = "ZalbeLiaAddin")]
  internal class AddinListMembersOptionsPage : SqlServerListMembersOptionsPage
  {
    public AddinListMembersOptionsPage()
    {
    }
  }
}

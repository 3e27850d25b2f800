/*
 * Registers the add-in version of the SQL Server alias options page under the
 * AliasMappingPageAddin feature at Order 3.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPage(Id = "Alias", Name = "ZalbeLiaAliasPage", Resource = typeof (ZalbeLiaSR), Order = 3, Feature = "AliasMappingPageAddin")]
  internal class AddinAliasOptionsPage : SqlServerAliasOptionsPage
  {
    public AddinAliasOptionsPage()
    {
    }
  }
}

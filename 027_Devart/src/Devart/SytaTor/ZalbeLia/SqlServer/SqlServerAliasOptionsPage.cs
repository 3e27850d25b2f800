/*
 * Registers the standalone SQL Server alias options page in the Completion category at Order 20,
 * passing ZalbeLiaSqlServer and false to AliasOptionsPage. The add-in alias page derives from this
 * class.
 */
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPage(Id = "Alias", Category = "Completion", Name = "ZalbeLiaAliasPage", Resource = typeof (ZalbeLiaSR), Order = 20, Feature = "AliasMappingPageStudio")]
  [CompletionOptionPageCategory]
  internal class SqlServerAliasOptionsPage : AliasOptionsPage
  {
    public SqlServerAliasOptionsPage()
      : base("ZalbeLiaSqlServer", false)
    {
    }
  }
}

/*
 * Registers the add-in version of the SQL Server general options page under the ZalbeLiaAddin
 * feature at Order 0.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPage(Id = "General", Name = "ZalbeLiaGeneralPage", Resource = typeof (ZalbeLiaSR), Order = 0, Feature = "ZalbeLiaAddin")]
  internal class AddinGeneralOptionPage : SqlServerGeneralOptionPage
  {
    public AddinGeneralOptionPage()
    {
    }
  }
}

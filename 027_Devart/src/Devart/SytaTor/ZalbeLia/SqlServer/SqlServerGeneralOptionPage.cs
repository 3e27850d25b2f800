/*
 * Declares the Completion option category under TextEditor. It registers the standalone SQL Server
 * general options page first in that category, keyed to ZalbeLiaSqlServer; the add-in general page
 * derives from it.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  [OptionPageCategory("Completion", Name = "OptionsForm_Completion", Resource = typeof (CommonServicesSR), Parent = "TextEditor", Order = 40)]
  [OptionPage(Id = "General", Category = "Completion", Name = "ZalbeLiaGeneralPage", Resource = typeof (ZalbeLiaSR), Order = 0, Feature = "ZalbeLiaStandalone")]
  internal class SqlServerGeneralOptionPage : GeneralOptionPage
  {
    public SqlServerGeneralOptionPage()
      : base("ZalbeLiaSqlServer")
    {
    }
  }
}

/*
 * Sets the SQL Server ignore-databases defaults: the group is enabled and lists tempdb. The
 * constructor calls SetDefaults so that a new group starts from these values.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlServerIgnoreDatabasesGroup : IgnoreDatabasesGroup
  {
    public SqlServerIgnoreDatabasesGroup(IIocContainer container)
      : base(container)
    {
      this.SetDefaults();
    }

    public override void SetDefaults()
    {
      base.SetDefaults();
      Enabled = true;
      Databases = "tempdb;";
    }
  }
}

/*
 * Persisted completion option, false by default, that makes the name generator prefix
 * schema-scoped objects with their schema even when it is the default schema.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  public class SqlServerCompleteOptionGroup : ZalbeLiaOptionGroup
  {
    [PersistentAttribute]
    [DefaultValue(false)]
    public bool IncludeDefaultSchema;

    public SqlServerCompleteOptionGroup(IIocContainer container) : base(container)
    {
    }
  }
}

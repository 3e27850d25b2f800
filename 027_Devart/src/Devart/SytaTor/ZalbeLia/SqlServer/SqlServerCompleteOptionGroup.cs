using System.ComponentModel;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  public class SqlServerCompleteOptionGroup : ZalbeLiaOptionGroup
  {
    /// <summary>
    /// When true, names get their schema prefix even in the default schema.
    /// </summary>
    [PersistentAttribute]
    [DefaultValue(false)]
    public bool IncludeDefaultSchema;
  }
}

using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's data adapter (PgSqlDataAdapter derives from it).</summary>
  internal abstract class DbDataAdapter : System.Data.Common.DbDataAdapter
  {
  }
}

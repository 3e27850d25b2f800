using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command parameter (PgSqlParameter derives from it).</summary>
  internal abstract class CommonParameter : DbParameter
  {
  }
}

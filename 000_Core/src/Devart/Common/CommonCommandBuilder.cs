using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command builder (PgSqlCommandBuilder derives from it).</summary>
  internal abstract class CommonCommandBuilder : DbCommandBuilder
  {
  }
}

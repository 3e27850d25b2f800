using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command on a CoreConnection (PgSqlCommand derives from it).</summary>
  internal abstract class CommandBase : DbCommand
  {
  }
}

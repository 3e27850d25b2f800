using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// A provider's connection as the studio uses it.
  /// </summary>
  public interface IDbConnectionExtension : IDbConnection
  {
  }
}

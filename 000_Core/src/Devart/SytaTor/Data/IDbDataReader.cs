using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>A provider's data reader.</summary>
  public interface IDbDataReader : IDataReader
  {
    bool HasRows { get; }
  }
}

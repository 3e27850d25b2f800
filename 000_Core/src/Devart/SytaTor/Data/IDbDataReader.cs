using System;

namespace Devart.SytaTor.Data
{
  public interface IDbDataReader
  {
  }
}

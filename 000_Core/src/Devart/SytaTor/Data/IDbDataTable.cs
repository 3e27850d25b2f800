using System;

namespace Devart.SytaTor.Data
{
  public interface IDbDataTable
  {
  }
}

using System;

namespace Devart.SytaTor
{
  public interface IDbColumn : IDbObject
  {
    IDbColumnType DataType { get; }
  }
}

using System;

namespace Devart.SytaTor
{
  public interface ISqlStatement
  {
  }
}

using System;

namespace Devart.SytaTor
{
  public interface IDbObjectManager
  {
  }
}

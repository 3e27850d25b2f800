using System;

namespace Devart.SytaTor
{
  public interface IDbConnectionExtension
  {
  }
}

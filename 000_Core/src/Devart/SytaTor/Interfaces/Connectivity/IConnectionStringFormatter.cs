using System;

namespace Devart.SytaTor.Interfaces.Connectivity
{
  public interface IConnectionStringFormatter
  {
  }
}

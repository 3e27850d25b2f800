using System;

namespace Devart.SytaTor.Connectivity
{
  public interface IDatabaseCommand
  {
  }
}

using System;

namespace Devart.SytaTor.Controls
{
  public interface IDestination
  {
  }
}

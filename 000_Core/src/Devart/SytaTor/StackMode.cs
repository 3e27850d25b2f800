using System;

namespace Devart.SytaTor
{
  public enum StackMode
  {
    None
  }
}

using System;

namespace Devart.SytaTor.Analytics
{
  public enum DbEngine
  {
    None
  }
}

using System;

namespace Devart.SytaTor
{
  public enum TextCase
  {
    UpperCase,
    NoChange,
    Original,
    WrittenCase
  }
}

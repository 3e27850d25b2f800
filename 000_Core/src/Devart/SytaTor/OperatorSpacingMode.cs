using System;

namespace Devart.SytaTor
{
  public enum OperatorSpacingMode
  {
    Insert
  }
}

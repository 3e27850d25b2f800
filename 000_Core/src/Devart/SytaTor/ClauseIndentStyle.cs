using System;

namespace Devart.SytaTor
{
  public enum ClauseIndentStyle
  {
    Normal
  }
}

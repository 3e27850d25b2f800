using System;

namespace Devart.SytaTor
{
  public enum LabelIndentStyle
  {
    Normal
  }
}

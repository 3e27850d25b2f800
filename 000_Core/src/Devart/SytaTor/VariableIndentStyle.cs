using System;

namespace Devart.SytaTor
{
  public enum VariableIndentStyle
  {
    Dynamic,
    Compact
  }
}

using System;

namespace Devart.SytaTor
{
  public enum DescriberErrorAction
  {
    None
  }
}

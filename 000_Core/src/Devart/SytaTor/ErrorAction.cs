using System;

namespace Devart.SytaTor
{
  public enum ErrorAction
  {
    Abort,
    Retry,
    Resume,
    Ignore,
    Continue,
    IgnoreAll,
    Cancel
  }
}

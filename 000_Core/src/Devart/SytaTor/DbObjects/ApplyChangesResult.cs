using System;

namespace Devart.SytaTor.DbObjects
{
  public enum ApplyChangesResult
  {
    Error,
    Partial,
    Complete,
    Cancel,
    SuccessWithWarnings,
    Success
  }
}

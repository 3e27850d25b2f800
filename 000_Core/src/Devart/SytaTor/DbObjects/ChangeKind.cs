using System;

namespace Devart.SytaTor.DbObjects
{
  public enum ChangeKind
  {
    Deleted,
    Update
  }
}

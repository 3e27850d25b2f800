using System;

namespace Devart.Shell
{
  public enum JoinGroups
  {
    None
  }
}

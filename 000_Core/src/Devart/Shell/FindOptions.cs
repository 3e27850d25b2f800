using System;

namespace Devart.Shell
{
  [Flags]
  public enum FindOptions
  {
    None = 0,
    MatchCase = 2,
    UseWildCards = 4,
    MatchWholeWord = 8,
    CheckAllOwners = 16
  }
}

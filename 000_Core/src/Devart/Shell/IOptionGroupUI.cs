using System;

namespace Devart.Shell
{
  /// <summary>An option group that tells which of its options apply with its current values.</summary>
  public interface IOptionGroupUI
  {
    bool IsOptionEnabled(string optionName);
  }
}

using System;

namespace Devart.Shell
{
  /// <summary>Tells which option group changed, and its new state.</summary>
  public class OptionsChangedEventArgs : EventArgs
  {
    public OptionsChangedEventArgs(string optionGroupId, IOptionGroup optionGroup)
    {
      OptionGroupId = optionGroupId;
      OptionGroup = optionGroup;
    }

    public string OptionGroupId { get; private set; }

    public IOptionGroup OptionGroup { get; private set; }
  }
}

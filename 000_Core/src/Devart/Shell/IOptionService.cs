using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The option groups of the program by id: their values, the editable copies the options
  /// pages work on, and the options dialog.
  /// </summary>
  [Guid("44EA86C7-3B25-4F8F-9A6B-185B6BE13BDC")]
  public interface IOptionService
  {
    event EventHandler<OptionsChangedEventArgs> OptionsChanged;

    /// <summary>Opens the options dialog at the page of the path ("Group\Page"); true when the user applied it.</summary>
    bool EditOptions(string navigateTo);

    bool EditOptions(string navigateTo, bool showIconInForm);

    bool EditOptions(string navigateTo, IOptionGroup optionGroup, bool showIconInForm);

    bool EditOptions(object owner, string navigateTo, IOptionGroup optionGroup, bool showIconInForm);

    object GetValue(string groupId, string optionName);

    void SetValue(string groupId, string optionName, object value);

    object GetDefaultValue(string groupId, string optionName);

    bool IsOptionGroupSupported(string groupName);

    IOptionGroup GetOptionGroup(string groupId);

    /// <summary>Hands out the editable copy of the group; each call needs a matching FinishEditGroup.</summary>
    IOptionGroup StartEditGroup(string groupId);

    /// <summary>Ends an edit; with applyChanges the copy's values become the group's. True when the group changed.</summary>
    bool FinishEditGroup(string groupId, bool applyChanges);
  }
}

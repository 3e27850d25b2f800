using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A page of the options dialog. The dialog loads it when it is first shown, validates and asks
  /// every loaded page before OK or Cancel, then applies or discards each; the reset button
  /// resets the page's options in the option group it edits.
  /// </summary>
  public interface IOptionPage
  {
    string HelpKeyword { get; }

    /// <summary>The id of the option group the page edits, or null.</summary>
    string OptionGroupId { get; }

    /// <summary>The names of the page's options in its group; null when the page resets itself.</summary>
    IEnumerable<string> PageOptions { get; }

    bool CanResetPageDefaults { get; }

    /// <summary>True when the page resets its options itself (ResetPageToDefault) even though it lists them.</summary>
    bool CustomResetPageDefault { get; }

    /// <summary>False when the edition does not allow the page; the dialog shows it disabled.</summary>
    bool IsPageAvailable { get; }

    /// <summary>True when some of the page's options are restricted in the edition.</summary>
    bool HasRestrictions { get; }

    /// <summary>The notice the dialog shows over an unavailable or restricted page.</summary>
    string NotificationText { get; }

    /// <summary>The id of the package that registered the page.</summary>
    Guid ContainerId { get; set; }

    void LoadToControls();

    /// <summary>Loads the page from the given group instead of the stored options.</summary>
    void LoadToControls(IOptionGroup optionGroup);

    /// <summary>Shows the values of the group in the page's controls.</summary>
    void UpdateFromGroup(IOptionGroup optionGroup);

    void ResetPageToDefault(IOptionGroup optionGroup);

    /// <summary>Selects the item of the page that the rest of a navigation path names.</summary>
    void NavigateToItem(string itemPath);

    /// <summary>Opens the link of the page's notice.</summary>
    void PerformLinkAction(string linkId);

    bool ValidateControls();

    bool BeforeApplyChanges(IWin32Window owner);

    bool BeforeDiscardChanges(IWin32Window owner);

    void ApplyChanges();

    void DiscardChanges();
  }
}

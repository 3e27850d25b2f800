using System;

namespace Devart.Shell
{
  /// <summary>
  /// How a document or project is saved or closed. The low four bits hold one save action
  /// (compared with ==, after masking with <see cref="OptionsMask"/>); the higher bits are flags
  /// that change how the user is asked.
  /// </summary>
  [Flags]
  public enum SaveOptions
  {
    /// <summary>Default handling: a modified or new item is saved, asking where needed.</summary>
    None = 0x0,
    /// <summary>Save even when the item is not modified.</summary>
    Save = 0x1,
    From = Save,
    /// <summary>Save only when the item is modified or new.</summary>
    SaveIfModified = 0x2,
    SaveIfDirty = SaveIfModified,
    ModifiedOnly = SaveIfModified,
    Modified = SaveIfModified,
    /// <summary>Ask for a new file name and save there.</summary>
    SaveAs = 0x3,
    ForceSaveAs = SaveAs,
    ForcedSaveAs = SaveAs,
    EnforceSaveAs = SaveAs,
    /// <summary>Do not save; changes are discarded.</summary>
    NoSave = 0x4,
    DontSave = NoSave,
    DoNotSave = NoSave,
    SaveNoChanges = NoSave,
    SaveNothing = NoSave,
    SaveNo = NoSave,
    DiscardChanges = NoSave,
    DontSaveChanges = NoSave,
    Discard = NoSave,
    LeaveAsIs = NoSave,
    CancelSave = NoSave,
    /// <summary>Mask of the save action.</summary>
    OptionsMask = 0xF,
    Mask = OptionsMask,
    SaveOptionMask = OptionsMask,
    ActionFlagsMask = OptionsMask,
    Extract = OptionsMask,

    /// <summary>Ask the user before saving a modified item.</summary>
    PromptSave = 0x10,
    PromptToSave = PromptSave,
    Prompt = PromptSave,
    PromptUser = PromptSave,
    RequestConfirmation = PromptSave,
    SaveChanges = PromptSave,
    YesNoCancel = PromptSave,
    /// <summary>Save every item the flag applies to, modified or not.</summary>
    ForceSave = 0x20,
    Force = ForceSave,
    AlwaysSave = ForceSave,
    /// <summary>All open items are being closed together; the prompt offers no Cancel.</summary>
    CloseAll = 0x40,
    NoCancel = 0x80,
    HideCancelButton = NoCancel,
    SuppressCancel = NoCancel,
    NoCancelButton = NoCancel,
    /// <summary>Show no messages.</summary>
    Quiet = 0x100,
    Silent = Quiet,
    SilentSave = Quiet,
    Suppress = Quiet,
    HideMessages = Quiet,
    Silently = Quiet,
    HideQuestion = Quiet,
    DontRequestToSaveChanges = Quiet,
    NoPromt = Quiet,
    /// <summary>Untitled (new) items are not saved.</summary>
    DontSaveUntitled = 0x200,
    NoSaveDontPrompt = DontSaveUntitled,
    /// <summary>Ask once for all items.</summary>
    PromptAll = 0x400,
    PromptUserToSaveAll = PromptAll,
    /// <summary>Only files that have content are written.</summary>
    OnlyNonEmptyFile = 0x800,
    /// <summary>The item is saved in the default format even if it was opened in another.</summary>
    ForceConformToDefault = 0x1000,
    /// <summary>The item is only closed.</summary>
    CloseOnly = 0x2000,
    /// <summary>Ask whether the file name should change.</summary>
    AskChangeFileName = 0x4000,
    /// <summary>Mask of the flags above the save action.</summary>
    FlagsMask = 0x7FF0,

    Default = None
  }
}

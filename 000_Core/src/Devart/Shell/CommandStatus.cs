namespace Devart.Shell
{
  /// <summary>
  /// What a command target answers when asked to update or carry out a command. The command
  /// service asks the targets of its chain in order and stops at the first StatusHandled; a
  /// target that answers StatusNotSupported is dropped from the chain. The other names are the
  /// same four answers under the names that the callers use, and a few answers of their own.
  /// </summary>
  public enum CommandStatus
  {
    /// <summary>The target knows the command but did not handle it; the next target is asked.</summary>
    StatusNotHandled = 0,
    NotHandled = StatusNotHandled,
    Unhandled = StatusNotHandled,
    CommandNotHandled = StatusNotHandled,
    Unknown = StatusNotHandled,
    Undefined = StatusNotHandled,
    None = StatusNotHandled,
    NotQueried = StatusNotHandled,
    Default = StatusNotHandled,
    Normal = StatusNotHandled,
    Continue = StatusNotHandled,
    Pass = StatusNotHandled,
    LeaveDefaultProcessing = StatusNotHandled,
    Ignored = StatusNotHandled,
    Unchanged = StatusNotHandled,
    CommandStatusUnused = StatusNotHandled,

    /// <summary>The target handled the command; no other target is asked.</summary>
    StatusHandled = 1,
    Handled = StatusHandled,
    /// <summary>The popup targets' claim of a command (the command bar service asks them for it).</summary>
    DefaultProcessing = StatusHandled,
    CommandHandled = StatusHandled,
    Supported = StatusHandled,
    SupportedEnabled = StatusHandled,
    SupportedOrEnabled = StatusHandled,
    CSSupported = StatusHandled,
    Enabled = StatusHandled,
    Enaled = StatusHandled,
    CommandStatus_Enabled = StatusHandled,
    OK = StatusHandled,
    Ok = StatusHandled,
    Success = StatusHandled,
    Succeeded = StatusHandled,
    Done = StatusHandled,
    Executed = StatusHandled,
    Invoked = StatusHandled,
    Accepted = StatusHandled,
    Updated = StatusHandled,
    Result = StatusHandled,
    Command = StatusHandled,
    /// <summary>The shortcut manager's answer of a command that its key ran: the key goes no further.</summary>
    SFE_COMMAND_BY_PASSED = StatusHandled,

    /// <summary>The target does not know the command.</summary>
    StatusNotSupported = 2,
    NotSupported = StatusNotSupported,
    Unsupported = StatusNotSupported,
    CommandStatus_NotSupported = StatusNotSupported,
    Inapplicable = StatusNotSupported,
    NotCommandTarget = StatusNotSupported,
    UnknownGroup = StatusNotSupported,
    Unmatched = StatusNotSupported,
    Unavailable = StatusNotSupported,
    Unable = StatusNotSupported,

    /// <summary>No target answered: the command was handed on without an answer.</summary>
    StatusDelegated = 3,

    /// <summary>The target handled the update and the command is disabled.</summary>
    Disabled = 4,
    SupportedDisabled = Disabled,
    DefaultDisabled = Disabled,

    /// <summary>The target handled the update and the command is hidden.</summary>
    Invisible = 5,
    SuppressedAndInvisible = Invisible,
    HideMenu = Invisible,

    /// <summary>The target tried to carry the command out and failed.</summary>
    Failed = 6,
    Failure = Failed,
    Error = Failed,

    /// <summary>The command was cancelled, and nothing was changed.</summary>
    Cancel = 7,
    Break = Cancel,
    VetoedWithoutChanges = Cancel,

    /// <summary>The target is busy and cannot take the command now.</summary>
    Busy = 8,

    /// <summary>The command's control is to show its drop-down part.</summary>
    ShowDropDown = 9,
    Dropdown = ShowDropDown,
    CtrlDropdown = ShowDropDown
  }
}

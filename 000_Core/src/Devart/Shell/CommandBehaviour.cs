using System;

namespace Devart.Shell
{
  /// <summary>
  /// Flags that describe a command: its starting state, what of its look may change later, and
  /// how the shell routes and shows it. Names that the callers use for the same flag stand beside
  /// it as aliases.
  /// </summary>
  [Flags]
  public enum CommandBehaviour : long
  {
    /// <summary>No special behaviour.</summary>
    None = 0,
    Default = None,
    NoBehaviour = None,
    Unspecified = None,
    Common = None,
    Standard = None,
    Visible = None,
    ShowEnabled = None,
    Command = None,

    /// <summary>The command is disabled until a handler enables it.</summary>
    Disabled = 1L << 0,
    Disable = Disabled,
    DisabledByDefault = Disabled,
    DefaultDisabled = Disabled,
    AlwaysDisabled = Disabled,
    AlwaysDisable = Disabled,
    ActualEnable = Disabled,

    /// <summary>The command is hidden until a handler shows it.</summary>
    NotVisible = 1L << 1,
    Hidden = NotVisible,
    Hide = NotVisible,
    HiddenByDefault = NotVisible,
    InvisibleByDefault = NotVisible,
    DefaultInvisible = NotVisible,
    AlwaysInvisible = NotVisible,
    Invisible = NotVisible,
    ActualVisible = NotVisible,
    ClearVisible = NotVisible,

    /// <summary>The command starts checked.</summary>
    Checked = 1L << 2,
    ActualChecked = Checked,
    Pressed = Checked,

    /// <summary>Handlers may change the command's text and tooltip.</summary>
    CanChangeVisuals = 1L << 3,
    ToolTipCanBeChanged = CanChangeVisuals,
    ActualChangeToolTip = CanChangeVisuals,

    /// <summary>Handlers may change the command's text.</summary>
    CanChangeText = 1L << 4,
    TextCanBeChanged = CanChangeText,
    ActualChangeText = CanChangeText,
    DynamicText = CanChangeText,
    DynamicCaption = CanChangeText,
    ChangeCaptionByState = CanChangeText,

    /// <summary>Handlers may change the command's image.</summary>
    CanChangeImage = 1L << 5,
    ImageCanBeChanged = CanChangeImage,
    ActualChangeImage = CanChangeImage,
    ImageChanges = CanChangeImage,
    ChangeImage = CanChangeImage,
    DynamicImageIndex = CanChangeImage,
    Image = CanChangeImage,

    /// <summary>A list command, whose items are filled in when it is shown.</summary>
    ListType = 1L << 6,
    DynamicList = ListType,
    PopulateDropDown = ListType,

    /// <summary>The command's state and items change at run time.</summary>
    Dynamic = 1L << 7,
    DynamicItem = Dynamic,
    DynamicMenuItem = Dynamic,
    DynamicVisibility = Dynamic,
    DynamicVisibilityAndEnable = Dynamic,
    VisiblePropertyChanges = Dynamic,

    /// <summary>Available while a designer is active.</summary>
    AvailableAtDesign = 1L << 8,
    DesignOnly = AvailableAtDesign,

    /// <summary>Available whatever the state of the shell.</summary>
    AlwaysAvailable = 1L << 9,
    AlwaysEnabled = AlwaysAvailable,
    FixedEnabled = AlwaysAvailable,
    Fixed = AlwaysAvailable,
    FixedVisible = AlwaysAvailable,
    FixedInfo = AlwaysAvailable,
    Global = AlwaysAvailable,

    /// <summary>The command is reachable from scripts.</summary>
    Script = 1L << 10,

    /// <summary>The command's state is updated by the idle timer.</summary>
    UpdateByTimer = 1L << 11,
    UpdateCommandState = UpdateByTimer,
    Track = UpdateByTimer,
    Indicator = UpdateByTimer,

    /// <summary>Not routed while command processing is suspended.</summary>
    SkipAsWhenSuspended = 1L << 12,
    OmitWhenSuspended = SkipAsWhenSuspended,
    SkipDispatchingWhenSuspended = SkipAsWhenSuspended,
    OmitSuspendLevel = SkipAsWhenSuspended,

    /// <summary>The registered handler is asked before the command targets.</summary>
    ExecuteHandlerFirst = 1L << 13,
    UpdateHandlerFirst = ExecuteHandlerFirst,

    /// <summary>The registered handler is asked after the command targets.</summary>
    ExecuteHandlerLast = 1L << 14,

    /// <summary>The command acts on the current selection.</summary>
    ScopeToSelection = 1L << 15,
    SelectionPart = ScopeToSelection,
    ObjectExplorerSelection = ScopeToSelection,
    DisableIfMultipleSelected = ScopeToSelection,
    DisableIfNoItemSelected = ScopeToSelection,

    /// <summary>The command's control shows its checked state.</summary>
    ShowAsCheckMark = 1L << 16,
    Checkable = ShowAsCheckMark,
    CheckItem = ShowAsCheckMark,
    Check = ShowAsCheckMark,
    ButtonCheck = ShowAsCheckMark,
    CheckButton = ShowAsCheckMark,
    AutoCheck = ShowAsCheckMark,
    Toggle = ShowAsCheckMark,
    ButtonToggle = ShowAsCheckMark,
    CheckForToggle = ShowAsCheckMark,
    ButtonRadioCheck = ShowAsCheckMark,
    RadioItem = ShowAsCheckMark,
    ShowChecked = ShowAsCheckMark,
    CheckStateOnPopup = ShowAsCheckMark,

    /// <summary>The command's list items are preferred to the command itself.</summary>
    ItemPreferred = 1L << 17,

    /// <summary>The command is shown without waiting for its update.</summary>
    ShowCommandWithoutDelay = 1L << 18,
    DelayClick = ShowCommandWithoutDelay,
    DelayExecute = ShowCommandWithoutDelay,

    /// <summary>A list command keeps its items between updates.</summary>
    RetainChildItems = 1L << 19,

    /// <summary>The command's control never shows a checked state.</summary>
    NoChecked = 1L << 20,

    /// <summary>A list command may be shown without items.</summary>
    ListOptionalVisible = 1L << 21,

    /// <summary>The command changes the document.</summary>
    TransactionCommand = 1L << 22,
    ChangesDocument = TransactionCommand,
    ChangingDoc = TransactionCommand,
    ModifyDocument = TransactionCommand,
    EditCommand = TransactionCommand,
    Undo = TransactionCommand,
    autoSetDirty = TransactionCommand,
    ClearsDocumentCache = TransactionCommand,
    ChecksOnlyDocumentCanEdit = TransactionCommand,

    /// <summary>The command's control shows its text by default.</summary>
    TextByDefault = 1L << 23,
    ShowText = TextByDefault,
    TextVisibleAlways = TextByDefault,
    AlwaysCaption = TextByDefault,
    FlatWithCaption = TextByDefault,
    FlatWithCaptionAndHandler = TextByDefault,
    HasText = TextByDefault,
    Text = TextByDefault,
    TextItem = TextByDefault,
    TextComboItem = TextByDefault,

    /// <summary>A list command keeps the images of its items.</summary>
    RetainItemImage = 1L << 24,

    /// <summary>The text is kept when no handler answers.</summary>
    PreserveText = 1L << 25,

    /// <summary>The text and tooltip go back to their defaults before each update.</summary>
    ResetTextOnUpdate = 1L << 26,

    /// <summary>Hidden when no command target handles the command.</summary>
    HideIfNoHandler = 1L << 27,

    /// <summary>Disabled when no command target handles the command.</summary>
    DisableIfNoHandler = 1L << 28,

    /// <summary>A command of a file or document whose handler sets its text and tooltip (a recent file's name).</summary>
    FileCommand = CanChangeVisuals | CanChangeText | VisiblePropertyChanges,
    DocumentCommand = FileCommand,

    /// <summary>The command is routed to the command targets only.</summary>
    CommandTarget = 1L << 30,
    ClientCommand = CommandTarget,

    /// <summary>The command shows a drop-down or menu.</summary>
    DropDown = 1L << 31,
    DropDownItem = DropDown,
    ButtonDropDownList = DropDown,
    PopupMenu = DropDown,
    Menu = DropDown,
    ContainerItem = DropDown,
    StandardMenu = DropDown,
    JustInMenu = DropDown,

    /// <summary>A key may be bound to the command.</summary>
    AllowKeyBinding = 1L << 32,
    AllowShortcutChange = AllowKeyBinding,
    Bindable = AllowKeyBinding,
    CanBeShortcut = AllowKeyBinding,
    Shortcut = AllowKeyBinding,

    /// <summary>The command's keys act in its own context only.</summary>
    ShortcutLocal = 1L << 33,

    /// <summary>The command's keys act in its own context and globally.</summary>
    ShortcutLocalAndGlobal = 1L << 34,

    /// <summary>The command runs asynchronously.</summary>
    AsyncCommand = 1L << 35,

    /// <summary>Disabled while the shell is busy.</summary>
    DisableIfBusy = 1L << 36,
    DisableIfNoAppIdle = DisableIfBusy,
    DisableIfNotBuilding = DisableIfBusy,
    DisableIfNotDeploying = DisableIfBusy,

    /// <summary>Disabled when no project is open.</summary>
    DisableIfNoSolution = 1L << 37,
    DisableIfSolutionIsNotStartable = DisableIfNoSolution,
    IgnoreProject = DisableIfNoSolution,

    /// <summary>Carrying the command out does not give the focus back to the editor.</summary>
    ProhibitEditorFocus = 1L << 38,

    /// <summary>The command asks nothing unless properties are required.</summary>
    NoPromptUnlessProperties = 1L << 39,

    /// <summary>The command needs formattable text at the caret.</summary>
    CheckTextFormattableInside = 1L << 40,

    /// <summary>The command is shown by an extended control such as a combo box.</summary>
    ExtendedControl = 1L << 41,
    /// <summary>A combo box on a bar: a list command (its handlers cast it to IListCommand).</summary>
    Combo = ExtendedControl | ListType,
    ComboBoxPart = ExtendedControl,

    /// <summary>The command's image is shown on toolbars.</summary>
    UseIconForToolbar = 1L << 42,
    CanBeToolButton = UseIconForToolbar,
    Toolbar = UseIconForToolbar,
    NewToolbarItem = UseIconForToolbar,
    Flat = UseIconForToolbar,
    ToolWindowsPart = UseIconForToolbar,

    /// <summary>The command is the default of its context.</summary>
    DefaultForContext = 1L << 43,
    DefaultUcov = DefaultForContext,

    /// <summary>The command runs on a click only.</summary>
    ClickOnly = 1L << 44,
    RaiseCommandOnActionItemClick = ClickOnly,
    Invoke = ClickOnly,

    /// <summary>The command needs the item checked out.</summary>
    CheckOut = 1L << 45,

    /// <summary>A command of the database connection.</summary>
    Database = 1L << 46,

    /// <summary>The command takes a parameter.</summary>
    AllowParams = 1L << 47,
    SupportParams = AllowParams,

    /// <summary>A command of the system menu.</summary>
    SystemCommand = 1L << 48,
    SystemCommand2 = SystemCommand,
    KnownSystemCommand = SystemCommand,
    Hook = SystemCommand,

    /// <summary>The command's control may be selected.</summary>
    Selectable = 1L << 49,
    AccessOnly = Selectable,

    /// <summary>Carrying the command out closes the highlights and suggestions.</summary>
    CloseHighlights = 1L << 50,
    CloseSuggestionsBar = CloseHighlights,

    /// <summary>The command's state is updated only when asked for.</summary>
    ManualUpdate = 1L << 51,

    /// <summary>The command's state may be updated from another thread.</summary>
    UpdateFromOuterThread = 1L << 52,

    /// <summary>The command's state is cached.</summary>
    Cached = 1L << 53,
    Transient = Cached,
    MRU = Cached,
    SetSupported = Cached,
    NotSupported = Cached
  }
}

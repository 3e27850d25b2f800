namespace Devart.Shell
{
  /// <summary>
  /// The kind of control that presents a command on a command bar. The values are distinct, since
  /// the command bars choose the control to create by switching on them; 0, 7 and 9 are the values that
  /// callers also write as numbers (custom, list popup, image combo box).
  /// </summary>
  public enum CommandBarControlType
  {
    /// <summary>A control that the command bar creates itself.</summary>
    Custom = 0,
    /// <summary>A push button or menu item.</summary>
    Button = 1,
    /// <summary>A submenu or drop-down menu that holds other controls.</summary>
    Menu = 2,
    /// <summary>A combo box whose text the command reads and sets.</summary>
    ComboBox = 3,
    Edit = 4,
    /// <summary>The list of recently used items of a list command.</summary>
    MRUList = 5,
    ListBox = 6,
    PopupList = 7,
    /// <summary>A separator line between groups.</summary>
    Separator = 8,
    ImageComboBox = 9,
    // A menu bar adds its entry in the parent bar under this name; the studio's main menu builds it as Menu.
    SubMenu = Menu,
    Item = 11,
    DropDownButton = 12,
    SplitButton = 13,
    DropDownList = 14,
    TextBox = 15,
    Popup = 16,
    MRUComboBox = 17,
    FindComboBox = 18,
    LabelOnly = 19,
    MenuButton = 20,
    AddButton = 21,
    AutoComplete = 22,
    BarButton = 23,
    BarButtonDropDownMenu = 24,
    BarFolder = 25,
    BarPlacesSubMenu = 26,
    ButtonComboBox = 27,
    ButtonPopup = 28,
    CheckedComboBox = 29,
    Combo = 30,
    ComboList = 31,
    ComboListBox = 32,
    ComboTextBox = 33,
    // The shell adds its popup items under this name, the studio under Item.
    Command = Item,
    CommandBarMenu = 35,
    ControlComboBox = 36,
    Controlml_Button = 37,
    Default = 38,
    DropDown = 39,
    DropDownBtn = 40,
    DropdownCombobox = 41,
    DropDownGalleryButton = 42,
    Gallery = 43,
    GalleryPopupMenu = 44,
    LabeledMRUComboBox = 45,
    LabeledSupportItemsComboBox = 46,
    List = 47,
    ListItem = 48,
    MenuItem = 49,
    MenuItemSeparator = 50,
    MostRecentlyUsedListBox = 51,
    MRU = 52,
    Mru = 53,
    MRUCombo = 54,
    MRUListButton = 55,
    NewMenu = 56,
    NewToolbar = 57,
    None = 58,
    PopupButton = 59,
    PopupDropDown = 60,
    PopupEdit = 61,
    // 035's connection list places its New Connection submenu in a popup menu under this name.
    PopupMenu = Menu,
    PopupMenuItem = 63,
    PopupParentCommand = 64,
    ProgressBar = 65,
    PushButton = 66,
    Search = 67,
    SearchAllProjects = 68,
    SearchNameInEditor = 69,
    SplitDropDown = 70,
    SplitDropDownButton = 71,
    Spliter = 72,
    SplitPopupMenu = 73,
    SubItem = 74,
    ToolButton = 75,
    TriStateButton = 76,
    Visible = 77,
    DropdownButton = DropDownButton
  }
}

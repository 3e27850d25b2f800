namespace Devart.Shell.NewItemForm
{
  /// <summary>
  /// Describes parameters that NewItemForm needs to initialize with.
  /// </summary>
  public struct NewItemFormInitParams
  {
    /// <summary>
    ///  Names of groups that will be displayed. If null will be dispalyed all groups.
    /// </summary>
    public string[] Groups;

    /// <summary>
    /// If this is not null, new item will be added to this project.
    /// </summary>
    public IProject Project;

    /// <summary>
    /// Parent node where new item will be added.
    /// </summary>
    public INode Node;

    /// <summary>
    /// Caption for the dialog. Null means default caption.
    /// </summary>
    public string DialogCaption;

    /// <summary>
    /// Text for separate label that shows categories. Null means default text.
    /// </summary>
    public string LabelCategoriesText;

    /// <summary>
    /// Text for separate label that shows filename's edit box. Null means default text.
    /// </summary>
    public string LabelNameText;

    /// <summary>
    /// Text for Add button. Null means default text.
    /// </summary>
    public string ButtonNewText;

    /// <summary>
    /// Text for Cancel button. Null means default text.
    /// </summary>
    public string ButtonCancelText;

    /// <summary>
    /// Text for Help button. Null means default text.
    /// </summary>
    public string ButtonHelpText;

    /// <summary>
    /// Determines if categories should be shown.
    /// </summary>
    public bool ShowCategories;

    /// <summary>
    /// Determines if description of the selected category should be shown.
    /// </summary>
    public bool HideDescription;

    /// <summary>
    /// Help keyword.
    /// </summary>
    public string HelpKeyword;
  }
}

namespace Devart.Shell
{
  using Devart.Shell.Controls;
  using Devart.Shell.Controls.Menu;
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Class to pass init params to abstract new item form.
  /// </summary>
  public struct NewItemFormInitParams
  {
    /// <summary>
    /// List of categories, displayed in the form.
    /// </summary>
    public string[] Groups;

    /// <summary>
    /// Project for adding the new item.
    /// </summary>
    public IProject Project;

    /// <summary>
    /// The project item for adding the new item.
    /// </summary>
    public INode Node;

    /// <summary>
    /// String value to display in the caption of the form.
    /// </summary>
    public string DialogCaption;

    /// <summary>
    /// String value to display in the top left corner of the form.
    /// </summary>
    public string LabelCategoriesText;

    /// <summary>
    /// String value to display near the <see cref="Devart.Shell.NewItemFormInitParams.Groups"/> field of the form.
    /// </summary>
    public string LabelNameText;

    /// <summary>
    /// String value to display on button in the right bottom corner of the form.
    /// </summary>
    public string ButtonNewText;

    /// <summary>
    /// String value to display on button in bottom right corner of the form.
    /// </summary>
    public string ButtonCancelText;

    /// <summary>
    /// String value to display on button help in bottom right corner of the form.
    /// </summary>
    public string ButtonHelpText;

    /// <summary>
    /// Defines visibility of the left block containing navigation.
    /// </summary>
    public bool ShowCategories;

    /// <summary>
    /// Defines visibility of buttom help.
    /// </summary>
    public bool HideHelpButton;

    /// <summary>
    /// Defines visibility of description box.
    /// </summary>
    public bool HideDescription;

    /// <summary>
    /// Key Word to show on F1 Click.
    /// </summary>
    public string HelpKeyword;
  }

  /// <summary>
  /// Represents object, creating new item.
  /// </summary>
  public delegate object ObjectCreator();
}

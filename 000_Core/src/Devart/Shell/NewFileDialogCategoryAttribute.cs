using System;

namespace Devart.Shell
{
  /// <summary>
  /// Declares, on a document factory, a category of the new file dialog: its id (which the
  /// factory's items name as their Category), its caption and description (read from Resource)
  /// and its position among the categories.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public class NewFileDialogCategoryAttribute : Attribute
  {
    public NewFileDialogCategoryAttribute(string id)
    {
      Id = id;
    }

    public string Id { get; private set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public Type Resource { get; set; }

    public int Order { get; set; }
  }
}

using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// What an object editor knows of one of its pages: its key, caption, image, help keyword and the
  /// type it makes the page of; EditorPage holds the page once made.
  /// </summary>
  public class EditorPageInfo
  {
    public EditorPageInfo(string name, string text, string contextName, string description, int imageId, Type editorPageType, string helpKeyword)
    {
      Name = name;
      Text = text;
      ContextName = contextName;
      Description = description;
      ImageId = imageId;
      EditorPageType = editorPageType;
      HelpKeyword = helpKeyword;
    }

    public string Name { get; private set; }

    public string Text { get; set; }

    public string ContextName { get; set; }

    public string Description { get; set; }

    public int ImageId { get; set; }

    public Type EditorPageType { get; set; }

    public string HelpKeyword { get; set; }

    public IEditorPage EditorPage { get; set; }
  }
}

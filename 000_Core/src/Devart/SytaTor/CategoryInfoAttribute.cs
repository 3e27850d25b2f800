using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A category of an option group's options: its name (as the options' Category attribute gives it), its caption
  /// and description (keys of a resource class), its image and its place among the categories.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public class CategoryInfoAttribute : Attribute
  {
    public CategoryInfoAttribute(string category, Type resource, string captionKey, int imageIndex, int order)
      : this(category, resource, captionKey, null, imageIndex, order)
    {
    }

    public CategoryInfoAttribute(string category, Type resource, string captionKey, int imageIndex)
      : this(category, resource, captionKey, null, imageIndex, 0)
    {
    }

    public CategoryInfoAttribute(string category, Type resource, string captionKey, string descriptionKey, int imageIndex, int order)
    {
      Category = category;
      Resource = resource;
      CaptionKey = captionKey;
      DescriptionKey = descriptionKey;
      ImageIndex = imageIndex;
      Order = order;
    }

    public string Category { get; private set; }

    public Type Resource { get; private set; }

    public string CaptionKey { get; private set; }

    public string DescriptionKey { get; private set; }

    public int ImageIndex { get; private set; }

    public int Order { get; private set; }

    public string Caption
    {
      get { return StringResourceAttribute.GetValue(Resource, CaptionKey); }
    }

    public string Description
    {
      get { return DescriptionKey == null ? null : StringResourceAttribute.GetValue(Resource, DescriptionKey); }
    }
  }
}

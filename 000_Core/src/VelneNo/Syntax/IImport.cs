using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One import block of a snippet (SnippetBlock implements it): its properties and extra properties.
  /// </summary>
  internal interface IImport
  {
    IPropertyList Properties();

    IExtraPropertyList ExtraProperties();
  }
}

using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A snippet's data (SnippetData implements it): name, description, category, hint and the assembly references.
  /// </summary>
  internal interface ISnippetData
  {
    string Name();

    void Name(string value);

    string Description();

    void Description(string value);

    string Category();

    void Category(string value);

    string Hint();

    void Hint(string value);

    IReferenceList References();
  }
}

using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One marker of a snippet (MarkerEntry implements it): its label and text.
  /// </summary>
  internal interface IMarker2
  {
    string Label();

    void Label(string value);

    string Text();

    void Text(string value);
  }
}

namespace VelneNo.Editor
{
  /// <summary>
  /// A column style of the completion list (TextStyle implements it): the list box draws a
  /// column in Color and FontStyle and skips it while it is not IsActive.
  /// </summary>
  internal interface IStyle
  {
    System.Drawing.Color Color { get; }

    System.Drawing.FontStyle FontStyle { get; }

    bool IsActive { get; }
  }
}

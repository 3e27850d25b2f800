namespace VelneNo.Editor
{
  /// <summary>
  /// Type of a serialized command binding's argument (SerializableCommandBinding): a for none or
  /// an unknown type, b for an int, c for a char (stored as its code), d for a SelectionType.
  /// </summary>
  internal enum ArgumentKind
  {
    a,
    b,
    c,
    d
  }
}

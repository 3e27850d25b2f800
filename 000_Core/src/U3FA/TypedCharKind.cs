namespace U3FA
{
  /// <summary>
  /// The kind of a typed character (TypedCharInfo.Kind); its callers hold and hand it on and name no value.
  /// </summary>
  internal enum TypedCharKind
  {
  }
}

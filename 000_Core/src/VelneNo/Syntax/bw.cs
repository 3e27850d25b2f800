namespace VelneNo.Syntax
{
  /// <summary>
  /// An obfuscated-name interface that StringValueList (the single-string hint list) declares.
  /// Nothing calls a member through it, so it has none.
  /// </summary>
  internal interface bw
  {
  }
}

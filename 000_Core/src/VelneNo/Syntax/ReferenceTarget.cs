namespace VelneNo.Syntax
{
  /// <summary>
  /// What a snippet's assembly reference points at (ReferenceEntry holds one). The snippet code
  /// only stores and copies it; no caller reads a member of it.
  /// </summary>
  internal sealed class ReferenceTarget
  {
  }
}

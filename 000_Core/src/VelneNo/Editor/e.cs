namespace VelneNo.Editor
{
  /// <summary>
  /// Settings that are saved as XML and copied from one another (StateSerializer and the search
  /// dialog's WordListDialog).
  /// </summary>
  internal interface e
  {
    void CopyFrom(e source);
  }
}

namespace rc
{
  /// <summary>
  /// The display data of a command that bar controls copy: its image and which parts of its
  /// state follow later changes.
  /// </summary>
  internal interface ICommandDisplayInfo
  {
    int ImageIndex { get; }

    CommandUpdateParts Behaviour { get; }
  }
}

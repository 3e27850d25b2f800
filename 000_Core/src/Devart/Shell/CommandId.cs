namespace Devart.Shell
{
  /// <summary>
  /// The shell's commands that tool windows give toolbar buttons of their own, by the id of their
  /// image in the shell's image strip (ImageConsts), as ServiceManager.Images.GetImageIndex takes it.
  /// </summary>
  internal enum CommandId
  {
    Cut = ImageConsts.Cut,
    Copy = ImageConsts.Copy,
    Paste = ImageConsts.Paste,
    FindResultsGotoCurrent = ImageConsts.GotoCurrentResult,
    FindResultsGotoPrev = ImageConsts.GotoPrevResult,
    FindResultsGotoNext = ImageConsts.GotoNextResult,
    FindResultsClear = ImageConsts.ClearAll
  }
}

namespace VelneNo.Editor
{
  /// <summary>
  /// An editor command that takes the binding's argument (CommandTable's ActionNN fields,
  /// CommandBinding's ActionHandler); ShortcutRegistry calls it with CommandBinding.Argument.
  /// </summary>
  public delegate void ActionDelegate(object param);
}

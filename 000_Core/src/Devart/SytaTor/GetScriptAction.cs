namespace Devart.SytaTor
{
  /// <summary>Makes the script of one change when it is asked for.</summary>
  public delegate string GetScriptAction();
}

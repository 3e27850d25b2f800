namespace Devart.Shell.Resources
{
  /// <summary>
  /// The ids of the shell's resource strings. 071 CommandService imports it under the alias
  /// <c>id</c> and reads none of them yet, so it holds no member.
  /// </summary>
  public static class IDString
  {
  }
}

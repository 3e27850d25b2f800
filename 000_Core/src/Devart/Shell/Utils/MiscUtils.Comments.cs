using System;
using System.Text;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// Comment and service helpers of the studio's script writers and windows.
  /// </summary>
  public static partial class MiscUtils
  {
    /// <summary>The text made a comment: each of its lines starts with <paramref name="commentString"/> ("--").</summary>
    public static string CommentString(string text, string commentString)
    {
      if (text == null)
        return null;
      string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
      StringBuilder result = new StringBuilder(text.Length + lines.Length * (commentString.Length + 3));
      for (int i = 0; i < lines.Length; i++)
      {
        if (i > 0)
          result.Append(Environment.NewLine);
        result.Append(commentString).Append(' ').Append(lines[i]);
      }
      return result.ToString();
    }

    /// <summary>Runs the action with the service T as soon as it is created (at once when it is there).</summary>
    public static IDisposable DoWhenServiceCreated<T>(Action<T> action, Action<T> inverseAction = null)
      where T : class
    {
      return ServiceManager.DoWhenServiceCreated<T>(action, inverseAction);
    }
  }
}

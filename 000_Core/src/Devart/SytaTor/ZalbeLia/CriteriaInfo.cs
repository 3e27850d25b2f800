using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// One part of the name that the code completion searches (a name typed before the caret, its parts split at
  /// dots), with how it is reached (member access: none, instance or static).
  /// </summary>
  public class CriteriaInfo
  {
    public CriteriaInfo(string text, MemberModifier access)
    {
      Text = text;
      Access = access;
    }

    public CriteriaInfo(string text, MemberModifier access, string arguments)
      : this(text, access)
    {
      Arguments = arguments;
    }

    public CriteriaInfo(string text)
      : this(text, MemberModifier.None)
    {
    }

    public string Text { get; }

    /// <summary>The text of a call's arguments when the part is a function call, else null.</summary>
    public string Arguments { get; }

    public MemberModifier Access { get; }

    public override string ToString()
    {
      return Text;
    }
  }
}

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

    public string Text { get; }

    public MemberModifier Access { get; }

    public override string ToString()
    {
      return Text;
    }
  }
}

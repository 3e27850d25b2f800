namespace Devart.Shell
{
  /// <summary>
  /// The inner edit control of a text editor. When it has the focus, commands and shortcuts are
  /// routed to the text editor that holds it.
  /// </summary>
  public interface ICustomSyntaxEdit
  {
    /// <summary>The text editor the edit control belongs to.</summary>
    ITextEditor ParentEditor { get; }
  }
}

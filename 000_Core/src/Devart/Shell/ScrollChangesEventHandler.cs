namespace Devart.Shell
{
  /// <summary>Handles the scrolling of a text editor: vertical is true for the vertical scroll bar, false for the horizontal one.</summary>
  public delegate void ScrollChangesEventHandler(ITextEditor editor, bool vertical);
}

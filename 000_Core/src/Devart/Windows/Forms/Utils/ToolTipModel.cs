namespace Devart.Windows.Forms.Utils
{
  /// <summary>A tool tip to show: a title over a text, no wider than MaxWidth (0: the controller's width).</summary>
  public class ToolTipModel
  {
    public ToolTipModel()
    {
    }

    public ToolTipModel(string text)
    {
      Text = text;
    }

    public string Title { get; set; }

    public string Text { get; set; }

    public int MaxWidth { get; set; }
  }
}

namespace Devart.Shell.Controls
{
  /// <summary>One cell of a SkinableListView row; changing its text updates the row shown.</summary>
  public class SkinableListViewSubItem
  {
    private string text = string.Empty;

    public SkinableListViewSubItem()
    {
    }

    public SkinableListViewSubItem(string text)
    {
      this.text = text ?? string.Empty;
    }

    public string Text
    {
      get { return text; }
      set
      {
        text = value ?? string.Empty;
        if (Owner != null)
          Owner.Refresh();
      }
    }

    internal SkinableListViewItem Owner { get; set; }
  }
}

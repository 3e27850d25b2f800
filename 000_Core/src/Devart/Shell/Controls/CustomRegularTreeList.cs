namespace Devart.Shell.Controls
{
  /// <summary>
  /// A CustomTreeList shown as a plain tree of captions: no column headers, indicator or grid
  /// lines.
  /// </summary>
  public class CustomRegularTreeList : CustomTreeList
  {
    public CustomRegularTreeList()
    {
      OptionsView.ShowColumns = false;
      OptionsView.ShowIndicator = false;
      OptionsView.ShowHorzLines = false;
      OptionsView.ShowVertLines = false;
    }
  }
}

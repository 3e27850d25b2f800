// Stand-in for DevExpress.XtraEditors.ViewInfo.ProgressBarViewInfo: what a progress bar's painter draws (the position
// that the edit value stands for and its text); a change of the value moves the position and the text at once.
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
  public class ProgressBarViewInfo : BaseEditViewInfo
  {
    public ProgressBarViewInfo(RepositoryItem item) : base(item)
    {
    }

    /// <summary>The position drawn (between the bar's Minimum and Maximum).</summary>
    public int Position { get; private set; }

    /// <summary>The text drawn over the bar.</summary>
    public string ProgressText { get; private set; }

    /// <summary>Called when the edit value changed from oldVal: the bar shows the new value.</summary>
    protected virtual void OnEditValueChanged(object oldVal)
    {
      UpdatePosition(EditValue);
      UpdateDisplayText();
    }

    /// <summary>Stops a running move of the bar towards its value (the stand-in moves at once).</summary>
    protected void StopValueChangeAnimation()
    {
    }

    protected void UpdatePosition(object value)
    {
      RepositoryItemProgressBar bar = Item as RepositoryItemProgressBar;
      Position = bar == null ? 0 : System.Math.Max(bar.Minimum, System.Math.Min(bar.Maximum, value == null ? 0 : System.Convert.ToInt32(value)));
    }

    protected void UpdateDisplayText()
    {
      ProgressText = DisplayText;
    }
  }
}

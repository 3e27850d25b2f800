using System.ComponentModel;
using System.Linq;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Models
{
  /// <summary>
  /// The rows of the test results window: one result a test of the last run, with the run's counters
  /// (tests finished, failed and passed), how many rows are checked, and whether the run goes on.
  /// </summary>
  public class TestResultsModel : BindingList<TestResultModel>, INotifyPropertyChanged
  {
    private int progress;
    private int failed;
    private int passed;
    private bool isRunning;

    public int Progress
    {
      get => progress;
      set { progress = value; OnPropertyChanged(nameof(Progress)); }
    }

    public int Failed
    {
      get => failed;
      set { failed = value; OnPropertyChanged(nameof(Failed)); }
    }

    public int Passed
    {
      get => passed;
      set { passed = value; OnPropertyChanged(nameof(Passed)); }
    }

    public bool IsRunning
    {
      get => isRunning;
      set { isRunning = value; OnPropertyChanged(nameof(IsRunning)); }
    }

    public int Checked => this.Count(test => test.IsChecked);

    protected override void OnListChanged(ListChangedEventArgs e)
    {
      base.OnListChanged(e);
      // A row added, removed or checked changes the count of checked rows.
      OnPropertyChanged(nameof(Checked));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Models
{
  /// <summary>
  /// The test manager window's model: the databases of the chosen connection (tree), the tests of the
  /// current node (grid), whether any test is checked and whether a refresh goes on.
  /// </summary>
  public class TestManagerModel : INotifyPropertyChanged
  {
    private IList<TestViewModel> gridModel;
    private bool hasChecked;
    private bool isRefreshing;

    public ObservableCollection<TreeNodeModel> Databases { get; } = new ObservableCollection<TreeNodeModel>();

    public IList<TestViewModel> GridModel
    {
      get => gridModel;
      set { gridModel = value; OnPropertyChanged(nameof(GridModel)); }
    }

    public bool HasChecked
    {
      get => hasChecked;
      set { if (hasChecked != value) { hasChecked = value; OnPropertyChanged(nameof(HasChecked)); } }
    }

    public bool IsRefreshing
    {
      get => isRefreshing;
      set { if (isRefreshing != value) { isRefreshing = value; OnPropertyChanged(nameof(IsRefreshing)); } }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

using System.ComponentModel;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Models
{
  /// <summary>
  /// A test as the test manager's and the results' grids show it: the test's model (a procedure under its
  /// test class schema), its name and class, and whether it is checked or selected in the grid.
  /// </summary>
  public class TestViewModel : INotifyPropertyChanged
  {
    private bool isChecked;
    private bool isSelected;

    public TestViewModel(IDbObjectModel model)
    {
      Model = model;
    }

    public IDbObjectModel Model { get; }

    public string Name => Model.Name;

    public string Class => Model.Parent?.Name;

    public bool IsChecked
    {
      get => isChecked;
      set
      {
        if (isChecked != value)
        {
          isChecked = value;
          OnPropertyChanged(nameof(IsChecked));
        }
      }
    }

    public bool IsSelected
    {
      get => isSelected;
      set
      {
        if (isSelected != value)
        {
          isSelected = value;
          OnPropertyChanged(nameof(IsSelected));
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Models
{
  /// <summary>
  /// A node of the test manager's tree: a database (with its test classes once loaded) or a test class,
  /// with its expand, select and check states and the counts of its tests.
  /// </summary>
  public class TreeNodeModel : INotifyPropertyChanged
  {
    private string name;
    private ObservableCollection<TreeNodeModel> classes;
    private bool isExpanded;
    private bool isSelected;
    private bool isChecked;
    private bool hasChecked;
    private int testsCount;
    private int checkedCount;
    private bool isVersionCompatible = true;

    public TreeNodeModel(string name, bool isDatabase)
    {
      this.name = name;
      IsDatabase = isDatabase;
    }

    public bool IsDatabase { get; }

    public string Name { get => name; set => Set(ref name, value, nameof(Name)); }

    public ObservableCollection<TreeNodeModel> Classes { get => classes; set => Set(ref classes, value, nameof(Classes)); }

    public bool IsExpanded { get => isExpanded; set => Set(ref isExpanded, value, nameof(IsExpanded)); }

    public bool IsSelected { get => isSelected; set => Set(ref isSelected, value, nameof(IsSelected)); }

    public bool IsChecked { get => isChecked; set => Set(ref isChecked, value, nameof(IsChecked)); }

    public bool HasChecked { get => hasChecked; set => Set(ref hasChecked, value, nameof(HasChecked)); }

    public int TestsCount { get => testsCount; set => Set(ref testsCount, value, nameof(TestsCount)); }

    public int CheckedCount { get => checkedCount; set => Set(ref checkedCount, value, nameof(CheckedCount)); }

    public bool IsVersionCompatible { get => isVersionCompatible; set => Set(ref isVersionCompatible, value, nameof(IsVersionCompatible)); }

    public event PropertyChangedEventHandler PropertyChanged;

    private void Set<T>(ref T field, T value, string propertyName)
    {
      if (Equals(field, value))
        return;
      field = value;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

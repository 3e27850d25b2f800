using System.ComponentModel;

namespace Devart.ComponentModel
{
  /// <summary>
  /// The base of the studio's bindable models: tells bound views that a property changed.
  /// </summary>
  public abstract class BindableBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

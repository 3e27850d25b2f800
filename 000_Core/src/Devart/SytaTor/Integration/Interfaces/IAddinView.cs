using System.ComponentModel;

namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// The control an add-in tool window shows, bound to its view model.
  /// </summary>
  public interface IAddinView
  {
    INotifyPropertyChanged ViewModel { get; set; }
  }
}

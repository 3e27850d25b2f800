/*
 * Base for the editor's view models: raises PropertyChanged with the given property name, and does
 * nothing when no handler is attached.
 */
using System.ComponentModel;


namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public abstract class BaseViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Событие вызываемое при изменении значения
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string properyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(properyName));
		}
	}
}

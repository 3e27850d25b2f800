/*
 * Holds a window and makes it the WindowManager's active window whenever it is assigned.
 */
namespace Devart.Shell
{
	internal class PropertyBrowserExchange
	{
		private IWindow _window;

		public IWindow Window
		{
			get { return _window; }
			set
			{
				_window = value;
				SetActiveWindow();
			}
		}

		public void SetActiveWindow()
		{
			(ServiceManager.Windows as WindowManager)?.SetActiveWindow(Window);
		}
	}
}

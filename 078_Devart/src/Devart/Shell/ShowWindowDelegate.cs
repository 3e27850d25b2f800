/*
 * Callback signature taking a window and a bool named activate.
 */
namespace Devart.Shell {
	internal delegate void ShowWindowDelegate(IWindow window, bool activate);
}

/*
 * Signature for handlers that are told whether a UI context became active.
 */
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;

namespace Devart.Shell.Vs
{
	internal delegate void UIContextChangedHandler(IUIContext context, bool active);
}

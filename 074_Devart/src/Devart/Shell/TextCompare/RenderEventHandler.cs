/*
 * Signature for Render event handlers, taking the sender and RenderEventArgs.
 */
namespace Devart.Shell.TextCompare
{
	public delegate void RenderEventHandler(object sender, RenderEventArgs e);
}

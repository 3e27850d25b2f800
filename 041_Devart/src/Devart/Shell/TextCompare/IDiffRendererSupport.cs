/*
 * Exposes only the render event, for types that report rendering.
 */
namespace Devart.Shell.TextCompare
{
	public interface IDiffRendererSupport
	{
		event RenderEventHandler Render;
	}
}

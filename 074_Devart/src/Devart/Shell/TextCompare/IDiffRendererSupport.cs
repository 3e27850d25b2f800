namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Represents a control that supports drawing of compared blocks.
	/// </summary>
	public interface IDiffRendererSupport
    {
        /// <summary>
        /// Raised when the control needs compared blocks drawn. Handlers draw through the renderer
        /// passed in the event args.
        /// </summary>
        event RenderEventHandler Render;
	}
}

/*
 * Feature-name constants for diagrams, diagramming, the virtual relation manager and the diagram
 * object-count limit.
 */
namespace Devart.SytaTor.Features
{
	public static class Diagram
	{
		public const string Module = "Diagram";

		public const string DiagrammingModule = "Diagramming";

		public const string VirtualRelationManager = "VirtualRelationManager";

		public const string ObjectNumbersLimit = "DatabaseDiagramObjectNumbersLimit";

	}
}

/*
 * Exposes a query plan node as a tree: it has typed properties fetched by string key, child nodes
 * to recurse through, and an image index; the static class holds the standard property keys.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
	public interface IPlanViewModel
	{
		T GetProperty<T>(string propertyName);

		bool HasProperty(string key);

		IEnumerable<IPlanViewModel> GetChildNodes();

		int GetImageIndex();
	}

	public static class PlanViewModelPropertyNames
	{
		/// <summary>
		/// Because of nameof, each key equals its own identifier; for example, TotalCost is
		/// "TotalCost", so renaming a constant also changes the key it looks up.
		/// </summary>
		public const string NodeTypeDisplayName = nameof(NodeTypeDisplayName);
		public const string NodeType = nameof(NodeType);
		public const string TotalCost = nameof(TotalCost);
		public const string PercentCost = nameof(PercentCost);
		public const string ActualRows = nameof(ActualRows);
		public const string HasWarnings = nameof(HasWarnings);
		public const string IsParallelAware = nameof(IsParallelAware);
	}
}

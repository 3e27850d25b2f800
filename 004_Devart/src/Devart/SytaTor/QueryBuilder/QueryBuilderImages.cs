/*
 * Supplies the query builder's icons from ServiceManager.Images. Plain Image properties are
 * fetched on every access. The XAML diagram images are built on first access and cached in static
 * fields. Reset drops every cached image, so the next access rebuilds it from the image service.
 */
using System.Drawing;
using Devart.SytaTor.Diagramming;
using Devart.Shell;
using Devart.SytaTor.Diagram.Shapes;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Exposes only static members.
	/// </summary>
	internal sealed class QueryBuilderImages
	{
		/// <summary>
		/// Null until the matching property is first read, and again after Reset.
		/// </summary>
		private static XamlImageDiagram tableIconXaml;
		private static XamlImageDiagram viewIconXaml;
		private static XamlImageDiagram functionIconXaml;
		private static XamlImageDiagram subQueryIconXaml;
		private static XamlImageDiagram synonymIconXaml;
		private static XamlImageDiagram primaryKeyIconXaml;
		private static XamlImageDiagram foreignKeyIconXaml;
		private static XamlImageDiagram columnIconXaml;
		private static XamlImageDiagram groupedIconXaml;
		private static XamlImageDiagram ascSortIconXaml;
		private static XamlImageDiagram descSortIconXaml;
		private static XamlImageDiagram aggregateIconXaml;
		private static XamlImageDiagram filterIconXaml;

		/// <summary>
		/// Private so the class is never instantiated.
		/// </summary>
		private QueryBuilderImages()
		{
		}

		/// <summary>
		/// Each access queries the image service again; nothing is cached for these three.
		/// </summary>
		public static Image TableIcon => ServiceManager.Images.GetImage(1009);

		public static Image FunctionIcon => ServiceManager.Images.GetImage(1025);

		public static Image ColumnIcon => ServiceManager.Images.GetImage(1042);
        
		/// <summary>
		/// Needed whenever the service's images may change, since cached diagrams would otherwise
		/// keep the old XAML. The next property read rebuilds each image.
		/// </summary>
		public static void Reset()
		{
			filterIconXaml = null;
			aggregateIconXaml = null;
			descSortIconXaml = null;
			ascSortIconXaml = null;
			groupedIconXaml = null;
			columnIconXaml = null;
			foreignKeyIconXaml = null;
			primaryKeyIconXaml = null;
			synonymIconXaml = null;
			subQueryIconXaml = null;
			functionIconXaml = null;
			viewIconXaml = null;
			tableIconXaml = null;
		}

		/// <summary>
		/// The ?? assignment builds the diagram once and returns the cached instance afterwards.
		/// </summary>
		public static XamlImageDiagram TableIconXaml => tableIconXaml ?? (tableIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1009)));

		public static XamlImageDiagram ViewIconXaml => viewIconXaml ?? (viewIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1019)));

		public static XamlImageDiagram FunctionIconXaml => functionIconXaml ?? (functionIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1025)));

		public static XamlImageDiagram SubQueryIconXaml => subQueryIconXaml ?? (subQueryIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1903)));

		public static XamlImageDiagram SynonymIconXaml => synonymIconXaml ?? (synonymIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1033)));

		public static XamlImageDiagram PrimaryKeyIconXaml => primaryKeyIconXaml ?? (primaryKeyIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1014)));

		public static XamlImageDiagram ForeignKeyIconXaml => foreignKeyIconXaml ?? (foreignKeyIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1015)));

		public static XamlImageDiagram ColumnIconXaml => columnIconXaml ?? (columnIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1042)));

		/// <summary>
		/// Same lazy pattern as the other XAML properties, each with its own image id.
		/// </summary>
		public static XamlImageDiagram GroupedIconXaml => groupedIconXaml ?? (groupedIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(827)));

		public static XamlImageDiagram AscSortIconXaml => ascSortIconXaml ?? (ascSortIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1101)));

		public static XamlImageDiagram DescSortIconXaml => descSortIconXaml ?? (descSortIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1100)));

		public static XamlImageDiagram AggregateIconXaml => aggregateIconXaml ?? (aggregateIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1910)));

		public static XamlImageDiagram FilterIconXaml => filterIconXaml ?? (filterIconXaml = new XamlImageDiagram(ServiceManager.Images.GetXaml(1700)));
	}
}

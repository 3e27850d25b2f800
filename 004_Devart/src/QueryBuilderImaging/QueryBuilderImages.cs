/*
 * Serves a fixed set of numbered images through static members backed by the shared
 * ServiceManager.Images service. The three Image properties fetch a bitmap on every read. The
 * thirteen Diagram properties build an XamlImageDiagram from the service's XAML on first read and
 * keep it in a static field. ResetDiagrams clears all thirteen fields, so the next read of each
 * property rebuilds its diagram from the service.
 */
using System.Drawing;
using Devart.SytaTor.Diagram.Shapes;
using Devart.Shell;

namespace QueryBuilderImaging
{
	internal sealed class QueryBuilderImages
	{
		/// <summary>
		/// The private constructor blocks instances, since every member is static.
		/// </summary>
		private QueryBuilderImages()
		{
		}

		/// <summary>
		/// Nothing is cached here: each read calls GetImage(1009) again and passes on whatever the
		/// service returns. The matching Diagram1009 comes from a separate GetXaml call.
		/// </summary>
		public static Image Image1009
		{
			get
			{
				return ServiceManager.Images.GetImage(1009);
			}
		}

		public static Image Image1025
		{
			get
			{
				return ServiceManager.Images.GetImage(1025);
			}
		}

		public static Image Image1042
		{
			get
			{
				return ServiceManager.Images.GetImage(1042);
			}
		}

		/// <summary>
		/// Clearing only drops the cached references. Callers that already hold a diagram keep that
		/// old instance, and the Image properties have nothing to clear.
		/// </summary>
		public static void ResetDiagrams()
		{
			QueryBuilderImages.diagram1700 = null;
			QueryBuilderImages.diagram1910 = null;
			QueryBuilderImages.diagram1100 = null;
			QueryBuilderImages.diagram1101 = null;
			QueryBuilderImages.diagram827 = null;
			QueryBuilderImages.diagram1042 = null;
			QueryBuilderImages.diagram1015 = null;
			QueryBuilderImages.diagram1014 = null;
			QueryBuilderImages.diagram1033 = null;
			QueryBuilderImages.diagram1903 = null;
			QueryBuilderImages.diagram1025 = null;
			QueryBuilderImages.diagram1019 = null;
			QueryBuilderImages.diagram1009 = null;
		}

		/// <summary>
		/// On first read, or after ResetDiagrams, this builds a diagram from the XAML for 1009 and
		/// stores it. Later reads return that same instance. Every Diagram property below follows
		/// this pattern with the same false flag and default SkinColors.
		/// </summary>
		public static XamlImageDiagram Diagram1009
		{
			get
			{
				// If GetXaml or the XamlImageDiagram constructor throws, the field is never
				// assigned. It stays null, so the next read tries again.
				if (QueryBuilderImages.diagram1009 == null)
				{
					QueryBuilderImages.diagram1009 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1009, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1009;
			}
		}

		public static XamlImageDiagram Diagram1019
		{
			get
			{
				if (QueryBuilderImages.diagram1019 == null)
				{
					QueryBuilderImages.diagram1019 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1019, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1019;
			}
		}

		public static XamlImageDiagram Diagram1025
		{
			get
			{
				if (QueryBuilderImages.diagram1025 == null)
				{
					QueryBuilderImages.diagram1025 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1025, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1025;
			}
		}

		public static XamlImageDiagram Diagram1903
		{
			get
			{
				if (QueryBuilderImages.diagram1903 == null)
				{
					QueryBuilderImages.diagram1903 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1903, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1903;
			}
		}

		public static XamlImageDiagram Diagram1033
		{
			get
			{
				if (QueryBuilderImages.diagram1033 == null)
				{
					QueryBuilderImages.diagram1033 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1033, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1033;
			}
		}

		public static XamlImageDiagram Diagram1014
		{
			get
			{
				if (QueryBuilderImages.diagram1014 == null)
				{
					QueryBuilderImages.diagram1014 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1014, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1014;
			}
		}

		public static XamlImageDiagram Diagram1015
		{
			get
			{
				if (QueryBuilderImages.diagram1015 == null)
				{
					QueryBuilderImages.diagram1015 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1015, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1015;
			}
		}

		public static XamlImageDiagram Diagram1042
		{
			get
			{
				if (QueryBuilderImages.diagram1042 == null)
				{
					QueryBuilderImages.diagram1042 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1042, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1042;
			}
		}

		public static XamlImageDiagram Diagram827
		{
			get
			{
				if (QueryBuilderImages.diagram827 == null)
				{
					QueryBuilderImages.diagram827 = new XamlImageDiagram(ServiceManager.Images.GetXaml(827, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram827;
			}
		}

		public static XamlImageDiagram Diagram1101
		{
			get
			{
				if (QueryBuilderImages.diagram1101 == null)
				{
					QueryBuilderImages.diagram1101 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1101, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1101;
			}
		}

		public static XamlImageDiagram Diagram1100
		{
			get
			{
				if (QueryBuilderImages.diagram1100 == null)
				{
					QueryBuilderImages.diagram1100 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1100, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1100;
			}
		}

		public static XamlImageDiagram Diagram1910
		{
			get
			{
				if (QueryBuilderImages.diagram1910 == null)
				{
					QueryBuilderImages.diagram1910 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1910, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1910;
			}
		}

		/// <summary>
		/// Diagram1700 is the last of the lazily cached diagrams. A new cached diagram needs a
		/// field, a property like this one and a line in ResetDiagrams, or the reset would leave it
		/// stale.
		/// </summary>
		public static XamlImageDiagram Diagram1700
		{
			get
			{
				if (QueryBuilderImages.diagram1700 == null)
				{
					QueryBuilderImages.diagram1700 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1700, false), default(SkinColors));
				}
				return QueryBuilderImages.diagram1700;
			}
		}

		/// <summary>
		/// Holds the cache behind Diagram1009. Null means the diagram has not been built yet or was
		/// cleared by ResetDiagrams.
		/// </summary>
		private static XamlImageDiagram diagram1009;

		private static XamlImageDiagram diagram1019;

		private static XamlImageDiagram diagram1025;

		private static XamlImageDiagram diagram1903;

		private static XamlImageDiagram diagram1033;

		private static XamlImageDiagram diagram1014;

		private static XamlImageDiagram diagram1015;

		private static XamlImageDiagram diagram1042;

		/// <summary>
		/// Holds the cache for Diagram827, the only diagram number here below one thousand. It is
		/// also cleared in ResetDiagrams.
		/// </summary>
		private static XamlImageDiagram diagram827;

		private static XamlImageDiagram diagram1101;

		private static XamlImageDiagram diagram1100;

		private static XamlImageDiagram diagram1910;

		/// <summary>
		/// Holds the cache for Diagram1700. It is the first field ResetDiagrams clears, and the
		/// order of clearing has no effect.
		/// </summary>
		private static XamlImageDiagram diagram1700;
	}
}

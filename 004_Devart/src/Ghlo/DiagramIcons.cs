/*
 * Hands out the diagram's icons by numeric id from ServiceManager.Images. Three properties return
 * a plain Image, and thirteen properties return a XamlImageDiagram built from the id's XAML and
 * the SkinColors.NormalBackground color. Each XAML icon is cached in its own static field on first
 * read and reused until ResetXamlIcons sets every cache field back to null. After that, the next
 * read builds it again from whatever GetXaml and NormalBackground give at that time. The class has
 * only static members and a private constructor, so it is never instantiated.
 */
using System.Drawing;
using Devart.SytaTor.Diagram.Shapes;
using Devart.Shell;

namespace Ghlo
{
	internal sealed class DiagramIcons
	{
		/// <summary>
		/// Each of the thirteen xamlIcon fields caches one XamlImageDiagram; null means it has not
		/// been built yet or was cleared by ResetXamlIcons.
		/// </summary>
		private static XamlImageDiagram xamlIcon1009;

		private static XamlImageDiagram xamlIcon1019;

		private static XamlImageDiagram xamlIcon1025;

		private static XamlImageDiagram xamlIcon1903;

		private static XamlImageDiagram xamlIcon1033;

		private static XamlImageDiagram xamlIcon1014;

		private static XamlImageDiagram xamlIcon1015;

		private static XamlImageDiagram xamlIcon1042;

		private static XamlImageDiagram xamlIcon827;

		private static XamlImageDiagram xamlIcon1101;

		private static XamlImageDiagram xamlIcon1100;

		private static XamlImageDiagram xamlIcon1910;

		private static XamlImageDiagram xamlIcon1700;

		/// <summary>
		/// Private and empty so no instance can be made; all access goes through the static
		/// members.
		/// </summary>
		private DiagramIcons()
		{
		}

		/// <summary>
		/// No caching here: every read calls GetImage again, so callers get whatever the image
		/// service returns at that moment.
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
		/// Clears all thirteen caches and nothing else; the Image properties are unaffected because
		/// they hold no cache.
		/// </summary>
		public static void ResetXamlIcons()
		{
			xamlIcon1700 = null;
			xamlIcon1910 = null;
			xamlIcon1100 = null;
			xamlIcon1101 = null;
			xamlIcon827 = null;
			xamlIcon1042 = null;
			xamlIcon1015 = null;
			xamlIcon1014 = null;
			xamlIcon1033 = null;
			xamlIcon1903 = null;
			xamlIcon1025 = null;
			xamlIcon1019 = null;
			xamlIcon1009 = null;
		}

		/// <summary>
		/// Lazy pattern shared by every XamlIcon property: on the first read, or the first read
		/// after ResetXamlIcons, the field is null, so a new XamlImageDiagram is built from
		/// GetXaml(id, false) and the NormalBackground color; later reads return that same
		/// instance.
		/// </summary>
		public static XamlImageDiagram XamlIcon1009
		{
			get
			{
				if (xamlIcon1009 == null)
				{
					xamlIcon1009 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1009, false), SkinColors.NormalBackground);
				}
				return xamlIcon1009;
			}
		}

		public static XamlImageDiagram XamlIcon1019
		{
			get
			{
				if (xamlIcon1019 == null)
				{
					xamlIcon1019 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1019, false), SkinColors.NormalBackground);
				}
				return xamlIcon1019;
			}
		}

		public static XamlImageDiagram XamlIcon1025
		{
			get
			{
				if (xamlIcon1025 == null)
				{
					xamlIcon1025 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1025, false), SkinColors.NormalBackground);
				}
				return xamlIcon1025;
			}
		}

		public static XamlImageDiagram XamlIcon1903
		{
			get
			{
				if (xamlIcon1903 == null)
				{
					xamlIcon1903 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1903, false), SkinColors.NormalBackground);
				}
				return xamlIcon1903;
			}
		}

		public static XamlImageDiagram XamlIcon1033
		{
			get
			{
				if (xamlIcon1033 == null)
				{
					xamlIcon1033 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1033, false), SkinColors.NormalBackground);
				}
				return xamlIcon1033;
			}
		}

		public static XamlImageDiagram XamlIcon1014
		{
			get
			{
				if (xamlIcon1014 == null)
				{
					xamlIcon1014 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1014, false), SkinColors.NormalBackground);
				}
				return xamlIcon1014;
			}
		}

		public static XamlImageDiagram XamlIcon1015
		{
			get
			{
				if (xamlIcon1015 == null)
				{
					xamlIcon1015 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1015, false), SkinColors.NormalBackground);
				}
				return xamlIcon1015;
			}
		}

		public static XamlImageDiagram XamlIcon1042
		{
			get
			{
				if (xamlIcon1042 == null)
				{
					xamlIcon1042 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1042, false), SkinColors.NormalBackground);
				}
				return xamlIcon1042;
			}
		}

		public static XamlImageDiagram XamlIcon827
		{
			get
			{
				if (xamlIcon827 == null)
				{
					xamlIcon827 = new XamlImageDiagram(ServiceManager.Images.GetXaml(827, false), SkinColors.NormalBackground);
				}
				return xamlIcon827;
			}
		}

		public static XamlImageDiagram XamlIcon1101
		{
			get
			{
				if (xamlIcon1101 == null)
				{
					xamlIcon1101 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1101, false), SkinColors.NormalBackground);
				}
				return xamlIcon1101;
			}
		}

		public static XamlImageDiagram XamlIcon1100
		{
			get
			{
				if (xamlIcon1100 == null)
				{
					xamlIcon1100 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1100, false), SkinColors.NormalBackground);
				}
				return xamlIcon1100;
			}
		}

		public static XamlImageDiagram XamlIcon1910
		{
			get
			{
				if (xamlIcon1910 == null)
				{
					xamlIcon1910 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1910, false), SkinColors.NormalBackground);
				}
				return xamlIcon1910;
			}
		}

		public static XamlImageDiagram XamlIcon1700
		{
			get
			{
				if (xamlIcon1700 == null)
				{
					xamlIcon1700 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1700, false), SkinColors.NormalBackground);
				}
				return xamlIcon1700;
			}
		}
	}
}

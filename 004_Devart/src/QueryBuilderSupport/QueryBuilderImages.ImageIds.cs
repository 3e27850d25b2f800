/*
 * Serves the query builder's icons from the shared image service. Three getters fetch a plain
 * Image by id on every call, while thirteen getters each wrap a XAML source in a XamlImageDiagram
 * built with SkinColors.GradientTwo. Each XAML getter stores its result in its own static field
 * and hands that same instance back on later calls until ClearCache nulls every field. The table,
 * function and column ids (1009, 1025, 1042) appear in both forms, so the plain and XAML versions
 * of those icons come from one id.
 */
using System.Drawing;
using Devart.SytaTor.Diagram.Shapes;
using Devart.Shell;
using Devart.Shell.Drawing;

namespace QueryBuilderSupport
{
    /// <summary>
    /// Static image accessors. The XAML images are built lazily, once each, and kept until
    /// ClearCache runs.
    /// </summary>
    internal sealed class QueryBuilderImages
    {
        /// <summary>
        /// Each field backs exactly one getter below and stays null until that getter's first call;
        /// null is the only signal that a build is needed.
        /// </summary>
        private static XamlImageDiagram tableXamlImage;
        private static XamlImageDiagram xamlImage1019;
        private static XamlImageDiagram functionXamlImage;
        private static XamlImageDiagram xamlImage1903;
        private static XamlImageDiagram xamlImage1033;
        private static XamlImageDiagram xamlImage1014;
        private static XamlImageDiagram xamlImage1015;
        private static XamlImageDiagram columnXamlImage;
        private static XamlImageDiagram xamlImage827;
        private static XamlImageDiagram xamlImage1101;
        private static XamlImageDiagram xamlImage1100;
        private static XamlImageDiagram xamlImage1910;
        private static XamlImageDiagram xamlImage1700;

        /// <summary>
        /// Private constructor: there are only static members, so instances are never created.
        /// </summary>
        private QueryBuilderImages()
        {
        }

        #region Static Methods
        /// <summary>
        /// Asks the image service for id 1009 on each call; unlike the XAML getters, this class
        /// stores nothing for the plain images.
        /// </summary>
        public static Image GetTableImage()
        {
            return ServiceManager.Images.GetImage(1009);
        }

        public static Image GetFunctionImage()
        {
            return ServiceManager.Images.GetImage(1025);
        }

        public static Image GetColumnImage()
        {
            return ServiceManager.Images.GetImage(1042);
        }

        /// <summary>
        /// Drops every cached XAML image so the next getter call rebuilds it, for instance after
        /// skin colours change. Any new cache field must also be reset here.
        /// </summary>
        public static void ClearCache()
        {
            // The order of these resets does not matter, because the fields are independent; any
            // getter called afterwards sees null and builds a fresh instance.
            xamlImage1700 = null;
            xamlImage1910 = null;
            xamlImage1100 = null;
            xamlImage1101 = null;
            xamlImage827 = null;
            columnXamlImage = null;
            xamlImage1015 = null;
            xamlImage1014 = null;
            xamlImage1033 = null;
            xamlImage1903 = null;
            functionXamlImage = null;
            xamlImage1019 = null;
            tableXamlImage = null;
        }

        public static XamlImageDiagram GetTableXamlImage()
        {
            // Lazy init without locking; parallel first calls on separate threads may each build
            // an instance, and the last one wins.
            return tableXamlImage ?? (tableXamlImage = new XamlImageDiagram(ServiceManager.Images.GetXaml(1009, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1019()
        {
            // Same pattern as GetTableXamlImage: the null-coalescing assignment builds only when
            // the field is null, so GetXaml runs once per id between cache clears.
            return xamlImage1019 ?? (xamlImage1019 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1019, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetFunctionXamlImage()
        {
            return functionXamlImage ?? (functionXamlImage = new XamlImageDiagram(ServiceManager.Images.GetXaml(1025, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1903()
        {
            return xamlImage1903 ?? (xamlImage1903 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1903, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1033()
        {
            return xamlImage1033 ?? (xamlImage1033 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1033, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1014()
        {
            return xamlImage1014 ?? (xamlImage1014 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1014, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1015()
        {
            return xamlImage1015 ?? (xamlImage1015 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1015, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetColumnXamlImage()
        {
            // Uses id 1042, the same id GetColumnImage reads, so both forms of the column icon
            // share one source.
            return columnXamlImage ?? (columnXamlImage = new XamlImageDiagram(ServiceManager.Images.GetXaml(1042, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage827()
        {
            return xamlImage827 ?? (xamlImage827 = new XamlImageDiagram(ServiceManager.Images.GetXaml(827, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1101()
        {
            return xamlImage1101 ?? (xamlImage1101 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1101, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1100()
        {
            return xamlImage1100 ?? (xamlImage1100 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1100, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1910()
        {
            return xamlImage1910 ?? (xamlImage1910 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1910, false), SkinColors.GradientTwo));
        }

        public static XamlImageDiagram GetXamlImage1700()
        {
            // Every getter passes false to GetXaml and the same skin colour, so the thirteen
            // cached images differ only by id.
            return xamlImage1700 ?? (xamlImage1700 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1700, false), SkinColors.GradientTwo));
        }
        #endregion
    }
}

namespace Devart.SytaTor
{
    /// <summary>
    /// The DiagrammingSR string table of the diagrams' commands, messages and print markup modes (Devart.SytaTor.DiagrammingSR.resources). The tables were not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class DiagrammingSR
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DiagrammingSR()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.DiagrammingSR", typeof(DiagrammingSR).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CannotExportToReadOnlyFile
        {
            get { return ResourceManager.GetString("CannotExportToReadOnlyFile", resourceCulture); }
        }

        public static string ExDiagramCannotBeExported
        {
            get { return ResourceManager.GetString("ExDiagramCannotBeExported", resourceCulture); }
        }

        public static string BestFitCmdToolTip
        {
            get { return ResourceManager.GetString("BestFitCmdToolTip", resourceCulture); }
        }

        public static string ExportToImageCmdToolTip
        {
            get { return ResourceManager.GetString("ExportToImageCmdToolTip", resourceCulture); }
        }

        public static string NoneMarkupMode
        {
            get { return ResourceManager.GetString("NoneMarkupMode", resourceCulture); }
        }

        public static string PageMarginsAndOverlapMarksMarkupMode
        {
            get { return ResourceManager.GetString("PageMarginsAndOverlapMarksMarkupMode", resourceCulture); }
        }

        public static string PageMarginsMarkupMode
        {
            get { return ResourceManager.GetString("PageMarginsMarkupMode", resourceCulture); }
        }

        public static string PrintCmdText
        {
            get { return ResourceManager.GetString("PrintCmdText", resourceCulture); }
        }

        public static string PrintCmdToolTip
        {
            get { return ResourceManager.GetString("PrintCmdToolTip", resourceCulture); }
        }

        public static string AlignMenu
        {
            get { return ResourceManager.GetString("AlignMenu", resourceCulture); }
        }

        public static string HorizontalSpacingMenu
        {
            get { return ResourceManager.GetString("HorizontalSpacingMenu", resourceCulture); }
        }

        public static string LayoutMenu
        {
            get { return ResourceManager.GetString("LayoutMenu", resourceCulture); }
        }

        public static string OrderMenu
        {
            get { return ResourceManager.GetString("OrderMenu", resourceCulture); }
        }

        public static string SameSizeMenu
        {
            get { return ResourceManager.GetString("SameSizeMenu", resourceCulture); }
        }

        public static string ToolbarDiagram
        {
            get { return ResourceManager.GetString("ToolbarDiagram", resourceCulture); }
        }

        public static string VerticalSpacingMenu
        {
            get { return ResourceManager.GetString("VerticalSpacingMenu", resourceCulture); }
        }

        public static string Expand
        {
            get { return ResourceManager.GetString("Expand", resourceCulture); }
        }

        public static string Collapse
        {
            get { return ResourceManager.GetString("Collapse", resourceCulture); }
        }
    }
}

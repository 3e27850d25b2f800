namespace Devart.SytaTor.Diagramming
{
    /// <summary>
    /// The DiagrammingDesignRes string table of the diagram option pages' texts (Devart.SytaTor.Diagramming.DiagrammingDesignRes.resources). The tables were not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class DiagrammingDesignRes
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DiagrammingDesignRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.Diagramming.DiagrammingDesignRes", typeof(DiagrammingDesignRes).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string OptionsPagePage_lbCaption_Text
        {
            get { return ResourceManager.GetString("OptionsPagePage_lbCaption_Text", resourceCulture); }
        }

        public static string OptionsPagePrint_lbCaption_Text
        {
            get { return ResourceManager.GetString("OptionsPagePrint_lbCaption_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_btProperties_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_btProperties_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_centerImageCheckBox_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_centerImageCheckBox_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_fitToPagesCheckBox_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_fitToPagesCheckBox_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_gbPrintElements_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_gbPrintElements_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_gbPrinter_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_gbPrinter_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_gbScaling_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_gbScaling_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_lbName_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_lbName_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_pageMarkupModeLabel_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_pageMarkupModeLabel_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_pagesToFitAcrossLabel_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_pagesToFitAcrossLabel_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_pagesToFitDownLabel_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_pagesToFitDownLabel_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_printGridCheckBox_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_printGridCheckBox_Text", resourceCulture); }
        }

        public static string PrintOptionsControl_printScaleLabel_Text
        {
            get { return ResourceManager.GetString("PrintOptionsControl_printScaleLabel_Text", resourceCulture); }
        }
    }
}

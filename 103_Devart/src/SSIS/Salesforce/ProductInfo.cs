namespace Devart.SSIS.Salesforce
{
    /// <summary>
    /// Constant identity strings used to name the assembly and product.
    /// </summary>
    public class ProductInfo
    {
        public const string VersionBase = "1.0.0";
        public const string Version = "1.0.0.0";
        internal const string AssemblyName = "Devart.SSIS.Salesforce.110";
        internal const string ProductFamily = "Devart SSIS Data Flow Components";
        internal const string ProductTitle = "Devart SSIS 2012 Data Flow Components for Salesforce";
        internal const string DtsAssemblyName = "Devart.SSIS.Salesforce.110";
        internal const string FileVersion = "1.0.0.0";
        internal const string Copyright = "Copyright © Devart 2015. All rights reserved.";
    }
}

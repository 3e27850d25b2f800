/*
 * Compile-time constants describing this DB2 component build, where the ProgID and product names
 * are assembled from the suffix and labels by string concatenation.
 */
namespace Devart.SSIS.DB2
{
    public class ProductInfo
    {
        internal const string VersionSuffix = ".100";
        internal const string SsisVersionLabel = "SSIS 2008";
        public const string VersionBase = "1.0.0";
        public const string Version = VersionBase + ".0";

        internal const string ComponentProgId = "Devart.SSIS.DB2" + VersionSuffix;
        internal const string BuildVersion = "1.9.810.0";
        internal const string BuildDate = "2018.10.25";
        internal const string ProductName = "Devart " + SsisVersionLabel + " Data Flow Components";
        internal const string ProductFullName = ProductName + " for DB2";
        internal const string CopyrightNotice = "Copyright © Devart 2015-2018. All rights reserved.";
    }
}

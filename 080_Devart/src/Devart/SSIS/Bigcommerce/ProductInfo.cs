/*
 * Holds compile-time constants that name and version the BigCommerce SSIS component.
 */
namespace Devart.SSIS.Bigcommerce
{
    public class ProductInfo
    {
        public const string VersionBase = "1.0.0";
        public const string Version = VersionBase + ".0";
        internal const string ComponentId = "Devart.SSIS.Bigcommerce.140";
        internal const string ProductFamily = "Devart SSIS Data Flow Components";
        internal const string ProductTitle = "Devart SSIS 2017 Data Flow Components for BigCommerce";
        /// <summary>
        /// ComponentKey and ProductVersion are aliases of ComponentId and Version, so changing
        /// either of those changes these too.
        /// </summary>
        internal const string ComponentKey = ComponentId;
        internal const string ProductVersion = Version;
        internal const string CopyrightNotice = "Copyright © Devart 2015. All rights reserved.";
    }
}

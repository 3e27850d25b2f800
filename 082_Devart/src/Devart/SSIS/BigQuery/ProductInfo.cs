/*
 * Holds compile-time constants that name, describe and version the BigQuery data flow component
 * package.
 */
using System;

namespace Devart.SSIS.BigQuery
{
	public class ProductInfo
	{
		internal const string PackageName = "Devart.SSIS.BigQuery.110";
        internal const string ProductTitle = "Devart SSIS Data Flow Components";
        internal const string ProductDescription = "Devart SSIS 2012 Data Flow Components for BigQuery";
        internal const string ComponentId = "Devart.SSIS.BigQuery.110";
        internal const string FileVersion = "1.0.0.0";
        internal const string Copyright = "Copyright © Devart 2015. All rights reserved.";
        
        /// <summary>
        /// The first three parts of Version.
        /// </summary>
        public const string VersionBase = "1.0.0";
        public const string Version = "1.0.0.0";
    }
}

/*
 * Holds compile-time constants for product name, versions and registry root; the message boxes and
 * the license dialog read the name and assembly version from here.
 */
namespace Devart.SSIS
{
	internal class ProductInfo
	{
		public const string ProductVersion = "1.0.0";
		public const string AssemblyVersion = "1.0.0.0";
		internal const string VersionSuffix = ".140";
		internal const string SsisVersionName = "SSIS 2017";
		internal const string CoreAssemblyName = "Devart.SSIS.Core.140";
		internal const string ProductName = "Devart SSIS 2017 Data Flow Components";
		internal const string ProductTitle = "Devart SSIS 2017 Data Flow Components";
		/// <summary>
		/// This path is relative to a registry hive, and the escaped backslash separates its two
		/// key levels.
		/// </summary>
		internal const string RegistryRootPath = "Devart\\SSIS Data Flow Components";
		internal const string CompanyName = "Devart";
		internal const string CopyrightNotice = "Copyright © Devart 2015. All rights reserved.";
		internal const string BuildVersion = "1.9.810.0";
		internal const string BuildDate = "2018.10.25";
	}
}

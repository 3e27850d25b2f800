namespace Devart.SSIS.MySql
{
  /// <summary>
  /// Represents component and product related information.
  /// </summary>
  public class ProductInfo
  {
    /// <summary>
    /// The suffix is appended to AssemblyName, giving "Devart.SSIS.MySql.100", the assembly name
    /// used in the UITypeName attributes.
    /// </summary>
    internal const string VersionSuffix = ".100";
    internal const string SsisTargetName = "SSIS 2008";

    /// <summary>
    /// Component version.
    /// </summary>
    public const string VersionBase = "1.0.0";

    /// <summary>
    /// Component version.
    /// </summary>
    public const string Version = VersionBase + ".0";

    /// <summary>
    /// Component name.
    /// </summary>
    internal const string AssemblyName = "Devart.SSIS.MySql" + VersionSuffix;

    /// <summary>
    /// File version.
    /// </summary>
    internal const string FileVersion = "1.9.810.0";

    /// <summary>
    /// Build release date.
    /// </summary>
    internal const string BuildDate = "2018.10.25";

    /// <summary>
    /// SSIS components Family name.
    /// </summary>
    internal const string ProductFullName = "Devart SSIS 2008 Data Flow Components";

    /// <summary>
    /// Product name.
    /// </summary>
    internal const string ProductTitle = "Devart SSIS 2008 Data Flow Components for MySql";

    /// <summary>
    /// Component copyright.
    /// </summary>
    internal const string CopyrightNotice = "Copyright © Devart 2015-2018. All rights reserved.";
  }
}

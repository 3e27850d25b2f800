/*
 * Holds compile-time constants for the Oracle components: version strings, an assembly name and
 * product labels, combined by string concatenation.
 */
using Devart.SSIS.Common;
using Devart.SSIS.Attributes;
using System;

namespace Devart.SSIS.Oracle
{
  public class ProductInfo
  {
    #region product

    internal const string VersionSuffix = ".100";

    internal const string SsisVersionLabel = "SSIS 2008";

    public const string VersionBase = "1.0.0";

    public const string Version = VersionBase + ".0";

    /// <summary>
    /// Appends VersionSuffix to the base name, the same suffixed assembly name that the connection
    /// manager's UITypeName builds.
    /// </summary>
    internal const string ProductAssemblyName = "Devart.SSIS.Oracle" + VersionSuffix;

    #endregion
    #region license

    internal const string BuildVersion = "1.9.810.0";
    internal const string ReleaseDate = "2018.10.25";

    internal const string ProductFamilyName = "Devart SSIS 2008 Data Flow Components";

    #endregion

    internal const string ProductName = "Devart SSIS 2008 Data Flow Components for Oracle";
    internal const string Copyright = "Copyright © Devart 2015-2018. All rights reserved.";
  }
}

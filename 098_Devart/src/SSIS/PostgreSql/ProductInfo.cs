/*
 * Constants that name and version the PostgreSQL component assembly for the SSIS 2008 build. The
 * suffix ending ComponentAssemblyName, and Version, also appear inside the UITypeName strings of
 * the connection manager and source attributes.
 */
using System;

namespace Devart.SSIS.PostgreSql
{
  public class ProductInfo
  {
    internal const string VersionSuffix = ".100";
    internal const String SsisVersionName = "SSIS 2008";
    public const String VersionBase = "1.0.0";
    public const String Version = "1.0.0.0";
    internal const String ComponentAssemblyName = "Devart.SSIS.PostgreSql.100";
    internal const String AssemblyBuildVersion = "1.9.810.0";
    internal const String BuildDate = "2018.10.25";
    internal const String ProductLineName = "Devart SSIS 2008 Data Flow Components";
    internal const String ProductFullName = "Devart SSIS 2008 Data Flow Components for PostgreSql";
    internal const String CopyrightNotice = "Copyright © Devart 2015-2018. All rights reserved.";
  }
}

/*
 * Version, assembly-name and title constants for the component assembly; AssemblyName and
 * AssemblyVersion alias ComponentAssemblyName and Version, so each pair stays in step.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Devart.SSIS.MailChimp
{
  public class ProductInfo
  {
    public const string VersionBase = "1.0.0";

    public const string Version = "1.0.0.0";

    internal const string ComponentAssemblyName = "Devart.SSIS.MailChimp.100";

    internal const string ProductName = "Devart SSIS Data Flow Components";

    internal const string ProductTitle = "Devart SSIS 2008 Data Flow Components for MailChimp";

    internal const string AssemblyName = ComponentAssemblyName;

    internal const string AssemblyVersion = Version;

    internal const string Copyright = "Copyright © Devart 2015. All rights reserved.";
  }
}

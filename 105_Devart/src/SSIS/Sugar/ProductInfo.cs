/*
 * Holds version and naming constants for the Sugar components. VersionBase has three parts while
 * Version and AssemblyVersion have four, and ComponentName and ProductName carry the same text.
 */
using System;
using Devart.SSIS;

namespace Devart.SSIS.Sugar
{
  public class ProductInfo
  {
    public const string VersionBase = "1.0.0";
    public const string Version = "1.0.0.0";
    internal const string ComponentName = "Devart.SSIS.Sugar.100";
    internal const string ProductDescription = "Devart SSIS Data Flow Components";
    internal const string ProductTitle = "Devart SSIS 2008 Data Flow Components for SugarCRM";
    internal const string ProductName = "Devart.SSIS.Sugar.100";
    internal const string AssemblyVersion = "1.0.0.0";
    internal const string Copyright = "Copyright © Devart 2015. All rights reserved.";
  }
}

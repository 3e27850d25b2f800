/*
 * Returns from GetExports the fixed set of types this assembly exposes through IExportModule: the
 * comparer module, two option groups, a user settings provider, two shortcut schemes, and
 * ksqU.rstg and ksqU.HstY.
 */
namespace Devart.SytaTor.TextComparer
{
  using System;
  using System.Collections.Generic;
  using Devart.Shell.Integration.Interfaces;

  /// <summary>
  /// The ExportModule class
  /// </summary>
  public class ExportModule : IExportModule
  {
    #region methods

    #region IExportModule Members

    public IEnumerable<System.Type> GetExports()
    {
      // A new array is built on each call, so changing the result does not affect later calls.
      return new Type[] {
          typeof(TextComparerModule),
          typeof(TextCompareOptionGroup),
          typeof(TextCompareControlOptionGroup),
          typeof(ksqU.rstg),
          typeof(ksqU.TextCompareUserSettingsProvider),
          typeof(ksqU.HstY),
          typeof(ksqU.DefaultShortcutScheme),
          typeof(ksqU.SsmsShortcutScheme)
          };
    }

    #endregion IExportModule Members

    #endregion methods
  }
}

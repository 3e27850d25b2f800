using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Setup.Configuration;

namespace PkgDefFileUpdater
{
  /// <summary>
  /// The installer's helpers of SetupUtils (part 110) under the name that this program calls them by.
  /// </summary>
  static class Utils
  {
    public static void ForEach<T>(IEnumerable<T> source, Action<T> action)
    {
      SetupUtils.VS2017.ForEach(source, action);
    }

    public static IEnumerable<ISetupInstance> GetVs2017Instances()
    {
      return SetupUtils.VS2017.GetVs2017Instances();
    }
  }
}

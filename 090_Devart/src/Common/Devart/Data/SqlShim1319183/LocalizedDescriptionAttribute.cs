/*
 * Description attribute whose text is treated as a resource key and replaced by a localized string
 * the first time it is read. The first construction in the process probes the executing assembly
 * for two embedded resource tables and creates a ResourceManager for each one present. Those
 * static managers are then shared by every instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;

namespace Devart.Common.Devart.Data.SqlShim1319183
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    private static bool initialized = false;
    private static ResourceManager stringsManager;
    private static ResourceManager commonManager;
    private bool localized;

    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
      if (initialized)
        return;
      Assembly assembly = Assembly.GetExecutingAssembly();
      if (assembly.GetManifestResourceInfo("Devart.Data.Strings.resources") != null)
        stringsManager = new ResourceManager("Devart.Data.Strings", assembly);
      if (assembly.GetManifestResourceInfo("Devart.Data.Common.resources") != null)
        commonManager = new ResourceManager("Devart.Data.Common", assembly);
      initialized = true;
    }

    public override string Description
    {
      get
      {
        if (!this.localized)
        {
          // The flag is set before the lookup, so each instance looks up its key once. The common
          // table is checked first and the strings table only when the common one lacks the key; a
          // key found in neither stays as the shown text.
          this.localized = true;
          string text = (string) null;
          if (commonManager != null)
            text = commonManager.GetString(base.Description);
          if (text == null && stringsManager != null)
            text = stringsManager.GetString(base.Description);
          if (text != null)
            DescriptionValue = text;
        }
        return base.Description;
      }
    }
  }
}

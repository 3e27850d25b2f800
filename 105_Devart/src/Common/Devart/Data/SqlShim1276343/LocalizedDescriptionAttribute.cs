/*
 * Treats its description text as a resource key and swaps in localized text on first read. The
 * first instance built checks the executing assembly for two resource sets and keeps a manager for
 * each one present, in static fields shared by every instance. The Description getter asks the
 * common set first, falls back to the strings set, and keeps the key itself if neither returns
 * text.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.Common.Devart.Data.SqlShim1276343
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    private static ResourceManager stringsResources;
    private static ResourceManager commonResources;
    private static bool resourcesLoaded = false;
    private bool localized;

    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
      if (!resourcesLoaded)
      {
        Assembly assembly = Assembly.GetExecutingAssembly();
        if (assembly.GetManifestResourceInfo("Devart.Data.Strings.resources") != null)
          stringsResources = new ResourceManager("Devart.Data.Strings", assembly);
        if (assembly.GetManifestResourceInfo("Devart.Data.Common.resources") != null)
          commonResources = new ResourceManager("Devart.Data.Common", assembly);
        resourcesLoaded = true;
      }
    }

    public override string Description
    {
      get
      {
        if (!localized)
        {
          // Set before the lookup so that a key with no resource text is looked up once, not on
          // every read.
          localized = true;
          string text = null;
          if (commonResources != null)
            text = commonResources.GetString(base.Description);
          if (text == null && stringsResources != null)
            text = stringsResources.GetString(base.Description);
          if (text != null)
            DescriptionValue = text;
        }
        return base.Description;
      }
    }
  }
}

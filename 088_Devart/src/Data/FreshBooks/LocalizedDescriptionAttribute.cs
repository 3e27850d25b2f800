/*
 * Supplies a Description attribute whose text acts as a key into the assembly's embedded string
 * resources. The first read of Description swaps in the localized text, and the key text stays
 * when no resource matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.Data.FreshBooks
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute: System.ComponentModel.DescriptionAttribute
  {
    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
      if (!hasResourceManager)
      {
        Assembly asm = Assembly.GetExecutingAssembly();
        if (asm.GetManifestResourceInfo("Devart.Data.FreshBooks.Strings.resources") != null)
          resourceManager = new ResourceManager("Devart.Data.FreshBooks.Strings", asm);
        // Set even when the resource is absent, so the static lookup runs only once and
        // resourceManager stays null afterwards.
        hasResourceManager = true;
      }
    }

    private static bool hasResourceManager = false;
    private static ResourceManager resourceManager;

    private bool replaced = false;

    public override String Description
    {
      get
      {
        if (!replaced)
        {
          replaced = true;

          string value = null;

          if (value == null && resourceManager != null)
            value = resourceManager.GetString(base.Description);

          if (value != null)
            DescriptionValue = value;
        }

        return base.Description;
      }
    }
  }
}

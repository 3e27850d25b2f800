/*
 * Description attribute whose text is used as a key into the assembly's embedded string resources.
 * The resource manager is created once, on first construction, and only if the manifest resource
 * exists. On the first read of Description the localized string, when found, replaces the stored
 * text. Otherwise the original text is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Reflection;

namespace Devart.Data.Bigcommerce
{
  #region LocalizedDescriptionAttribute

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property| AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    private bool localized;

    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
      // The static state is shared by every instance, so the resource probe runs only for the
      // first attribute constructed.
      if (!initialized)
      {
        Assembly asm = Assembly.GetExecutingAssembly();
        if (asm.GetManifestResourceInfo("Devart.Data.Bigcommerce.Strings.resources") != null)
          resourceManager = new ResourceManager("Devart.Data.Bigcommerce.Strings", asm);
        initialized = true;
      }
    }

    public override string Description
    {
      get
      {
        if (!localized)
        {
          localized = true; // To prevents a stack overflow exception
          string resValue = null;
          // Without the resource, resourceManager stays null and the description is returned as
          // written.
          if (resValue == null && resourceManager!=null)
            resValue = resourceManager.GetString(base.Description);
          if (resValue != null)
            DescriptionValue = resValue;
        }
        return base.Description;
      }
    }

    static bool initialized = false;
    static ResourceManager resourceManager;
  }
  #endregion
}

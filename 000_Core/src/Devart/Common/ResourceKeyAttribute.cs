using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.Common
{
  /// <summary>
  /// A description given by its resource key (the providers' components and their properties):
  /// the text is looked up in the assembly's "Devart.Data.Strings" resources on first read, and the
  /// key itself is shown when no resource holds it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class ResourceKeyAttribute : DescriptionAttribute
  {
    private static bool resourcesChecked;
    private static ResourceManager resourceManager;
    private bool descriptionLoaded;

    public ResourceKeyAttribute(string key)
      : base(key)
    {
      if (!resourcesChecked)
      {
        Assembly assembly = Assembly.GetExecutingAssembly();
        if (assembly.GetManifestResourceInfo("Devart.Data.Strings.resources") != null)
          resourceManager = new ResourceManager("Devart.Data.Strings", assembly);
        resourcesChecked = true;
      }
    }

    public override string Description
    {
      get
      {
        if (!descriptionLoaded)
        {
          descriptionLoaded = true;
          string text = resourceManager != null ? resourceManager.GetString(base.Description) : null;
          if (text != null)
            DescriptionValue = text;
        }
        return base.Description;
      }
    }
  }
}

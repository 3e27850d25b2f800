/*
 * Supplies a component description that is looked up in embedded string resources, using the text
 * passed to the constructor as the resource key. The first instance constructed probes the
 * executing assembly for two resource sets and stores managers for the ones present in static
 * fields that every instance shares. Each instance resolves its own key once, on the first read of
 * Description, and prefers the common set. If neither set has the key, the key text itself is
 * returned.
 */
#pragma warning disable 1591

using System;
using System.Reflection;
using System.ComponentModel;
using System.Resources;

namespace Devart.Common.Devart.Data.SqlShim1535678
{
  [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Property | System.AttributeTargets.Event)]
  internal class ResourceDescriptionAttribute : System.ComponentModel.DescriptionAttribute
  {
    public ResourceDescriptionAttribute(string description) : base(description)
    {
      // initialize the ResourceManager
      if (!initialized)
      {
        Assembly assembly = Assembly.GetExecutingAssembly();

        // A manager is created only when the matching .resources manifest entry exists, so a
        // missing set leaves its field null and is skipped at lookup time.
        if (assembly.GetManifestResourceInfo(RESOURCE_MANAGER_BASE_NAME + ".resources") != null)
          stringsResources = new ResourceManager(RESOURCE_MANAGER_BASE_NAME, assembly);

        if (assembly.GetManifestResourceInfo(COMMON_RESOURCE_MANAGER_BASE_NAME + ".resources") != null)
          commonStringsResources = new ResourceManager(COMMON_RESOURCE_MANAGER_BASE_NAME, assembly);
        
        initialized = true;
      }
    }

    // set description value from resources
    public override string Description
    {
      get 
			{ 
        if (!this.valueRetrieved)
				{
          this.valueRetrieved = true;
          string value = null;
          if (commonStringsResources != null)
            value = commonStringsResources.GetString(base.Description);
          
          if (value == null && stringsResources != null)
            value = stringsResources.GetString(base.Description);
          
          if (value != null) 
            DescriptionValue = value;
        }
        
        return base.Description;
      }
    }

    static private ResourceManager stringsResources = null;
    static private ResourceManager commonStringsResources = null;
    static private bool initialized = false;
    private bool valueRetrieved = false;

    const System.String RESOURCE_MANAGER_BASE_NAME = "Devart.Data.Strings";
    const System.String COMMON_RESOURCE_MANAGER_BASE_NAME = "Devart.Data.Common";
  }
}

#pragma warning restore 1591

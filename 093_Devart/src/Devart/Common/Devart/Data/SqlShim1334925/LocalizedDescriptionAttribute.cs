/*
 * Adds localization to a description attribute: on first construction the class looks up resource
 * tables embedded in the executing assembly, and the Description getter treats the literal
 * description text as a resource key. The localized text then replaces the stored description. If
 * no table is present or no entry matches, the literal text passed to the constructor is returned
 * unchanged.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;

namespace Devart.Common.Devart.Data.SqlShim1334925
{
  /// <summary>
  /// Specifies a description for a property or event.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
  {
    /// <summary>
    /// Shared by every instance. Set after the first constructor call, so the manifest probe and
    /// the ResourceManager creation run only once per process.
    /// </summary>
    private static bool initialized = false;
    private static ResourceManager stringsManager;
    private static ResourceManager commonManager;

    private bool localized;
        
    public LocalizedDescriptionAttribute(string description) : base(description) 
    {
      if(!initialized)
      {
        Assembly thisAssem = Assembly.GetExecutingAssembly(); 
        // Each manager is created only when its resource is embedded, so a missing table leaves
        // that field null and the getter skips it.
        if(thisAssem.GetManifestResourceInfo("Devart.Data.Strings.resources")!=null)
          stringsManager = new ResourceManager("Devart.Data.Strings",thisAssem);
        if(thisAssem.GetManifestResourceInfo("Devart.Data.Common.resources")!=null)
          commonManager = new ResourceManager("Devart.Data.Common",thisAssem);

        initialized = true;
      }
    }

    /// <summary>
    /// Gets the description stored in this attribute.
    /// </summary>
    /// <value>The description.</value>
    public override string Description
    {
            get
            { 
              // Lookup happens once per instance. Later reads return whatever DescriptionValue
              // holds after the first read.
              if (!localized)
              {
                localized = true;
                string description = null;
                if (commonManager != null)
                  description = commonManager.GetString(base.Description);
                // The common table wins. The strings table is consulted only when the common table
                // is absent or has no entry for the key.
                if (description == null && stringsManager != null)
                  description = stringsManager.GetString(base.Description);
                if (description != null)
                  DescriptionValue = description;
              }

              return base.Description;
            }
    }
  }
}

/*
 * Supplies descriptions that are looked up in the assembly's embedded string resources, using the
 * given text as the resource key and keeping that text when no entry exists.
 */
using System;
using System.Resources;
using System.Reflection;
using System.ComponentModel;

namespace Devart.Data.MailChimp
{
  [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)
  ]
  internal class ResDescriptionAttribute : DescriptionAttribute
  {
    private static ResourceManager strings;
    private bool replaced = false;

    public ResDescriptionAttribute(string description)
      : base(description)
    {
      // The resource manager is shared across instances and set up once, on first construction,
      // only if the resource file is embedded.
      if (!managersCreated)
      {
        Assembly overloads = Assembly.GetExecutingAssembly();
        if (overloads.GetManifestResourceInfo("Devart.Data.MailChimp.Strings.resources") != null)
          strings = new ResourceManager("Devart.Data.MailChimp.Strings", overloads);
        managersCreated = true;
      }
    }

    public override string Description
    {
      get
      {
        // The lookup runs once per attribute instance, and later reads return the stored result.
        if (!replaced)
        {
          replaced = true;
          string resString = (strings != null ? strings.GetString(base.Description) : null);
          if (resString != null)
            DescriptionValue = resString;
        }
        return base.Description;
      }
    }
    static bool managersCreated = false;
  }
}

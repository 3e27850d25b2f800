/*
 * Supplies localized descriptions for classes, properties and events. The text given to the
 * constructor is used as a resource key and looked up in up to two resource tables embedded in the
 * executing assembly; when neither table has it, the text is kept as it is. The tables are found
 * once per process from the assembly name and are shared by every instance through static fields.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.SSIS.Attributes
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal sealed class ResDescriptionAttribute : DescriptionAttribute
  {
    private static bool managersCreated;
    private static ResourceManager strings;
    private static ResourceManager sfStrings;
    private bool replaced;

    public ResDescriptionAttribute(string description)
      : base(description)
    {
      // Only the first instance computes the resource base name; later instances reuse the static
      // managers.
      if (managersCreated)
        return;

      Assembly assembly = Assembly.GetExecutingAssembly();
      string baseName = assembly.FullName;
      // Keeps the simple name, which is the text before the first comma of the full assembly name.
      baseName = baseName.Substring(0, baseName.IndexOf(","));

      string[] versionSuffixes = new string[] { ".110", ".120", ".130", ".140" };
      foreach (string suffix in versionSuffixes)
      {
        // Example: "Devart.SSIS.FreshBooks.140" matches ".140", and removing three characters
        // leaves "Devart.SSIS.FreshBooks0"; the trim below then drops the final "0".
        int index = baseName.ToUpper().IndexOf(suffix, 0);
        if (index != -1)
          baseName = baseName.Remove(index, suffix.Length - 1);
      }
      baseName = baseName.Substring(0, baseName.Length - 1);

      // Each manager is created only when its .resources stream exists, so either one may stay
      // null.
      if (assembly.GetManifestResourceInfo(baseName + ".Properties.Strings.resources") != null)
        strings = new ResourceManager(baseName + ".Properties.Strings", assembly);
      if (assembly.GetManifestResourceInfo(baseName + ".Strings.resources") != null)
        sfStrings = new ResourceManager(baseName + ".Strings", assembly);

      managersCreated = true;
    }

    public override string Description
    {
      get
      {
        // The lookup runs only on the first read of each instance. The Properties.Strings table is
        // tried before Strings, and on no match the key stays as the description.
        if (!replaced)
        {
          replaced = true;
          string text = null;
          if (strings != null)
            text = strings.GetString(base.Description);
          if (text == null && sfStrings != null)
            text = sfStrings.GetString(base.Description);
          if (text != null)
            DescriptionValue = text;
        }
        return base.Description;
      }
    }
  }
}

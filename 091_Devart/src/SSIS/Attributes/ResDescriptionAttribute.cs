/*
 * Description attribute whose text is a resource key. The first constructor call locates string
 * resource managers in the executing assembly, and each instance swaps the key for the localized
 * text the first time Description is read, keeping the key when no resource matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Devart.SSIS.Attributes
{
#region ResDescriptionAttribute
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  sealed class ResDescriptionAttribute : DescriptionAttribute
  {
    public ResDescriptionAttribute(string description)
      : base(description) 
    {
      if (managersCreated)
        return;

      Assembly asm = Assembly.GetExecutingAssembly();
      string baseBaseName = asm.FullName;
      baseBaseName = baseBaseName.Substring(0, baseBaseName.IndexOf(","));
      string[] versions = new string[]{".110", ".120", ".130", ".140"};

      // Strips a version marker from the assembly name. For "Abc.Def.120" the first three marker
      // characters are removed, giving "Abc.Def0", and the trailing character is dropped next,
      // giving "Abc.Def".
      foreach (string version in versions)
      {
        int index = baseBaseName.ToUpper().IndexOf(version, 0);
        if (index != -1)
          baseBaseName = baseBaseName.Remove(index, version.Length - 1);
      }
      baseBaseName = baseBaseName.Substring(0, baseBaseName.Length - 1);

      if (asm.GetManifestResourceInfo(baseBaseName + ".Properties.Strings.resources") != null)
        strings = new ResourceManager(baseBaseName + ".Properties.Strings", asm);
      if (asm.GetManifestResourceInfo(baseBaseName + ".Strings.resources") != null)
        sfStrings = new ResourceManager(baseBaseName + ".Strings", asm);
      
      managersCreated = true;
    }

    #region Properties
    /// <summary>
    /// Shared by all instances and set after the first constructor run, so later constructors skip
    /// the lookup.
    /// </summary>
    private static bool managersCreated = false;
    private static ResourceManager strings;
    private static ResourceManager sfStrings;
    private bool replaced = false;

    public override string Description
    {
      get
      {
        // The lookup runs once per instance, and Properties.Strings is tried before Strings.
        if (!replaced)
        {
          replaced = true;
          string description = null;
          if(strings != null)
            description = strings.GetString(base.Description);
          if (description == null && sfStrings != null)
            description = sfStrings.GetString(base.Description);

          if (description != null)
            DescriptionValue = description;
        }

        return base.Description;
      }
    }
    #endregion
  }
#endregion

}

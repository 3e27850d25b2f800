/*
 * Supplies localized descriptions for classes, properties and events by treating the attribute's
 * text as a resource key. The first construction locates up to two resource tables in the
 * executing assembly, named from its simple name, and every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace Devart.SSIS.Attributes
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal sealed class ResDescriptionAttribute : DescriptionAttribute
  {
    private static bool managersCreated = false;
    private static System.Resources.ResourceManager strings;
    private static System.Resources.ResourceManager sfStrings;
    /// <summary>
    /// Set on the first read of Description, so each instance looks its key up only once.
    /// </summary>
    private bool replaced;

    public ResDescriptionAttribute(String description) : base(description)
    {
      if (!managersCreated)
      {
        System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
        string name = asm.FullName;
        name = name.Substring(0, name.IndexOf(","));
        // For example, "A.B.120" loses ".12" to give "A.B0", and the trim below drops the last
        // character, leaving "A.B".
        string[] versions = new string[] { ".110", ".120", ".130", ".140" };
        foreach (string ver in versions)
        {
          int pos = name.ToUpper().IndexOf(ver, 0);
          if (pos != -1)
            name = name.Remove(pos, ver.Length - 1);
        }
        name = name.Substring(0, name.Length - 1);
        // A manager is created only for a table the assembly actually embeds.
        if (asm.GetManifestResourceInfo(name + ".Properties.Strings.resources") != null)
          strings = new System.Resources.ResourceManager(name + ".Properties.Strings", asm);
        if (asm.GetManifestResourceInfo(name + ".Strings.resources") != null)
          sfStrings = new System.Resources.ResourceManager(name + ".Strings", asm);
        managersCreated = true;
      }
    }

    public override string Description
    {
      get
      {
        if (!replaced)
        {
          this.replaced = true;
          string descr = null;
          // The first table is tried first, then the second; if neither holds the key, the key
          // text itself stays as the description.
          if (strings != null)
            descr = strings.GetString(base.Description);
          if (descr == null && sfStrings != null)
            descr = sfStrings.GetString(base.Description);
          if (descr != null)
            DescriptionValue = descr;
        }
        return base.Description;
      }
    }
  }
}

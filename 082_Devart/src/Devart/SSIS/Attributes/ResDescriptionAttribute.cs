/*
 * Replaces an attribute's description with a resource string. The constructor text serves as the
 * key, and on the first read of Description it is looked up in the assembly's Properties.Strings
 * resources and then in its Strings resources. The first instance creates both resource managers
 * and all instances share them. When neither lookup finds the key, the original text is kept.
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
    /// <summary>
    /// Once this is true, later instances skip all setup. A resource that was absent at the first
    /// construction stays null for the rest of the process.
    /// </summary>
    private static bool managersCreated;
    private static ResourceManager strings;
    private static ResourceManager sfStrings;
    private bool replaced;

    public ResDescriptionAttribute(string description)
      : base(description)
    {
      if (ResDescriptionAttribute.managersCreated)
        return;
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string name = executingAssembly.FullName;
      string str = name.Substring(0, name.IndexOf(","));
      string[] strArray = new string[4]
      {
        ".110",
        ".120",
        ".130",
        ".140"
      };
      // Each version suffix found is cut except for its last digit, which the Substring below then
      // drops. For example, Foo.Bar.130 becomes Foo.Bar0 and then the base name Foo.Bar.
      for (int startIndex = 0; startIndex < strArray.Length; ++startIndex)
      {
        int index = str.ToUpper().IndexOf(strArray[startIndex], 0);
        if (index != -1)
          str = str.Remove(index, strArray[startIndex].Length - 1);
      }
      string baseName = str.Substring(0, str.Length - 1);
      if (executingAssembly.GetManifestResourceInfo(baseName + ".Properties.Strings.resources") != null)
        ResDescriptionAttribute.strings = new ResourceManager(baseName + ".Properties.Strings", executingAssembly);
      if (executingAssembly.GetManifestResourceInfo(baseName + ".Strings.resources") != null)
        ResDescriptionAttribute.sfStrings = new ResourceManager(baseName + ".Strings", executingAssembly);
      ResDescriptionAttribute.managersCreated = true;
    }

    public override string Description
    {
      get
      {
        // The lookup runs once per instance. The flag is set even when no string is found, so a
        // miss is not retried.
        if (!this.replaced)
        {
          this.replaced = true;
          string str = (string) null;
          if (ResDescriptionAttribute.strings != null)
            str = ResDescriptionAttribute.strings.GetString(base.Description);
          if (str == null && ResDescriptionAttribute.sfStrings != null)
            str = ResDescriptionAttribute.sfStrings.GetString(base.Description);
          if (str != null)
            this.DescriptionValue = str;
        }
        return base.Description;
      }
    }
  }
}

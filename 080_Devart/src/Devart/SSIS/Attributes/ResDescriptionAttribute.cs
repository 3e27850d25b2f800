/*
 * Supplies description text for classes, properties and events by using the text given to the
 * attribute as a key into the executing assembly's string resources. The first constructor call
 * builds up to two resource managers that all instances share. The Description getter looks its
 * key up once, on first read, and keeps the original text when neither manager has that key.
 */
using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace Devart.SSIS.Attributes {

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal sealed class ResDescriptionAttribute : DescriptionAttribute {
    static bool managersCreated;
    static ResourceManager strings;
    static ResourceManager sfStrings;
    bool replaced;

    public ResDescriptionAttribute(string description) : base(description) {
      if ( !managersCreated ) {
        Assembly callingAssem = Assembly.GetExecutingAssembly();
        string assemName = callingAssem.FullName;
        assemName = assemName.Substring(0, assemName.IndexOf(","));
        string[] versions = new string[] { ".110", ".120", ".130", ".140" };
        for ( int i = 0; i < versions.Length; i++ ) {
          int pos = assemName.ToUpper().IndexOf(versions[i], 0);
          // The match removes all but the last character of the suffix, and the trim below then
          // drops that character. For example, "Foo.120" becomes "Foo0" and then "Foo".
          if ( pos != -1 )
            assemName = assemName.Remove(pos, versions[i].Length - 1);
        }
        assemName = assemName.Substring(0, assemName.Length - 1);
        if ( callingAssem.GetManifestResourceInfo(assemName + ".Properties.Strings.resources") != null )
          strings = new ResourceManager(assemName + ".Properties.Strings", callingAssem);
        if (callingAssem.GetManifestResourceInfo(assemName + ".Strings.resources") != null)
          sfStrings = new ResourceManager(assemName + ".Strings", callingAssem);
        managersCreated = true;
      }
    }

    public override string Description {
      get {
        if ( !replaced ) {
          replaced = true;
          string res = null;
          if (strings != null)
            res = strings.GetString(base.Description);
          if ((res == null) && (sfStrings != null))
            res = sfStrings.GetString(base.Description);
          if (res != null)
            DescriptionValue = res;
        }
        return base.Description;
      }
    }
  }
}

/*
 * A description attribute that treats its constructor text as a resource key. On the first read of
 * Description the key is looked up in the Common resources, then in the Strings resources, and any
 * text found replaces the key. The two resource managers are static and are created once, by the
 * first constructor call, and only for resources the assembly embeds.
 */
using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;
using Devart.Data;

namespace Devart.Common.Devart.Data.SqlShim1294312 {
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : DescriptionAttribute {
    public LocalizedDescriptionAttribute(string description)
    : base(description) {
      if (!s_bInitialized) {
        Assembly assembly = Assembly.GetExecutingAssembly();
        if (assembly.GetManifestResourceInfo("Devart.Data.Strings.resources") != null)
          s_stringManager = new ResourceManager("Devart.Data.Strings", assembly);
        if (assembly.GetManifestResourceInfo("Devart.Data.Common.resources") != null)
          s_stringManager2 = new ResourceManager("Devart.Data.Common", assembly);
        s_bInitialized = true;
      }
    }

    public override string Description {
      get {
        // The lookup runs once per instance. If neither table has the key, or neither manager
        // exists, the key itself stays as the description.
        if (!m_bLocalized) {
          m_bLocalized = true;
          string s = null;
          if (s_stringManager2 != null)
            s = s_stringManager2.GetString(base.Description);
          if (s == null && s_stringManager != null)
            s = s_stringManager.GetString(base.Description);
          if (s != null)
            DescriptionValue = s;
        }
        return base.Description;
      }
    }

    static bool s_bInitialized = false;
    static ResourceManager s_stringManager;
    static ResourceManager s_stringManager2;
    private bool m_bLocalized;
  }
}

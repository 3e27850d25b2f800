/*
 * Keeps the shell's "Text" option group in step with this language's editor settings: after base
 * initialization, and whenever a preference change names this language's GUID, IndentSize, TabSize
 * and InsertTabs are copied into it.
 */
using System;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;


namespace Devart.Shell.Vs
{
  internal class MyLanguagePreferences: LanguagePreferences
  {
    #region Constructors And Destructors

    /// <summary>
    /// Compared with each changed entry's guidLang to recognize changes for this language.
    /// </summary>
    private Guid laguageGuid;
    public MyLanguagePreferences(IServiceProvider site, Guid languageServiceGuid, string languageName)
      : base(site, languageServiceGuid, languageName)
    {
      laguageGuid = languageServiceGuid;
    }

    #endregion

    #region Methods

    public override void Init()
    {
      base.Init();

      LoadOptions();
    }

    public override int OnUserPreferencesChanged2(VIEWPREFERENCES2[] viewPreferences, FRAMEPREFERENCES2[] framePrefs, LANGPREFERENCES2[] langPrefs, FONTCOLORPREFERENCES2[] colorPrefs)
    {
      int res = base.OnUserPreferencesChanged2(viewPreferences, framePrefs, langPrefs, colorPrefs);

      // A null array skips the copy; the loop stops at the first match, so LoadOptions runs at
      // most once per notification, and the base result is returned either way.
      if (langPrefs != null)
      {
        foreach (LANGPREFERENCES2 p in langPrefs)
        {
          if (p.guidLang == laguageGuid)
          {
            LoadOptions();
            break;
          }
        }
      }
      return res;
    }

    #endregion
    
    private void LoadOptions()
    {
      var store = ServiceManager.Options.GetOptionGroup("Text");
      store.SetValue("IndentSize", IndentSize);
      store.SetValue("TabSize", TabSize);
      // InsertTabs is stored under the key "KeepTabs".
      store.SetValue("KeepTabs", InsertTabs);
    }
  }
}

/*
 * Copies the editor's indent size, tab size and tab-insertion setting for one language into the
 * "Text" option group, at initialization and whenever a preference change names that language.
 */
using System;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell;

internal class TextLanguagePreferences: LanguagePreferences
{
  private Guid languageGuid;

  public TextLanguagePreferences(System.IServiceProvider serviceProvider, Guid langSvc, string name)
    : base(serviceProvider, langSvc, name)
  {
    this.languageGuid = langSvc;
  }

  public override void Init()
  {
    base.Init();
    // Runs after base.Init so the copied values come from the initialized base preferences.
    this.UpdateTextOptions();
  }

  public override int OnUserPreferencesChanged2(VIEWPREFERENCES2[] viewPrefs, FRAMEPREFERENCES2[] framePrefs, LANGPREFERENCES2[] langPrefs, FONTCOLORPREFERENCES2[] fontColorPrefs)
  {
    // The base handler runs first, so its result is returned unchanged.
    int num = base.OnUserPreferencesChanged2(viewPrefs, framePrefs, langPrefs, fontColorPrefs);
    if (langPrefs != null)
    {
      foreach(LANGPREFERENCES2 preferences in langPrefs)
      {
        if (preferences.guidLang == languageGuid)
        {
          this.UpdateTextOptions();
          // One refresh is enough, even if the array lists this language more than once.
          break;
        }
      }
    }
    return num;
  }

  private void UpdateTextOptions()
  {
    IOptionGroup textOptions = ServiceManager.Options.GetOptionGroup("Text");
    textOptions.SetValue("IndentSize", this.IndentSize);
    textOptions.SetValue("TabSize", this.TabSize);
    // InsertTabs is stored under the name "KeepTabs".
    textOptions.SetValue("KeepTabs", this.InsertTabs);
  }
}

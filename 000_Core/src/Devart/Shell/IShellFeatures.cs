using System;

namespace Devart.Shell
{
  /// <summary>
  /// The switches with which a product starts the shell: which of the shell's windows, services
  /// and options it has, and a few defaults and handlers of its own.
  /// </summary>
  public interface IShellFeatures
  {
    bool SettingsManagment { get; set; }

    bool DocumentOutline { get; set; }

    bool ErrorList { get; set; }

    bool OutputWindow { get; set; }

    bool DocumentCategories { get; set; }

    bool ProjectSupport { get; set; }

    bool FindReplace { get; set; }

    bool PropertyBrowser { get; set; }

    bool Shortcuts { get; set; }

    bool OptionsWindow { get; set; }

    bool EnableDuplicateMonikers { get; set; }

    bool AdvancedFontsColorsList { get; set; }

    bool AdvancedTextEditorOptions { get; set; }

    bool IndentSizeOption { get; set; }

    bool EnableSaveDialogFilterVSBehaviour { get; set; }

    bool CheckTrialOnFirstDocumentActivation { get; set; }

    bool ForceShowAtTaskBar { get; set; }

    /// <summary>Opens files dropped on the main window; null leaves it to the shell.</summary>
    Action<string[]> AppDropFilesHandler { get; set; }

    /// <summary>Shows the About form; null leaves it to the shell.</summary>
    Action<IProductInfo> AppAboutFormHandler { get; set; }

    bool SearchHiddenTextByDefault { get; set; }

    /// <summary>The editor's default font size, in points.</summary>
    float DefaultFontSize { get; set; }

    bool BlockIndentStyleAsDefault { get; set; }

    bool SmtpOptions { get; set; }
  }
}

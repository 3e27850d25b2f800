namespace VelneNo.Editor.Dialogs
{
  /// <summary>
  /// The keyboard toggles of the search options (b.azf..azj) on PopupController's own toggles,
  /// each picked by the flag it flips.
  /// </summary>
  internal partial class PopupController
  {
    void b.azf()
    {
      ToggleCaseSensitive();
    }

    void b.azg()
    {
      ToggleWholeWord();
    }

    void b.azh()
    {
      ToggleRegex();
    }

    void b.azi()
    {
      ToggleHighlight();
    }

    void b.azj()
    {
      ToggleCompact();
    }
  }
}

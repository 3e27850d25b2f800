namespace VelneNo.Editor {
using VelneNo.Editor.Dialogs;

/// <summary>
/// Holds word list settings and keeps them in sync with an attached dialog.
/// </summary>
internal class WordListOptions
{
  // Fields
  private WordListDialog dialog;
  private LineEndingKind settings = Defaults.DefaultLineFlags;
  private string[] keywords = new string[0];
  private string[] delimiters = new string[0];

  // Constructors

  /// <summary>
  /// Initializes new instance of the WordListOptions class with default values.
  /// </summary>
  public WordListOptions()
  {
  }

  /// <summary>
  /// Initializes new instance of the WordListOptions class with the specified dialog.
  /// </summary>
  public WordListOptions(WordListDialog dialog)
    : this()
  {
    this.dialog = dialog;
  }

  /// <summary>
  /// Copies the values of the attached dialog to this object.
  /// </summary>
  public virtual void PullFromDialog()
  {
    if (dialog == null)
      return;
    keywords = Keywords;
    delimiters = Delimiters;
    settings = Settings;
  }

  /// <summary>
  /// Attaches the specified dialog and copies the values of this object to it.
  /// </summary>
  public virtual void AttachDialog(WordListDialog dialog)
  {
    // The dialog is stored first so the setters below fill its lists from the stored fields.
    this.dialog = dialog;
    this.Keywords = keywords;
    this.Delimiters = delimiters;
    this.Settings = settings;
  }

  // Properties

  public string[] Keywords
  {
    get
    {
      if (dialog != null)
      {
        // Each call builds a new array from the dialog's list; items that are not strings throw on
        // the cast.
        string[] result = new string[dialog.TextItems.Count];
        for (int i = 0; i < dialog.TextItems.Count; i++)
          result[i] = (string)dialog.TextItems[i];
        return result;
      }
      return keywords;
    }
    set
    {
      keywords = value;
      if (dialog != null)
      {
        // The list is cleared before refilling, so repeated assignment does not build up
        // duplicates. A null value throws in the loop.
        dialog.TextItems.Clear();
        foreach (string s in value)
          dialog.TextItems.Add(s);
      }
    }
  }

  public string[] Delimiters
  {
    get
    {
      if (dialog != null)
      {
        string[] result = new string[dialog.MenuItems.Count];
        for (int i = 0; i < dialog.MenuItems.Count; i++)
          result[i] = (string)dialog.MenuItems[i];
        return result;
      }
      return delimiters;
    }
    set
    {
      delimiters = value;
      if (dialog != null)
      {
        dialog.MenuItems.Clear();
        foreach (string s in value)
          dialog.MenuItems.Add(s);
      }
    }
  }

  public LineEndingKind Settings
  {
    get
    {
      if (dialog == null)
        return settings;
      // The field is written on every set, so it still holds the last value if the dialog is
      // detached.
      return dialog.Flags;
    }
    set
    {
      settings = value;
      if (dialog != null)
        dialog.Flags = value;
    }
  }
} // class WordListOptions
} // namespace VelneNo.Editor
